using System.Collections.Generic;
using System.Linq;
using CDRCommonApplet;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI.Web.Controls;

namespace Welririx.CDR
{
    /// <summary>
    /// Pays fees of a family application, written once for the seven families: lists its unpaid
    /// fees, takes the amount paid and records the payment against the ticked fees (all of them
    /// when none is ticked), in their order, then closes with the payment's key. An empty or zero
    /// amount is refused (NoPaymentEntered). Each family's pay screen names its family.
    /// </summary>
    public abstract class FamilyFeePayApplet : CDRFeePayAppletBase
    {
        protected const string m_COMPID_APPLICATION = "Application";
        protected const string m_COMPID_UNPAIDFEES = "UnpaidFees";

        protected abstract CDRProductFamily Family { get; }

        protected override string PageUrl
        {
            get { return "~/CDR/FeePay.aspx"; }
        }

        /// <summary>Opens on the family application with the key.</summary>
        public Result InitView(int familyApplicationKey)
        {
            var application = (IFamilyApplication)new Application { UserInfo = CurrentUser, CDRProductFamily = Family,
                CDRProductFamilyApplicationKey = familyApplicationKey }.FamilyApplication;
            if (application == null || application.Application.ApplicationKey <= Application.None)
                return new Result(ResultCodesApplet.NULLComponent, ResultSeverity.Error, LoadLocalString("ComponentIsNull"));
            IApplication common = application.Application;
            CompList.Add("FamilyApplication", application);
            CompList.Add(m_COMPID_APPLICATION, common);
            var unpaid = (ComponentCollection)common.Fees;
            foreach (IFee paid in unpaid.Cast<IFee>().Where(f => f.Balance <= 0).ToList())
                unpaid.Forget(paid);
            CompList.Add(m_COMPID_UNPAIDFEES, unpaid);
            return OpenModalWindow(PageUrl, 700, 480, "Pay Fees");
        }

        /// <summary>The Pay button.</summary>
        public Result OnPay()
        {
            decimal amount = GetControlValue<decimal>("ebAmount");
            if (amount <= 0)
                return new Result(ResultCodesApplet.NoPaymentEntered, ResultSeverity.Error, LoadLocalString("NoPaymentEntered"));
            var unpaid = ((ComponentCollection)CompList.GetByID(m_COMPID_UNPAIDFEES)).Cast<IFee>();
            GridState grid = GetControlValue("gUnpaidFees") as GridState;
            List<int> keys = unpaid.Select(f => f.ApplicationFeeKey)
                .Where(k => grid == null || grid.SelectedKeys.Count == 0 || grid.SelectedKeys.Cast<object>().Any(s => s.ToString() == k.ToString())).ToList();
            int paymentKey;
            Result result = ((IApplication)CompList.GetByID(m_COMPID_APPLICATION)).PayFees(amount, keys, out paymentKey);
            return result.IsSuccess ? CloseModalView(paymentKey) : result;
        }
    }
}
