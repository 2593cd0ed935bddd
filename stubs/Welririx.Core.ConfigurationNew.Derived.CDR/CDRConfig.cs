// Part of the replacement of the platform, written from its callers.
using Welririx.CDR;

namespace Welririx.Core.ConfigurationNew.Derived.CDR
{
    /// <summary>The "CDR" configuration section: how billing account changes of each family go.</summary>
    public class CDRConfig
    {
        /// <summary>Whether moving all of a record's transactions to another billing account needs approval: always.</summary>
        public bool TransferAllAccountRequiresApproval(CDRProductFamily family)
        {
            return true;
        }
    }
}
