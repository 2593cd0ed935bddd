/*
 * Abstract base for process-manager applets that shows or hides responsible-account-holder
 * controls according to an application type's settings and the CDR Billing license. Each of the
 * checkbox, grid-column and drop-down helpers checks the license itself. The checkbox and column
 * helpers read the settings through CDRUtils.GetRespAccountSettings. The column helper also queues
 * client commands so the rendered grid follows the changed column state. IsCloningApplication
 * reads the Action state value, and the lifecycle overrides only pass through to the base applet.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Web.UI;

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
using Welririx.Common;
using Welririx.Locations;
using Welririx.Inspection;
using Welririx.Billing;
using Welririx.Site;
using Welririx.Collections;
using Welririx.Security.UI.Server.BLL;
using Welririx.CDR;
using Welririx.CDR.Case.Extensions;




namespace CDRCommonApplet
{
    public abstract class CDRProcessManagerAppletBase : Welririx.UI.Web.ChildVisualApplet
    {
        protected const String RespAccountHolderPropName = "RespAccountHolder";

        #region ResultCodes
        /// <summary>
        /// Codes parsed from hexadecimal strings when the struct's statics initialize, giving the
        /// values 1 through 6; FAILEDOperation alone is Int32, the rest are Int64.
        /// </summary>
        public struct AppletResultCodes
        {
            public static Int64 FAILEDApplicationTypeCloning = Int64.Parse("00000000001", System.Globalization.NumberStyles.HexNumber);
            public static Int64 NOTFOUNDTreeState = Int64.Parse("00000000002", System.Globalization.NumberStyles.HexNumber);
            public static Int64 NULLMemoryReference = Int64.Parse("00000000003", System.Globalization.NumberStyles.HexNumber);
            public static Int64 NULLComplist = Int64.Parse("00000000004", System.Globalization.NumberStyles.HexNumber);
            public static Int32 FAILEDOperation = Int32.Parse("00000000005", System.Globalization.NumberStyles.HexNumber);
            public static Int64 FAILEDCaseTypeCloning = Int64.Parse("0000000006", System.Globalization.NumberStyles.HexNumber);
        }
        #endregion

        #region Property

        /// <summary>
        /// Evaluated on every access, so license changes are seen without any caching.
        /// </summary>
        protected bool HasCDRBillingLicense
        {
            get { return CurrentUser.HasPurchasedServerLicense("CDR Billing"); }
        }

        /// <summary>
        /// True only when the Action state value equals "Clone" exactly, compared ordinally and
        /// case-sensitively; a missing value becomes an empty string, so Equals is never called on
        /// null.
        /// </summary>
        protected bool IsCloningApplication
        {
            get
            {
                var actionType = GetStateValue<string>("Action") ?? string.Empty;
                return actionType.Equals("Clone");
            }
        }
        #endregion

        #region "State Methods"

        /// <summary>
        /// Retrieve all Applet/Page/Parent state level variables from the cookies
        /// </summary>
        protected override Result RetrieveStateSettings()
        {
            Result lresult = Result.Success;

            lresult += base.RetrieveStateSettings();
            return lresult;
        }

        /// <summary>
        /// This and the next two overrides only return the base applet's result.
        /// </summary>
        public override Result InitView()
        {
            Result result = Result.Success;

            result = base.InitView();

            return result;
        }

        protected override Result SetDefaultValues()
        {
            Result result = Result.Success;

            result = base.SetDefaultValues();

            return result;
        }

        protected override Result InitialLoad()
        {
            Result result = Result.Success;

            result += base.InitialLoad();

            return result;
        }
        #endregion

        #region "Protected Methods"

        /// <summary>
        /// Shows or hides the responsible-holder checkbox and sets its default check state only
        /// when it is shown. Without the license or a type, Success is returned untouched; a failed
        /// settings lookup is returned before any control changes.
        /// </summary>
        protected virtual Result SetRespAccountHolderCheckBoxProperties(ICommonApplicationType applicationType, string checkBoxCtrlId)
        {
            Result result = Result.Success;

            bool showCheckBox = false;
            bool defaultValue = false;

            if (this.HasCDRBillingLicense && (applicationType != null))
            {
                result = CDRUtils.GetRespAccountSettings(applicationType, ref showCheckBox, ref defaultValue);

                if (result.IsSuccess)
                {
                    // If no server-side CheckBox is found, the fallback sets the visible attribute
                    // and value by decorated name, adding each outcome into result.
                    CheckBox respAccHolderCheckBox = FindControl<CheckBox>(GetDecoratedName(checkBoxCtrlId));
                    if (respAccHolderCheckBox != null)
                    {
                        respAccHolderCheckBox.IsVisible = showCheckBox;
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
        /// Both the primary-applicant and the responsible-holder columns follow the same setting:
        /// both are visible when the checkbox is to be shown and both are hidden otherwise. A null
        /// grid state, type or license leaves everything unchanged.
        /// </summary>
        protected virtual Result ShowHideRespAccountHolderGridColumn(GridState gridState, ICommonApplicationType applicationType, string primaryApplicantGridColumnId, string respAcctHoldGridColumnId)
        {
            Result result = Result.Success;

            bool showCheckBox = false;
            bool defaultValue = false;

            if (this.HasCDRBillingLicense && applicationType != null && gridState != null)
            {
                result = CDRUtils.GetRespAccountSettings(applicationType, ref showCheckBox, ref defaultValue);

                if (result.IsSuccess)
                {
                    GridColumn primaryApplicantGridColumn = gridState.Columns[gridState.GetColumnIndex(primaryApplicantGridColumnId, false)];
                    GridColumn respAcctHoldGridColumn = gridState.Columns[gridState.GetColumnIndex(respAcctHoldGridColumnId, false)];

                    if (primaryApplicantGridColumn != null)
                    {
                        primaryApplicantGridColumn.HideAlways = showCheckBox ? false : true;

                        // Queues a command carrying the column's new hidden flag for the rendered
                        // grid, keyed by the grid's decorated id.
                        Page.AddCommand(new CmdChangeGridColumnVisibility(GetDecoratedName(gridState.ID), primaryApplicantGridColumn.ID, primaryApplicantGridColumn.HideAlways));
                    }
                    if (respAcctHoldGridColumn != null)
                    {
                        respAcctHoldGridColumn.HideAlways = showCheckBox ? false : true;

                        Page.AddCommand(new CmdChangeGridColumnVisibility(GetDecoratedName(gridState.ID), respAcctHoldGridColumn.ID, respAcctHoldGridColumn.HideAlways));
                    }

                    // Refreshed whenever the settings load successfully, even if neither column
                    // was found.
                    gridState.Refresh(true);
                }
            }

            return result;
        }

        /// <summary>
        /// Only ever makes the drop-down visible, never hides it, and returns Success in every
        /// case; the id is used as given, without GetDecoratedName.
        /// </summary>
        protected virtual Result SetRespAccountHolderDropDownProperties(string ddbRespAcctHolderCtrlId)
        {
            Result result = Result.Success;

            DropDownBox respAccHolderDropDown = FindControl<DropDownBox>(ddbRespAcctHolderCtrlId);
            if (respAccHolderDropDown != null && this.HasCDRBillingLicense)
            {
                respAccHolderDropDown.IsVisible = true;
            }

            return result;
        }

        #endregion
    }
}
