/*
 * Abstract base for fee-payment applets that adjusts the controls for an application type's
 * responsible-account-holder setting and shows refund details. The checkbox and grid-column
 * helpers are gated by the CDR Billing license and read the show and default settings through
 * CDRUtils.GetRespAccountSettings. The lifecycle overrides only pass the base result back.
 * SelectAndGetResponsibleAccountHolder fetches the holder from the application and selects its
 * grid row. ShowRefundDetails parses a list of refund keys and shows the latest refund's
 * transaction time.
 */
using System;
using System.Data;
using System.Web.UI;
using System.Linq;
using System.Linq.Expressions;
using System.Dynamic;

using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Business.Constants;
using Welririx.Core.Linq;
using Welririx.Core.Linq2Composite;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Data;
using Welririx.Security;
using Welririx.Resources;
using Welririx.Locations;
using Welririx.Billing;
using Welririx.PropertyGroups;
using Welririx.Site;
using Welririx.Core.Security;
using Welririx.Collections;
using Welririx.CDR;
using Welririx.CDR.Case.Extensions;


namespace CDRCommonApplet
{
    public abstract class CDRFeePayAppletBase : Welririx.UI.Web.ChildVisualApplet
    {
        protected const String RespAccountHolderPropName = "RespAccountHolder";

        #region ResultCodes

        /// <summary>
        /// public structure to store the components result code mask.
        /// </summary>
        public struct ResultCodesApplet
        {
            /// <summary>
            /// The main component is NULL
            /// </summary>
            public static Int64 NULLComponent = 0;

            public static Int64 NoPaymentEntered = 1111;
        }

        #endregion

        /// <summary>
        /// Evaluated on every access, so each helper checks the current user's license afresh
        /// rather than using a cached value.
        /// </summary>
        protected bool HasCDRBillingLicense
        {
            get { return CurrentUser.HasPurchasedServerLicense("CDR Billing"); }
        }
        #region "State Methods"
        /// <summary>
        /// This and the other lifecycle overrides below add no work of their own and return the
        /// base applet's result.
        /// </summary>
        protected override Result RetrieveStateSettings()
        {
            Result lresult = Result.Success;

            lresult += base.RetrieveStateSettings();
            return lresult;
        }
       
        protected override void CleanUpStateSettings()
        {
            base.CleanUpStateSettings();
        }

        #endregion

        #region InitialView methods
        public override Result InitView()
        {
            Result lresult = Result.Success;

            lresult = base.InitView();

            return lresult;
        }

        #endregion

        #region InitialLoad methods

        protected override Result SetDefaultValues()
        {
            Result lresult = Result.Success;

            lresult = base.SetDefaultValues();

            return lresult;
        }

        protected override Result InitialLoad()
        {
            Result lresult = Result.Success;

            lresult += base.InitialLoad();

            return lresult;
        }

        #endregion

        #region "Protected Methods"
        /// <summary>
        /// Without an application type or the license, no control changes and Success is returned;
        /// a failed settings lookup is returned before any control is touched.
        /// </summary>
        protected virtual Result SetRespAccountHolderCheckBoxProperties(ICommonApplicationType applicationType, string checkBoxCtrlId)
        {
            Result result = Result.Success;

            bool showCheckBox = false;
            bool defaultValue = false;

            if (applicationType != null && this.HasCDRBillingLicense)
            {
                result = CDRUtils.GetRespAccountSettings(applicationType, ref showCheckBox, ref defaultValue);

                if (result.IsSuccess)
                {
                    // When no server-side CheckBox exists under the decorated id, the fallback
                    // sets the visible attribute and value by name, adding each outcome into
                    // result.
                    CheckBox respAccHolderCheckBox = FindControl<CheckBox>(GetDecoratedName(checkBoxCtrlId));
                    if (respAccHolderCheckBox != null)
                    {
                        respAccHolderCheckBox.IsVisible = showCheckBox;
                        // The default is applied only when the box is shown, so a hidden box keeps
                        // its current check state.
                        if (showCheckBox)
                        {
                            respAccHolderCheckBox.Checked = defaultValue;
                        }
                    }
                    else
                    {
                        result += SetControlAttribute(GetDecoratedName(checkBoxCtrlId), "visible", showCheckBox);
                        if (showCheckBox)
                        {
                            result += SetControlValue(GetDecoratedName(checkBoxCtrlId), defaultValue);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Needs the license, an application type and a grid; if any is missing, Success is
        /// returned and the grid is left as it is.
        /// </summary>
        protected virtual Result ShowHideRespAccountHolderGridColumn(Grid grid, ICommonApplicationType applicationType, string primaryApplicantGridColumnId, string respAcctHoldGridColumnId)
        {
            Result result = Result.Success;

            bool showCheckBox = false;
            bool defaultValue = false;

            if (this.HasCDRBillingLicense && applicationType != null && grid != null)
            {
                result = CDRUtils.GetRespAccountSettings(applicationType, ref showCheckBox, ref defaultValue);

                if (result.IsSuccess)
                {
                    GridColumn respAcctHoldGridColumn = grid.State.Columns[grid.State.GetColumnIndex(respAcctHoldGridColumnId, false)];
                    if (respAcctHoldGridColumn != null)
                    {
                        // HideAlways is the opposite of showCheckBox: a true setting shows the
                        // column, a false one hides it.
                        respAcctHoldGridColumn.HideAlways = showCheckBox ? false : true;
                    }

                    // The grid state is refreshed whenever the settings load successfully, even if
                    // the column lookup gives null.
                    grid.State.Refresh(true); 
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the application's responsible account holder through accountHolder. When one is
        /// found and a grid is given, its row is selected by primary key and the selection result
        /// becomes the return value. A NoDataFound result is returned without any selection.
        /// </summary>
        protected virtual Result SelectAndGetResponsibleAccountHolder(ICommonApplication application, Grid grid, out ICommonApplicant accountHolder)
        {
            Result result = Result.Success;

            accountHolder = null;
            result = application.GetRespAccountHolder(out accountHolder);
            if (result.IsSuccess && !result.IsNoDataFound)
            {
                if (grid != null)
                {
                    result = grid.State.SelectRowByKey(accountHolder.PrimaryKey, true);                    
                } 
            }                 
            return result;
        }

        protected virtual void ShowRefundDetails(string sRefundKeys)
        {
            if (!String.IsNullOrEmpty(sRefundKeys))
            {
                //sRefundKeys could be comma delimited 
                var sRefundKeysArray = sRefundKeys.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                // Each entry goes through Int32.Parse, so a non-numeric entry throws
                // FormatException once the sequence is enumerated.
                var refundKeys = sRefundKeysArray.Select(item => Int32.Parse(item));
                //Get the latest refund
                IAccountTransaction trans = ServerApplication.NewComponent<IAccountTransaction>();
                // Loads the transaction of the highest refund key; example: "12,15" gives keys 12
                // and 15, so the transaction whose refund key is 15 is loaded.
                var getResult = trans.Load(transaction => transaction.Refund.RefundKey == refundKeys.Max());
                
                if (getResult.IsSuccess && !getResult.IsNoDataFound)
                {
                    // The date label is set only when that transaction was found; otherwise it
                    // keeps its earlier value.
                    this.SetControlValue("lbTransDateTime", trans.TransactionDateTime.ToString());
                }

                // The number label shows the whole input string, "12,15" in the example, not only
                // the latest key.
                this.SetControlValue("lbTransNo", sRefundKeys);
            }
        }
        #endregion //"Protected Methods"
    }
}
