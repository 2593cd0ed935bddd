/*
 * Abstract applet base that runs a billing-account change for the application held in CompList
 * under the id in MainComponent. Each of the three option handlers saves the user's transfer
 * choice in applet state. It then asks the application whether the change may proceed and closes
 * the modal view, either onward to approval or to an unpaid-fee message. HasAccountChanged turns
 * account-change result codes into a call to the overridable ChangeAccount hook when the
 * application carries fees. UpdateAccountKey reloads the application, sets its active billing
 * account and saves it, but only when the CDR Billing license is present.
 */
using System;
using System.Linq.Expressions;

using log4net;

using Welririx.Core;
using Welririx.UI.Web;
using Welririx.UI.Web.Data;
using Welririx.UI.Web.Controls;
using Welririx.Core.Business;
using Welririx.Security;
using Welririx.Security.UI.Server.BLL;
using Welririx.Security.UI.Server.DAL;
using Welririx.Resources;
using Welririx.Core.Linq;
using Welririx.Core.Linq2Composite;
using Welririx.Billing;
using Welririx.Locations;
using Welririx.CDR;
using Welririx.Address;
using Welririx.Common;

namespace Welririx.CDR
{
    public abstract class CDRChangeSiteAppletBase : Welririx.UI.Web.ChildVisualApplet
    {
        #region Private Fields
        /// <summary>
        /// State key under which the chosen transfer type is saved and read; CleanUpStateSettings
        /// clears the same key.
        /// </summary>
        private const string ChangeAccountTransferTransaction = "ChangeAcctXferTrns";
        #endregion

        #region Protected Properties

        /// <summary>
        /// Id of the application component in CompList; OpenChangeBillAccountApprovalWindow and
        /// TransferRequiresApproval both resolve the application through it, so a derived applet
        /// sets it before they run.
        /// </summary>
        protected string MainComponent
        {
            get { return GetStateValue<string>("MainComponent"); }
            set { SaveStateValue("MainComponent", value); }
        }

        protected BillingAccountChangeTransferType ChangeAccountTransferType
        {
            get { return GetStateValue<BillingAccountChangeTransferType>(ChangeAccountTransferTransaction); }
            set { SaveStateValue(ChangeAccountTransferTransaction, value); }
        }
        #endregion

        #region State Methods

        /// <summary>
        /// Clears the saved transfer type before the base cleanup runs, so a later change does not
        /// start from an earlier choice.
        /// </summary>
        protected override void CleanUpStateSettings()
        {
            ClearStateValue(ChangeAccountTransferTransaction);
            base.CleanUpStateSettings();
        }
        #endregion

        #region Protected Methods
        protected Result HasAccountChanged(ICommonApplication application, Int16 accountType)
        {
            var result = Result.Success;

            int processedAccounts;
            result = CDRUtils.HasAccountChanged(application, null, accountType, out processedAccounts);

            // These codes mean the holder, the billing account or both changed, with or without a
            // transfer or a pending approval; any other code skips the block and is returned
            // unchanged.
            if (result.Code == CDRResultCodes.ACCOUNT_HOLDER_CHANGED ||
                result.Code == CDRResultCodes.BILLING_ACCOUNT_CHANGED ||
                result.Code == CDRResultCodes.BOTH_BILLACCT_AND_HOLDER_CHANGED ||
                result.Code == CDRResultCodes.BILLING_ACCOUNT_CHANGED_TRANSACTIONS_TRANSFERRED ||
                result.Code == CDRResultCodes.BILLING_ACCOUNT_CHANGED_UNPAID_BALANCE_TRANSFERRED ||
                result.Code == CDRResultCodes.BILLING_ACCOUNT_CHANGED_ALL_TRANSACTIONS_TRANSFER_NEEDS_APPROVAL ||
                result.Code == CDRResultCodes.BILLING_ACCOUNT_CHANGED_UNPAID_BALANCE_TRANSFER_NEEDS_APPROVAL ||
                result.Code == CDRResultCodes.USER_SHOULD_OPEN_CASE_TO_KEEP_ACCOUNT_INFO ||
                result.Code == CDRResultCodes.BOTH_BILLACCT_AND_HOLDER_CHANGED_NEEDS_APPROVAL ||
                result.Code == CDRResultCodes.ACCOUNT_HOLDER_CHANGED_NEEDS_APPROVAL ||
                result.Code == CDRResultCodes.BILLING_ACCOUNT_CHANGED_NEEDS_APPROVAL)
            {
                // With at least one fee, the ChangeAccount hook runs and the change code itself is
                // returned. With no fees, a successful change code is replaced by plain Success,
                // while a failing code from the list is returned as it is.
                if (application.Application.Fees.Count > 0)
                {
                    ChangeAccount();
                }
                else if (result.IsSuccess)
                {
                    result = Result.Success;
                }
            }
            return result;
        }

        /// <summary>
        /// Hook for derived applets; empty here, so with fees nothing more happens than returning
        /// the change code.
        /// </summary>
        protected virtual void ChangeAccount()
        {
        }

        public Result UpdateAccountKey(ICommonApplication application)
        {
            var result = Result.Success;

            // Without the license the application is neither loaded nor updated, and Success is
            // returned.
            if (!CurrentUser.HasPurchasedServerLicense("CDR Billing"))
            {
                return result;
            }

            result = application.LoadByKey();
            if (result.IsSuccess && !result.IsNoDataFound)
            {
                // The active billing account is set, and the application saved, only when the load
                // found the application; a failed load or setting is returned as it is.
                result = application.Application.SetActiveBillingAccount(application);
                if (result.IsSuccess)
                {
                    result = application.Application.Update();
                }
            }

            return result;
        }
        #endregion

        #region Public API
        /// <summary>
        /// Shows the message in an OK message box; the modal closed in
        /// OpenChangeBillAccountApprovalWindow passes this method's name and a localized message.
        /// </summary>
        public virtual void HandleUnpaidFees(string msg)
        {
            OpenMessageBox(msg, CmdShowMessageBox.MessageBoxType.OK);
        }

        private void OpenChangeBillAccountApprovalWindow()
        {
            var application = (ICommonApplication)CompList.GetByID(MainComponent);
            // Checks the transfer type that the calling option handler saved just before, so the
            // check always reflects the latest choice.
            Result result = application.Application.CheckBeforeChangingBillingAccount(ChangeAccountTransferType);

            if (result.IsSuccess)
            {
                // Success closes the modal and names OpenChangeBillAccountApproval as the next
                // step; a partially paid fee closes it toward HandleUnpaidFees; any other failing
                // code closes nothing.
                CloseModalView("OpenChangeBillAccountApproval");
            }
            else if (result.Code == CDRResultCodes.ACCOUNT_CHANGE_MULTIFUNDRECEIPT_PARTIAL_PAID_FEE)
            {
                // The resource is looked up against the base type of the runtime type, which is
                // this class only when the concrete applet derives from it directly.
                string msg = LoadLocalString("CannotChangeAcctPartialPaidFeesMsg", this.GetType().BaseType);
                CloseModalView("HandleUnpaidFees", msg);
            }
        }

        /// <summary>
        /// Each option handler first saves its transfer type and then runs the shared check, in
        /// that order.
        /// </summary>
        public virtual void OnTransferFeeTransactionsOption()
        {
            ChangeAccountTransferType = BillingAccountChangeTransferType.TransferTransactions;
            OpenChangeBillAccountApprovalWindow();
        }

        public virtual void OnChangeAccountOnlyOption()
        {
            ChangeAccountTransferType = BillingAccountChangeTransferType.ChangeAccountOnly;
            OpenChangeBillAccountApprovalWindow();
        }

        /// <summary>
        /// Only TransferTransactions can require approval; it does unless a CDR config exists whose
        /// rule for the application's product family says it need not. Example: ChangeAccountOnly
        /// gives false, TransferTransactions with no CDR config gives true.
        /// </summary>
        protected virtual bool TransferRequiresApproval()
        {
            var requireApproval = false;
            var application = CompList.GetById<ICommonApplication>(MainComponent);
            if (ChangeAccountTransferType == BillingAccountChangeTransferType.TransferTransactions)
            {
                requireApproval = true;
                var config = (Core.ConfigurationNew.Derived.CDR.CDRConfig)Core.ServerApplication.ConfigContext.GetConfig("CDR");
                if (config != null && !config.TransferAllAccountRequiresApproval(application.Application.CDRProductFamily))
                {
                    requireApproval = false;
                }
            }
            return requireApproval;
        }

        public virtual void OnTransferUnpaidBalancesOption()
        {
            ChangeAccountTransferType = BillingAccountChangeTransferType.TransferUnpaidBalances;
            OpenChangeBillAccountApprovalWindow();
        }
        #endregion
    }
}
