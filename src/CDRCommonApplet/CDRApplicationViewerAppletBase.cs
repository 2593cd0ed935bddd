/*
 * Provides an abstract viewer applet base for CDR applications that passes its lifecycle steps
 * (state retrieval, view initialisation, defaults, initial load) to InfoViewerApplet and adds two
 * helpers that show or hide a responsible-account-holder checkbox or grid column. Both helpers act
 * only when the current user holds the CDR Billing server license and an application type is
 * given. They ask CDRUtils.GetRespAccountSettings for two flags, availability and holder status.
 * Availability drives visibility, and holder status drives the checkbox value. Subclasses pass
 * their own undecorated control or column IDs, which are decorated with GetDecoratedName before
 * lookup.
 */
namespace CDRCommonApplet {
    using System;
    using System.ComponentModel.Design;
    using Welririx.UI.Tag;
	using System.Security.Cryptography;
    
    using Welririx.CDR;
#region LicenseCheck
    using Welririx.Utils.LicenseLibrary;
#endregion
    using Welririx.Utils.Context;
	using Welririx.Core;
	using Welririx.AA;
	using Welririx.DO;
	using Welririx.DO.Tagging;
	using Welririx.SDO;
	using Welririx.EDMSProxy;
	using Welririx.Utils;
	using Welririx.Utils.ExceptionManagement;
	using Welririx.Utils.ExtendedProperty;
	using Welririx.Utils.Logging;
	using Welririx.Utils.PropertyBag;
	using MMS.UtilityServices.Log;
	using Welririx.Utils.TraceFilter;
	using MMS.Utils.TagLib;
	using Welririx.UI.Web;
	using Welririx.UI.Web.Controls;
	using Welririx.UI.Web.Resources;
	using Welririx.UI.Web.StateManagement;
	using Welririx.UI.Web.Upload;
	using Welririx.UI.Web.Wizards;
	using Welririx.Utils.State;
    using Welririx.Utils.Transactor;
    
    public abstract class CDRApplicationViewerAppletBase : InfoViewerApplet {
        
        #region AppContext Member Variables
        
        protected const string RespAccountHolderPropName = "ApplicationType.RespAccountHolder";
        
        public struct ResultCodesApplet {
            public static long ComponentIsNull;
        }
        
        #endregion
        
        #region Property Accessors
        
        /// <summary>
        /// The license is checked by name on every read, so both helpers re-query CurrentUser each
        /// time they run.
        /// </summary>
        protected bool HasCDRBillingLicense {
            get {
                return CurrentUser.HasPurchasedServerLicense("CDR Billing");
            }
        }

        #region Constructors
        protected CDRApplicationViewerAppletBase() 
            : 
                base() {
        }
        #endregion
        #endregion
        
        #region Public Methods
        
        /// <summary>
        /// Retrieves the persisted data into the Applet state. Should be 
        /// called at PostBack_1 &amp; any other time that requires State Settings 
        /// to be refreshed from persistent storage
        /// </summary>
        /// <returns>Success|SomeError</returns>
        protected override Welririx.Core.Result RetrieveStateSettings() {
            Welririx.Core.Result localResult = Welririx.Core.Result.Success;
            
            // The base result is combined with the local Success, so whatever the base reports
            // carries through.
            localResult += base.RetrieveStateSettings();
            
            return localResult;
        }
        
        /// <summary>
        /// Initialises the View state
        /// </summary>
        /// <returns>Success|SomeError</returns>
        public override Welririx.Core.Result InitView() {
            Welririx.Core.Result localResult = Welririx.Core.Result.Success;
            
            // Plain assignment replaces the initial Success, so this returns exactly the base
            // result.
            localResult = base.InitView();
            
            return localResult;
        }

        /// <summary>
        /// Set Default values for all of the controls on this Applet
        /// </summary>
        /// <returns>Success|SomeError</returns>
        protected override Welririx.Core.Result SetDefaultValues() {
            Welririx.Core.Result localResult = Welririx.Core.Result.Success;

            localResult = base.SetDefaultValues();
            
            return localResult;
        }
        
        /// <summary>
        /// Initial Startup Load
        /// </summary>
        /// <returns>Success|SomeError</returns>
        protected override Welririx.Core.Result InitialLoad() {
            Welririx.Core.Result localResult = Welririx.Core.Result.Success;
            
            localResult += base.InitialLoad();
            
            return localResult;
        }

        /// <summary>
        /// Helper method to show or hide the Resp Account Holder checkbox. If the biller is a CDR Billing Biller and 
        /// if the appl type and/or licence types are configured for Resp Account holder, then this checkbox will be 
        /// configured accordingly.
        /// </summary>
        protected virtual Welririx.Core.Result SetRespAccountHolderCheckBoxProperties(Welririx.CDR.ICommonApplicationType applicationType, string checkBoxCtrlId) {
            // If the license is missing or applicationType is null, this returns Success and
            // leaves the checkbox untouched.
            Welririx.Core.Result localResult = Welririx.Core.Result.Success;

            bool isRespAccountInfoAvailable = false;
            bool isRespAccountHolder = false;

            if ((this.HasCDRBillingLicense) && (applicationType != null)) {
                // The two flags are filled through ref parameters, and this call's result replaces
                // localResult. On failure no control is changed and that failure is returned.
                localResult = CDRUtils.GetRespAccountSettings(applicationType, ref isRespAccountInfoAvailable, ref isRespAccountHolder);
                
                if (localResult.IsSuccess) {
                    // The control ID is decorated before lookup, so callers pass the bare ID. A
                    // typed server-side control is tried first.
                    Welririx.UI.Web.Controls.CheckBox respAccountHolderCheckBox = this.FindControl<Welririx.UI.Web.Controls.CheckBox>(GetDecoratedName(checkBoxCtrlId));
                    if (respAccountHolderCheckBox != null) {

                        // Set Control visibility
                        respAccountHolderCheckBox.IsVisible = isRespAccountInfoAvailable;
                        
                        // Set Control Value
                        if (isRespAccountInfoAvailable == true) {
                            // Checked is written only when the information is available. A hidden
                            // checkbox therefore keeps whatever value it already had.
                            respAccountHolderCheckBox.Checked = isRespAccountHolder;
                        }
                    }
                    else {
                        // When no typed control is found, the same visibility and value are
                        // applied by name through SetControlAttribute and SetControlValue. Their
                        // results are added to localResult.
                        localResult += SetControlAttribute(GetDecoratedName(checkBoxCtrlId), "visible", isRespAccountInfoAvailable);
                        if (isRespAccountInfoAvailable == true) {
                            localResult += SetControlValue(GetDecoratedName(checkBoxCtrlId), isRespAccountHolder);
                        }
                    }
                }
            }
            
            return localResult;
        }
        
        protected virtual Welririx.Core.Result ShowHideRespAccountHolderGridColumn(Welririx.UI.Web.Controls.GridState gridState, Welririx.CDR.ICommonApplicationType applicationType, string primaryApplicantGridColumnId, string respAcctHoldGridColumnId) {
            Welririx.Core.Result localResult = Welririx.Core.Result.Success;

            bool isRespAccountInfoAvailable = false;
            bool isRespAccountHolder = false;

            // The grid state must also be non-null, or nothing happens and Success is returned.
            if ((this.HasCDRBillingLicense) && (applicationType != null) && (gridState != null)) {
                localResult = CDRUtils.GetRespAccountSettings(applicationType, ref isRespAccountInfoAvailable, ref isRespAccountHolder);
                
                if (localResult.IsSuccess) {

                    // The column is located by its ID through GetColumnIndex, and that index is
                    // used straight into Columns.
                    Welririx.UI.Web.Controls.GridColumn gridColumn = gridState.Columns[gridState.GetColumnIndex(respAcctHoldGridColumnId, false)];
                    if (gridColumn != null) {

                        // Set Control visibility
                        gridColumn.HideAlways = !(isRespAccountInfoAvailable);

                        {
                            #region Change Visible State
                            // Setting HideAlways changes only the server-side column. This queued
                            // page command carries the new visibility to the rendered grid, and
                            // the grid is named by its decorated ID.
                            this.Page.AddCommand(new Welririx.UI.Web.Controls.CmdChangeGridColumnVisibility(GetDecoratedName(gridState.ID), gridColumn.ID, gridColumn.HideAlways));
                            #endregion
                        }
                    }
                    // The refresh runs whenever the settings lookup succeeded, even when no
                    // matching column was found.
                    gridState.Refresh(true);
                }
            }
            
            return localResult;
        }
        #endregion
    }
}
