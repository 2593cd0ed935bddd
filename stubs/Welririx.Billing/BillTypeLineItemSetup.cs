// Part of the replacement of the platform, written from its callers.
using Welririx.Core.Business;

namespace Welririx.Billing
{
    /// <summary>
    /// The link of a line item setup to a bill type: one row of BILLING.BILLTYPELINEITEMSETUP.
    /// </summary>
    public class BillTypeLineItemSetup : Component, IBillTypeLineItemSetup
    {
        public int BillTypeLineItemSetupKey
        {
            get { return Get<int>("BillTypeLineItemSetupKey"); }
            set { Set("BillTypeLineItemSetupKey", value); }
        }

        /// <summary>
        /// The linked bill type, loaded; setting it stores its key.
        /// </summary>
        public IBillType BillType
        {
            get { return GetRef<IBillType>("BillType"); }
            set { SetRef("BillType", value); }
        }

        /// <summary>
        /// The linked line item setup, loaded; setting it stores its key.
        /// </summary>
        public ILineItemSetup LineItemSetup
        {
            get { return GetRef<ILineItemSetup>("LineItemSetup"); }
            set { SetRef("LineItemSetup", value); }
        }
    }
}
