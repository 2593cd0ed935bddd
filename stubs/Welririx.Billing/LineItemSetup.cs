// Part of the replacement of the platform, written from its callers.
using System;
using Welririx.Core;
using Welririx.Core.Business;

namespace Welririx.Billing
{
    /// <summary>
    /// A line item setup: one row of BILLING.LINEITEMSETUP.
    /// </summary>
    public class LineItemSetup : Component, ILineItemSetup
    {
        public int LineItemSetupKey
        {
            get { return Get<int>("LineItemSetupKey"); }
            set { Set("LineItemSetupKey", value); }
        }

        public string Code
        {
            get { return Get<string>("Code"); }
            set { Set("Code", value); }
        }

        public DateTime EffectiveDate
        {
            get { return Get<DateTime>("EffectiveDate"); }
            set { Set("EffectiveDate", value); }
        }

        public string PrintText
        {
            get { return Get<string>("PrintText"); }
            set { Set("PrintText", value); }
        }

        public string Description
        {
            get { return Get<string>("Description"); }
            set { Set("Description", value); }
        }

        public Constants.BillingFamily BillingFamily
        {
            get { return Get<Constants.BillingFamily>("BillingFamily"); }
            set { Set("BillingFamily", value); }
        }

        public Constants.LineItemSetupTypeIndicator TypeIndicator
        {
            get { return Get<Constants.LineItemSetupTypeIndicator>("TypeIndicator"); }
            set { Set("TypeIndicator", value); }
        }

        public bool IsDelinquencyExempt
        {
            get { return Get<bool>("IsDelinquencyExempt"); }
            set { Set("IsDelinquencyExempt", value); }
        }

        public Result SaveLineItemSetupType(bool update, bool futureEffective)
        {
            if (string.IsNullOrWhiteSpace(Code))
                return Result.Fail("The line item code is required.");
            if (Get<DateTime?>("EffectiveDate") == null)
                EffectiveDate = ServerApplication.GetDateToday();
            if (futureEffective != EffectiveDate.Date > ServerApplication.GetDateToday())
                return Result.Fail(futureEffective ? "The effective date must be after today."
                                                   : "The effective date must not be after today.");
            return update ? Update() : Add();
        }
    }
}
