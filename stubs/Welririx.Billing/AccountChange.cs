// Part of the replacement of the platform, written from its callers.
using Welririx.Core;
using Welririx.Core.AccessControl;

namespace Welririx.Billing
{
    /// <summary>
    /// Changes of a record's billing account. Billing accounts are kept only with the "CDR Billing"
    /// licence, which this installation refuses, and it has no billing account tables.
    /// </summary>
    public static class BillingAccountChange
    {
        /// <summary>Whether the user may change a billing account: refused without the "CDR Billing" licence.</summary>
        public static Result Check(IAccessUser user)
        {
            return user != null && user.HasPurchasedServerLicense("CDR Billing") ? Result.Success
                : new Result(-1L, ResultSeverity.Error, "Billing accounts need the CDR Billing licence.");
        }
    }
}
