// Part of the replacement of the platform, written from its callers.
using System;
using Welririx.Core;
using Welririx.Core.Business;

namespace Welririx.Billing
{
    /// <summary>
    /// A bill type (BILLING.BILLTYPE): a named kind of bill and its payment rules.
    /// </summary>
    public interface IBillType : IComponent
    {
        int BillTypeKey { get; set; }
        /// <summary>The bill type's name, e.g. "WATER".</summary>
        string BillType { get; set; }
        string Description { get; set; }
        DateTime EffectiveDate { get; set; }
        DateTime? ExpireDate { get; set; }
        Constants.BillingFamily BillingFamily { get; set; }
        Constants.PaymentApplicationType PaymentApplicationRule { get; set; }
        Constants.TrackReadingsBilledByIndicator ReadingsTracked { get; set; }
        int PaymentOrder { get; set; }

        /// <summary>
        /// Saves the bill type unless another one has the same name (ignoring case and outer
        /// blanks): then alreadyExists is set and nothing is saved. update: write the loaded bill
        /// type back instead of adding a new one. validateOnly: only check, save nothing. The name
        /// is required; a missing effective date becomes today.
        /// </summary>
        Result SaveCDRBillType(bool update, bool validateOnly, out bool alreadyExists);

        /// <summary>
        /// Deletes, in one transaction, the bill type's links to line item setups, those line item
        /// setups and the bill type itself.
        /// </summary>
        Result DeleteBillTypeDetails();
    }

    /// <summary>
    /// A line item setup (BILLING.LINEITEMSETUP): a kind of line on a bill.
    /// </summary>
    public interface ILineItemSetup : IComponent
    {
        int LineItemSetupKey { get; set; }
        string Code { get; set; }
        DateTime EffectiveDate { get; set; }
        string PrintText { get; set; }
        string Description { get; set; }
        Constants.BillingFamily BillingFamily { get; set; }
        Constants.LineItemSetupTypeIndicator TypeIndicator { get; set; }
        bool IsDelinquencyExempt { get; set; }

        /// <summary>
        /// Saves the line item setup: update writes the loaded one back, else it is added.
        /// futureEffective says the setup takes effect after today; it must agree with
        /// EffectiveDate (a missing effective date becomes today). The code is required.
        /// </summary>
        Result SaveLineItemSetupType(bool update, bool futureEffective);
    }

    /// <summary>
    /// Links a line item setup to a bill type (BILLING.BILLTYPELINEITEMSETUP).
    /// </summary>
    public interface IBillTypeLineItemSetup : IComponent
    {
        int BillTypeLineItemSetupKey { get; set; }
        IBillType BillType { get; set; }
        ILineItemSetup LineItemSetup { get; set; }
    }
}
