// Part of the replacement of the platform, written from its callers.
// Plain stand-in of the fee operations the family viewers open ("Welririx.CDR.Building.BldgFeeRefundApplet",
// …), the fee accounting of the larger program: one applet under all their names. It shows the
// operation, the application and its fees, and closes on OK or Cancel so that the viewer refreshes.
using System;
using System.Linq;
using Welririx.CDR;
using Welririx.Core;
using Welririx.Core.Business;

namespace Welririx.UI.Web
{
    public class FeeOperationApplet : ChildVisualApplet
    {
        private static readonly string[] m_Operations = { "FeeCreateApplet", "AdjustFeeApplet", "FeeRefundApplet", "FeeRecalculateApplet",
            "FeeWaiveApplet", "FeeRefundDepositsApplet", "FeeClearDepositsApplet", "FeeReverseApplet", "FeeVoidApplet", "FeeConfirmApplet",
            "FeeRefundOverpaymentApplet", "FeeTransferOverpaymentApplet" };

        /// <summary>The operation a moniker names ("FeeRefund"); null when it names none.</summary>
        public static string Operation(string moniker)
        {
            string name = m_Operations.FirstOrDefault(o => moniker != null && moniker.StartsWith("Welririx.CDR.") && moniker.EndsWith(o));
            return name == null ? null : name.Substring(0, name.Length - "Applet".Length);
        }

        /// <summary>The name the viewer opened it under.</summary>
        public string Moniker { get; set; }

        protected override string PageUrl
        {
            get { return "~/FeeOperation.aspx"; }
        }

        public Result InitView(int familyApplicationKey)
        {
            CDRProductFamily family = (CDRProductFamily)Enum.Parse(typeof(CDRProductFamily), Moniker.Split('.')[2]);
            var application = (IFamilyApplication)new Application { UserInfo = CurrentUser, CDRProductFamily = family,
                CDRProductFamilyApplicationKey = familyApplicationKey }.FamilyApplication;
            if (application == null)
                return Result.NoDataFound;
            CompList.Add("FamilyApplication", application);
            CompList.Add("Application", application.Application);
            SetControlValue("lbOperation", Operation(Moniker));
            return OpenModalWindow(PageUrl, 700, 420, Operation(Moniker));
        }

        /// <summary>Adjusting a fee: the fee's key comes first.</summary>
        public Result InitView(int feeKey, int familyApplicationKey)
        {
            SetControlValue("lbFee", feeKey);
            return InitView(familyApplicationKey);
        }

        public Result OnOk()
        {
            return CloseModalView(true);
        }

        public Result OnCancel()
        {
            return CloseModalView(false);
        }
    }
}
