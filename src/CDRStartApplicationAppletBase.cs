/*
 * Abstract base for applets that start an application, keeping the ids of the application, its
 * primary applicant and the applicants grid in applet state. Its helpers set up the
 * responsible-account-holder checkbox, grid column and drop-down from the application type and the
 * CDR Billing license. When the user checks the holder box while another applicant already holds
 * that role, OnAccountHolderChanged opens a confirmation modal. Its Yes handler closes the modal
 * toward ReloadApplicants after clearing the other applicant's flag, and its No handler closes it
 * toward ResetRespAccountHolder, which clears the primary's flag. DeleteApplicant removes
 * grid-deleted rows from a collection, and OpenMapWindow validates and fills the linked location
 * before the map opens.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Text.RegularExpressions;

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
using Welririx.CDR.Extensions;

namespace Welririx.CDR
{
    public abstract class CDRStartApplicationAppletBase : Welririx.UI.Web.ChildVisualApplet
    {
        #region Private Fields       	
        protected const String RespAccountHolderPropName = "RespAccountHolder";
        #endregion

        #region Result Codes

        /// <summary>
        /// NULLComponent has no initializer, so it holds the default value 0.
        /// </summary>
        public struct ResultCodesApplet
        {
            /// <summary>
            /// The main component is NULL
            /// </summary>
            public static Int64 NULLComponent;
        }
        #endregion   

        #region abstract methods
        /// <summary>
        /// Derived applets set the ref flag to report whether the responsible account holder
        /// changed.
        /// </summary>
        protected abstract Result HasResponsibleAccountHolderChanged(ref bool hasRespAccountHolderChanged);        
        #endregion

        #region Protected Properties

        /// <summary>
        /// These ids are resolved through CompList by the event handlers below, which check the
        /// resolved components for null before using them.
        /// </summary>
        protected string PrimaryApplicantId
        {
            get { return GetStateValue<string>("PrimaryApplicantId"); }
            set { SaveStateValue("PrimaryApplicantId", value); }
        }

        protected string MainComponent
        {
            get { return GetStateValue<string>("MainComponent"); }
            set { SaveStateValue("MainComponent", value); }
        }

        protected string ApplicantsGrid
        {
            get { return GetStateValue<string>("ApplicantsGrid"); }
            set { SaveStateValue("ApplicantsGrid", value); }
        }

        protected bool HasCDRBillingLicense
        {
            get { return CurrentUser.HasPurchasedServerLicense("CDR Billing"); }
        }
        #endregion

        #region State Methods

        /// <summary>
        /// The base cleanup runs first, then the three ids saved by this class are cleared.
        /// </summary>
        protected override void CleanUpStateSettings()
        {
            base.CleanUpStateSettings();
            ClearStateValue("MainComponent");
            ClearStateValue("ApplicantsGrid");
            ClearStateValue("PrimaryApplicantId");
        }

        protected override Result RetrieveStateSettings()
        {
            Result lresult = Result.Success;

            lresult += base.RetrieveStateSettings();
            return lresult;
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
       
        #region Protected Methods
        /// <summary>
        /// Clears the primary applicant's holder flag whenever the application reports any
        /// responsible account holder; the GetRespAccountHolder result is returned either way.
        /// </summary>
        protected Result ResetAccountHolder(ICommonApplication application, string primaryApplicantId)
        {
            var result = Result.Success;
           
            var primaryApplicant = CompList.GetById<ICommonApplicant>(primaryApplicantId);
            ICommonApplicant respAccountHolder = null;
            
            result = application.GetRespAccountHolder(out respAccountHolder);
            if (result.IsSuccess && respAccountHolder != null)
            {
                primaryApplicant.IsRespAccountHolder = false;
            }   

            return result;
        }

        /// <summary>
        /// The type is loaded by key first, so the settings come from its stored data; a failed or
        /// NoDataFound load skips all changes and is returned.
        /// </summary>
        protected virtual Result SetRespAccountHolderCheckBoxProperties(ICommonApplicationType applicationType, ICommonApplicant applicant, string checkBoxCtrlId, bool hasTypeChanged)
        {
            Result result = Result.Success;

            bool showCheckBox = false;
            bool defaultValue = false;

            if (applicationType != null)
            {
                result = applicationType.LoadByKey();
            }

            if (this.HasCDRBillingLicense && result.IsSuccess && !result.IsNoDataFound)
            {
                result = CDRUtils.GetRespAccountSettings(applicationType, ref showCheckBox, ref defaultValue);

                if (result.IsSuccess)
                {
                    CheckBox respAccHolderCheckBox = FindControl<CheckBox>(GetDecoratedName(checkBoxCtrlId));
                    if (respAccHolderCheckBox != null)
                    {
                        respAccHolderCheckBox.IsVisible = showCheckBox;
                        // Visibility follows the settings on every call, but the default is
                        // applied to the control and to the applicant only when hasTypeChanged. An
                        // earlier user choice therefore survives while the type stays the same.
                        if (hasTypeChanged)
                        {
                            respAccHolderCheckBox.Checked = defaultValue;
                        }
                    }
                    else
                    {
                        result += SetControlAttribute(GetDecoratedName(checkBoxCtrlId), "visible", showCheckBox);
                        if (hasTypeChanged)
                        {
                            // The fallback matches the undecorated id by containment, and its
                            // outcome is not added into result.
                            SetControlValueContaining(checkBoxCtrlId, defaultValue);
                        }                        
                    }

                    if(hasTypeChanged)
                    {
                        // The applicant's flag follows the default even when the checkbox is
                        // hidden.
                        applicant.IsRespAccountHolder = defaultValue;
                    }                
                }
            }            
            return result;
        }

        /// <summary>
        /// Prefers a server-side Grid control with the given id and sets its column directly.
        /// Otherwise it uses the GridState found by partial id, updates its column and queues a
        /// client visibility command. Example: a false showCheckBox sets HideAlways to true.
        /// </summary>
        protected virtual Result ShowHideRespAccountHolderGridColumn(string GridId, ICommonApplicationType applicationType, string primaryApplicantGridColumnId, string respAcctHoldGridColumnId)
                                                                    
        {
            Result result = Result.Success;
            bool showCheckBox = false;
            bool defaultValue = false;
            GridState gridState = GetControlValContaining<GridState>(GridId);

            if (this.HasCDRBillingLicense && applicationType != null)
            {
                result = CDRUtils.GetRespAccountSettings(applicationType, ref showCheckBox, ref defaultValue);

                if (result.IsSuccess)
                {
                    Grid respAcctHoldGridState = FindControl<Grid>(GridId);
                    if (respAcctHoldGridState != null)
                    {
                        respAcctHoldGridState.Columns[respAcctHoldGridColumnId].HideAlways = showCheckBox ? false : true;
                    }
                    else if (gridState != null)
                    {
                        GridColumn respAcctHoldGridColumn = null;

                        // A blank column id leaves the column null, so no column changes and no
                        // command is queued.
                        if (!String.IsNullOrWhiteSpace(respAcctHoldGridColumnId))
                        {
                            respAcctHoldGridColumn = gridState.Columns[gridState.GetColumnIndex(respAcctHoldGridColumnId, false)];
                           
                        }                        

                        if (respAcctHoldGridColumn != null)
                        {
                            respAcctHoldGridColumn.HideAlways = showCheckBox ? false : true;

                            result += Page.AddCommand(new CmdChangeGridColumnVisibility(GetDecoratedName(gridState.ID), respAcctHoldGridColumn.ID, respAcctHoldGridColumn.HideAlways));                            
                        }
                    }
                }
            }
            // The state grid is refreshed whenever it was found, even without the license or when
            // the settings lookup fails.
            if (gridState != null)
            {
                gridState.Refresh(true);
            }

            return result;
        }

        /// <summary>
        /// Only ever makes the drop-down visible, never hides it, and always returns Success.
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


        /// <summary>
        /// Removes each key in the grid's DeletedKeys from the collection and stops at the first
        /// failing removal. The refresh outcome is then added to the last removal result. Any
        /// exception becomes a Result with code -1 and Error severity that carries the exception.
        /// </summary>
        public virtual Result DeleteApplicant<C>(C applicants, string gridId)
            where C : IComponentCollection
        {
            Result result = Result.Success;
            try
            {
                GridState grdApplicants = GetControlValContaining<GridState>(gridId);
                if (grdApplicants != null)
                {
                    foreach (int pk in grdApplicants.DeletedKeys)
                    {
                        result = applicants.RemoveByKey(pk);
                        if (!result.IsSuccess) 
                        {
                            break; 
                        }
                    }
                    result += grdApplicants.Refresh(true);;
                }
            }
            catch (Exception ex)
            {
                result = new Result(-1, ResultSeverity.Error, ex);
            }


            return result;

        }

        #region OnChange Events
        /// <summary>
        /// Handles a change of a holder checkbox; only a checked box, with the license present,
        /// leads to any action.
        /// </summary>
        public virtual Result OnAccountHolderChanged()
        {
            Result result = Result.Success;

            var isChecked = GetControlValue<bool>(VContext.SourceID);

            if (isChecked && this.HasCDRBillingLicense)
            {
                ICommonApplicant otherChkdChkBox = null;
                ICommonApplication application = CompList.GetById<ICommonApplication>(MainComponent);
                ICommonApplicant primaryApplicant = CompList.GetById<ICommonApplicant>(PrimaryApplicantId);

                if (application != null && primaryApplicant != null)
                {
                    // Finds the first non-primary applicant already flagged as responsible account
                    // holder.
                    otherChkdChkBox = application.ContactLinks.Cast<ICommonApplicant>()
                        .FirstOrDefault(x => x.IsRespAccountHolder && !x.IsPrimary);

                    // The prompt needs all of the following: passing validation, another flagged
                    // applicant, a primary contact key above 1, and a type whose rule is not
                    // FixedPayer. Validation comes first in the condition, so it runs on every
                    // qualifying change.
                    if (ValidateChildApplets().IsSuccess && otherChkdChkBox != null && primaryApplicant.Contact.ContactKey > 1
                        && application.CommonApplicationType.RespAccountHolder != CDRRespAccountHolder.FixedPayer)
                    {
                        string modalName = string.Empty;
                        Core.ServerApplication.Strings.LoadStringFromResourceFile(ref modalName, "CDRStartApplicationAppletBase_ChangeAccountHolderTitle", "Welririx.CDR");

                        // Replaces the last path segment; example: "Apps/CDR/Start.aspx" becomes
                        // "Apps/CDR/CDRCommonApplet/RespAccountHolderCheck.aspx". A path with no
                        // slash is replaced whole.
                        var path = Regex.Replace(this.PagePath, @"([^/]+)$", @"CDRCommonApplet/RespAccountHolderCheck.aspx");

                        result = base.OpenModalWindow(path, 600, 236, modalName);
                    }

                    else if (otherChkdChkBox != null && primaryApplicant.Contact.ContactKey <= 1)
                    {
                        // With another holder present and a primary contact key of 1 or less, the
                        // primary's flag is cleared at once, without a prompt. A failed validation
                        // with a higher key changes nothing.
                        primaryApplicant.IsRespAccountHolder = false;
                    }
                }
            }    

            return result;
        }

        /// <summary>
        /// Refreshes the applicants grid found by partial match on the saved ApplicantsGrid id;
        /// always returns Success.
        /// </summary>
        public virtual Result ReloadApplicants()
        {
            var result = Result.Success;

            GridState grdApplicants = GetControlValueContaining<GridState>(ApplicantsGrid);
            if (grdApplicants != null)
            {
                grdApplicants.Refresh(true);
            }
            return result;
        }

        /// <summary>
        /// Yes answer: clears the other applicant's flag, so the primary keeps the role, then
        /// closes the modal toward ReloadApplicants. If no other holder is found, the modal stays
        /// open.
        /// </summary>
        public virtual Result OnRespAccountCheckYesClick()
        {
            Result result = Result.Success;

            ICommonApplicant otherChkdChkBox = null;
            ICommonApplication application = CompList.GetById<ICommonApplication>(MainComponent);
            if (application != null)
            {
                otherChkdChkBox = application.ContactLinks.Cast<ICommonApplicant>()
                    .FirstOrDefault(x => !x.IsPrimary && x.IsRespAccountHolder);

                if (result.IsSuccess && otherChkdChkBox != null)
                {
                    otherChkdChkBox.IsRespAccountHolder = false;
                    result = CloseModalView("ReloadApplicants");
                }
            }

            return result;
        }

        /// <summary>
        /// No answer: closes the modal toward ResetRespAccountHolder, so the primary's flag is
        /// cleared and the other applicant keeps the role.
        /// </summary>
        public virtual Result OnRespAccountCheckNoClick()
        {
            Result result = Result.Success;
            result = CloseModalView("ResetRespAccountHolder");
            return result;
        }

        public virtual Result ResetRespAccountHolder()
        {
             Result result = Result.Success;

             var application = CompList.GetById<ICommonApplication>(MainComponent);
             if (application != null)
             {
                 var primaryApplicant = CompList.GetById<ICommonApplicant>(PrimaryApplicantId);
                 if (result.IsSuccess && primaryApplicant != null)
                 {
                     primaryApplicant.IsRespAccountHolder = false;
                 }
             }

            return result;
        }
        #endregion

        /// <summary>
        /// The map opens only when validation succeeds without a Warning severity, so a warning
        /// also blocks it. Applets implementing ILocationBasedStartProcess fill the linked location
        /// first, and a failure there is returned before the map opens.
        /// </summary>
        public override Result OpenMapWindow(string p_sMapID)
        {
            var result = ValidateChildApplets();
            if (result.IsSuccess && result.Severity != ResultSeverity.Warning)
            {
                if (this is ILocationBasedStartProcess)
                {
                    result = ((ILocationBasedStartProcess)this).FillLinkedLocation();
                }
                if (result.IsSuccess)
                {
                    result = base.OpenMapWindow(p_sMapID);
                }
            }
            return result;
        }


    }
}
