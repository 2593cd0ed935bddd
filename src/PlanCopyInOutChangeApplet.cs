/*
 * Runs a modal dialog that checks plan copies in, checks them out, or changes who holds them, for
 * an applicant, outsource or reviewer. InitView is the entry point: it saves the mode and copy
 * count in applet state, loads the application by key, and registers the component collections in
 * CompList. It then loads the selected copies through LoadPlanTracking and opens a page chosen by
 * mode. InitialLoad relies on that state to pre-fill the single editable CommonPlanCopy and, for
 * reviewer modes, to bind the assignment grid. Each save handler validates, passes ApKey and the
 * edited component to a collection method, then closes the modal or reports that the location is
 * in use.
 */
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.Core.Data.Paging;
using Welririx.Resources;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using System;
using System.Collections.Generic;
using System.Collections;

namespace Welririx.CDR
{
    /// <summary>
    /// PlanCopyInOutChangeApplet is a common multi-purpose UI component
    /// and can allowed for Project/Application, Licence/UseApplciation,
    /// Building/BuildingApplication, and Planning/PlanningApplication
    /// </summary> 
    public class PlanCopyInOutChangeApplet : ChildVisualApplet
    {
        #region Constants
        /// <summary>
        /// CompList ID of the single editable plan copy; SetDefaultValues creates it from the
        /// moniker below if absent, and InitialLoad, the save handlers and ValidatePageControls all
        /// look it up by this ID.
        /// </summary>
        private const string m_CommonPlanCopy = "CommonPlanCopy";
        /// <summary>
        /// CompList ID of the collection holding every selected plan copy; InitView registers it,
        /// LoadPlanTracking fills it, and the save handlers call their change or check methods on
        /// it.
        /// </summary>
        private const string m_CommonPlanCopyCollection = "CommonPlanCopyCollection";
        /// <summary>
        /// CompList ID of the review collection that LoadPlanTracking loads only for reviewer check
        /// out and reviewer change.
        /// </summary>
        private const string m_PlanCopyReviewCollection = "PlanCopyReviewCollection";
        /// <summary>
        /// ID under which InitView caches the application it loaded.
        /// </summary>
        private const string m_Application = "Application";
        private const string m_CommonPlanCopyMoniker = "Welririx.CDR.CommonPlanCopy";
        private const string m_CommonPlanCopyCollMoninker = "Welririx.CDR.CommonPlanCopyCollection";

        /// <summary>
        /// Modal titles picked in InitView by change type; the three check-in modes share one page
        /// and differ only by these titles.
        /// </summary>
        private const string TITLE_APPLICANTCHKIN = "Applicant Check In Plan Copy";
        private const string TITLE_APPLICANTCHKOUT = "Applicant Check Out Plan Copy";
        private const string TITLE_APPLICANTCHKCHANGE = "Applicant Change Plan Copy";
        private const string TITLE_OUTSOURCECHKIN = "Outsource Check In Plan Copy";
        private const string TITLE_OUTSOURCECHKOUT = "Outsource Check Out Plan Copy";
        private const string TITLE_OUTSOURCECHKCHANGE = "Outsource Change Plan Copy";
        private const string TITLE_REVIEWERCHKIN = "Reviewer Check In Plan Copy";
        private const string TITLE_REVIEWERCHKOUT = "Reviewer Check Out Plan Copy";
        private const string TITLE_REVIEWERCHKCHANGE = "Reviewer Change Plan Copy";
        #endregion
        #region Protected Session Variables
        /// <summary>
        /// Session key remembering which control opened the applicant popup; the instance id prefix
        /// keeps entries of separate applet instances in one session apart.
        /// </summary>
        protected string SessionPopupSource 
        {
            get { 
                return VContext.InstanceId + "_SOURCE";
            }
        }
        /// <summary>
        /// Number of keys passed to InitView; InitialLoad pre-fills the edit form only when it is
        /// exactly 1. Reads as 0 when nothing is stored or the stored value is not an int.
        /// </summary>
        protected int PlanCopyCount 
        {
            get 
            {
                int result = 0;
                if (null != GetStateValue("PlanCopyCount") &&
                    GetStateValue("PlanCopyCount") is int)
                { 
                    result = Converter.CastToInt(GetStateValue("PlanCopyCount")); 
                }
                return result;
            }
            set { SaveStateValue("PlanCopyCount", value); }
        }
        /// <summary>
        /// Product-family application key taken from the loaded application in InitView; 0 when
        /// unset or not an int.
        /// </summary>
        protected int CDRKey 
        {
            get {
                int result = 0;
                if (null != GetStateValue("CDRKey") &&
                    GetStateValue("CDRKey") is int)
                { 
                    result = Converter.CastToInt(GetStateValue("CDRKey")); 
                }
                return result;
            }
            set { SaveStateValue("CDRKey", value); }
        }
        /// <summary>
        /// Application key saved by InitView after a successful load; every save handler and the
        /// review query pass it on, so 0 means InitView has not run or state was cleared.
        /// </summary>
        protected int ApKey 
        {
            get 
            {
                int result = 0;
                if (null != GetStateValue("ApKey") &&
                    GetStateValue("ApKey") is int)
                { 
                    result = Converter.CastToInt(GetStateValue("ApKey")); 
                }
                return result;
            }
            set { SaveStateValue("ApKey", value); }
        }
        /// <summary>
        /// Family of the loaded application; SetAssignmentReviewGridBinding maps it to a review
        /// name. Falls back to the enum default when nothing is stored.
        /// </summary>
        protected CDRProductFamily ProductFamily 
        {
            get 
            {
                CDRProductFamily result = default(CDRProductFamily);
                if (null != GetStateValue("ProductFamily"))
                {
                    result = GetStateValue<CDRProductFamily>("ProductFamily");
                }
                return result;
            }
            set { SaveStateValue("ProductFamily", value); }
        }
        /// <summary>
        /// Mode set by InitView; it picks the modal page and title, and the reviewer check-out and
        /// reviewer change modes also trigger review loading and grid binding.
        /// </summary>
        protected PlanCopyInOutChangeType ChangeType 
        {
            get 
            {
                PlanCopyInOutChangeType result = default(PlanCopyInOutChangeType);
                if (null != GetStateValue("ChangeType"))
                {
                    result = GetStateValue<PlanCopyInOutChangeType>("ChangeType"); 
                }
                return result;
            }
            set { SaveStateValue("ChangeType", value); }
        }
        #endregion
        #region Protected Methods that pointing to Physical Page
        /// <summary>
        /// Page URLs built on PagePath; InitView opens exactly one of them per change type.
        /// </summary>
        protected string ApplicantChangePageUrl { get { return PagePath + @"/PlanCopyApplicantChange.aspx"; } }
        protected string OutsourceChangePageUrl { get { return PagePath + @"/PlanCopyOutsourceChange.aspx"; } }
        protected string ReviewerChangePageUrl { get { return PagePath + @"/PlanCopyReviewerChange.aspx"; } }
        protected string ApplicantCheckOutPageUrl { get { return PagePath + @"/PlanCopyApplicantCheckOut.aspx"; } } 
        protected string OutsourceCheckOutPageUrl { get { return PagePath + @"/PlanCopyOutsourceCheckOut.aspx"; } } 
        protected string ReviewerCheckOutPageUrl { get { return PagePath + @"/PlanCopyReviewerCheckOut.aspx"; } }
        protected string CheckInPageUrl { get { return PagePath + @"/PlanCopyCheckIn.aspx"; } }
        #endregion
        #region Protected Overriden Methods
        /// <summary>
        /// Clean up any state or session variable unique to this applet or
        /// its enclosed applets and controls no longer belonging to the current context.
        /// This method is called during applet Render cycle.
        /// </summary>
        protected override void CleanUpStateSettings()
        {
            // Base cleanup runs first, then this applet's keys are dropped so a later InitView
            // starts with zero counts and keys.
            base.CleanUpStateSettings();
            ClearStateValue("ApKey");
            ClearStateValue("CDRKey");
            ClearStateValue("ProductFamily");
            ClearStateValue("ChangeType");
            ClearStateValue("PlanCopyCount");
            // Also drops any popup source left over when the applicant popup callback never
            // received data.
            VContext.Session.Remove(SessionPopupSource);
        }
        /// <summary>
        /// Set the applet's default values.
        /// </summary>
        /// <returns></returns>
        protected override Result SetDefaultValues()
        {
            Result result = Result.Success;
            try
            {
                // The editable copy is added only when absent, so repeated default passes keep the
                // existing instance.
                result = base.SetDefaultValues();
                // Make sure all the componnents we need for the PlanCopy are created!
                if (null == CompList.GetByID(m_CommonPlanCopy))
                {
                    CompList.Add(m_CommonPlanCopyMoniker, m_CommonPlanCopy);
                }
            }
            catch (Exception e)
            {
                // Exceptions are shown to the user and not rethrown; result keeps the base result,
                // or Success if the base call threw.
                OpenErrorBox(e);
            }
            return result;
        }
        /// <summary>
        /// Initial applet settings.
        /// </summary>
        /// <returns></returns>
        protected override Result InitialLoad()
        {
            Result result = Result.Success;
            result = base.InitialLoad();
            // A missing component skips pre-filling, but the reviewer grid binding below still
            // runs.
            ICommonPlanCopy currComponent = (ICommonPlanCopy)CompList.GetByID(m_CommonPlanCopy);
            if (currComponent != null)
            {
                // Stamps server local time each time InitialLoad runs.
                currComponent.CopyStatusDateTime = DateTime.Now;
                // With one selected copy its outsource, contact, reviewer and location become the
                // form's starting values; with several copies these fields are left untouched. If
                // the collection held more items, the last one iterated would win.
                if (PlanCopyCount == 1)
                {
                    ICommonPlanCopyCollection collComponent = (ICommonPlanCopyCollection)CompList.GetByID(m_CommonPlanCopyCollection);
                    if (collComponent != null)
                    {
                        foreach (ICommonPlanCopy tmpCopy in collComponent)
                        {
                            currComponent.Outsource = tmpCopy.Outsource;
                            currComponent.Contact = tmpCopy.Contact;
                            currComponent.Reviewer = tmpCopy.Reviewer;
                            currComponent.CurrentLocation = tmpCopy.CurrentLocation;
                        }
                    }
                }
            }

            if(result.IsSuccess)
            {
                // Only these two modes load reviews, so only they get the assignment grid columns
                // bound to a product-specific review.
                if(this.ChangeType == PlanCopyInOutChangeType.ReviewerCheckOut || 
                    this.ChangeType == PlanCopyInOutChangeType.ReviewerChange)
                {
                    result = SetAssignmentReviewGridBinding();
                }
            }
            return result;
        }
        #endregion
        #region public Methods
        /// <summary>
        /// InitView method is a common entrance for plan copy check in and out and change
        /// </summary>
        /// <param name="apKey">plan copy's application key</param>
        /// <param name="PlanCopyKeies">selected plan copy Keys</param>
        /// <param name="changeType">check in out and change type</param>
        /// <returns></returns>
        public Result InitView(int apKey, int[] PlanCopyKeies, PlanCopyInOutChangeType changeType)
        {
            Result result = Result.Success;

            // Mode and count are saved first because LoadPlanTracking reads ChangeType and
            // InitialLoad reads both; a null key array throws here.
            ChangeType = changeType;
            PlanCopyCount = PlanCopyKeies.Length;

            // Load Application and cache it
            IApplication tApplication = NewComponent<IApplication>();
            if (tApplication != null)
            {
                // Applies the key and loads the application; a failed load returns its result and
                // opens no window.
                tApplication.ApplicationKey = Converter.CastToInt(apKey);
                result = tApplication.LoadByKey();
                if (result.IsSuccess)
                {
                    // Keys and family are taken from the loaded application and kept in state for
                    // later postbacks.
                    ApKey = tApplication.ApplicationKey;
                    CDRKey = tApplication.CDRProductFamilyApplicationKey;
                    ProductFamily = tApplication.CDRProductFamily;
                    this.CompList.Add(m_Application, tApplication);

                    // Moniker of the review collection registered under
                    // m_PlanCopyReviewCollection.
                    String moniker = "Welririx.CDR.PlanCopyReviewCollection";
                    if (!string.IsNullOrEmpty(moniker.Trim()))
                    {
                        // Collections are added only when missing, so a repeated InitView reuses
                        // the existing instances.
                        if (null == CompList.GetByID(m_CommonPlanCopyCollection))
                        {
                            CompList.Add(m_CommonPlanCopyCollMoninker, m_CommonPlanCopyCollection);
                        }
                        if (null == CompList.GetByID(m_PlanCopyReviewCollection))
                        {
                            CompList.Add(moniker, m_PlanCopyReviewCollection);
                        }
                        // Must follow the registrations above because it looks both collections up
                        // by ID; on any failure the modal is not opened and that result is
                        // returned.
                        result = LoadPlanTracking(PlanCopyKeies);
                        if (result.IsSuccess)
                        {
                            String title = "";
                            String pageUrl = "";
                            // Default modal size is 650 by 325; reviewer check out and reviewer
                            // change raise the height to 625.
                            int width = 650;
                            int height = 325;

                            // A mode matching no case leaves title and URL as empty strings, and
                            // those are still passed to OpenModalWindow.
                            switch (ChangeType)
                            {
                                case PlanCopyInOutChangeType.ApplicantCheckIn:
                                    title = TITLE_APPLICANTCHKIN;
                                    pageUrl = CheckInPageUrl;
                                    break;
                                case PlanCopyInOutChangeType.ApplicantCheckOut:
                                    title = TITLE_APPLICANTCHKOUT;
                                    pageUrl = ApplicantCheckOutPageUrl;
                                    break;
                                case PlanCopyInOutChangeType.ApplicantChange:
                                    title = TITLE_APPLICANTCHKCHANGE;
                                    pageUrl = ApplicantChangePageUrl;
                                    break;
                                case PlanCopyInOutChangeType.ReviewerCheckIn:
                                    title = TITLE_REVIEWERCHKIN;
                                    pageUrl = CheckInPageUrl;
                                    break;
                                case PlanCopyInOutChangeType.ReviewerCheckOut:
                                    title = TITLE_REVIEWERCHKOUT;
                                    pageUrl = ReviewerCheckOutPageUrl;
                                    height = 625;
                                    break;
                                case PlanCopyInOutChangeType.ReviewerChange:
                                    title = TITLE_REVIEWERCHKCHANGE;
                                    pageUrl = ReviewerChangePageUrl;
                                    height = 625;
                                    break;
                                case PlanCopyInOutChangeType.OutsourceCheckIn:
                                    title = TITLE_OUTSOURCECHKIN;
                                    pageUrl = CheckInPageUrl;
                                    break;
                                case PlanCopyInOutChangeType.OutsourceCheckOut:
                                    title = TITLE_OUTSOURCECHKOUT;
                                    pageUrl = OutsourceCheckOutPageUrl;
                                    break;
                                case PlanCopyInOutChangeType.OutsourceChange:
                                    title = TITLE_OUTSOURCECHKCHANGE;
                                    pageUrl = OutsourceChangePageUrl;
                                    break;
                            }
                            // The modal's result replaces the load result as the method's return
                            // value.
                            result = OpenModalWindow(pageUrl, width, height, title);
                        }
                    }
                    else 
                    {
                        OpenMessageBox("Cannot detect product family");
                    }
                }
            }
            else
            {
                // Reached when NewComponent returns null; result stays Success.
                OpenMessageBox("Cannot create IApplication object");
            }
            return result;
        }
        /// <summary>
        /// Clear Applicant value
        /// </summary>
        /// <returns></returns>
        public Result ClearApplicant()
        {
            Result result = Result.Success;
            ICommonPlanCopy cpCopy = (ICommonPlanCopy)CompList.GetByID(m_CommonPlanCopy);
            if (cpCopy != null)
            {
                // Clears only the contact of the editable copy; returns Success untouched when
                // that component is not registered.
                result = cpCopy.Contact.Clear();
            }
            return result;
        }
        /// <summary>
        /// Open the applicant popup applet and handle the callback
        /// </summary>
        /// <returns></returns>
        public Result OnApplicantPopup()
        {
            Result result = Result.Success;

            // Records the control that raised the popup so OnApplicantPopupClose can write the
            // chosen contact's name back into it.
            VContext.Session[SessionPopupSource] = VContext.SourceID;
            // Opens the popup applet with ApKey as its argument and registers
            // OnApplicantPopupClose as the callback.
            result = CallChildApplet("Welririx.CDR.PlanCopyApplicantPopupApplet", new EventDelegate(OnApplicantPopupClose), ApKey);
            return result;
        }
        /// <summary>
        /// handle the callback for Applicant popup window
        /// </summary>
        /// <returns></returns>
        public Result OnApplicantPopupClose(params object[] info)
        {
            Result result = Result.Success;
            // Without callback data nothing changes, and the stored source id stays in session
            // until CleanUpStateSettings.
            if (info != null && info.Length > 0)
            {
                String controlId = (string)VContext.Session[SessionPopupSource];
                // Removed as soon as it is read so a later callback cannot reuse a stale control
                // id.
                VContext.Session.Remove(SessionPopupSource);

                if (info[0] is GridState)
                {
                    GridState gstate = info[0] as GridState;
                    // Set the key to the hidden key field
                    result = SetControlValueContaining("ebContactKey", Converter.CastToInt(gstate.SelectedKey));
                    if (result.IsSuccess)
                    {
                        IContact tContact = NewComponent<IContact>();
                        if (tContact != null)
                        {
                            tContact.ContactKey = Converter.CastToInt(gstate.SelectedKey);
                            result = tContact.LoadByKey();
                            // The name is written only when the contact was found; on NoDataFound
                            // the hidden key stays set, the visible text is unchanged, and that
                            // result is returned.
                            if (result.IsSuccess && !result.IsNoDataFound)
                            {
                                result = SetControlValueContaining(controlId, tContact.Identity.FullName);
                            }
                        }
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// handle outsource change function
        /// </summary>
        /// <returns></returns>
        public Result OnOutsourceChangeSave()
        {
            Result result = Result.Success;
            // Uses this class's ValidatePageControls, which adds the single-plan location check;
            // on failure nothing is saved, Success is returned and the modal stays open showing
            // the messages.
            if (ValidatePageControls())
            {
                ICommonPlanCopy currComponent = (ICommonPlanCopy)CompList.GetByID(m_CommonPlanCopy);
                ICommonPlanCopyCollection collComponent = (ICommonPlanCopyCollection)CompList.GetByID(m_CommonPlanCopyCollection);
                if (currComponent != null && collComponent != null)
                {
                    // The collection performs the outsource change for ApKey using the edited
                    // copy's values.
                    result = collComponent.ChangeOutsource(ApKey, currComponent);
                    if (result.IsSuccess)
                    {
                        result = CloseModalView();
                    }
                    // apply location rule problem
                    else if (result.Code == CommonPlanCopy.LocationInUse)
                    {
                        SetValidationMessage(GetDecoratedName("ebLocation"), "Location is in use");
                        result = Result.Success;
                    }
                }
                else
                {
                    // Shown when either component is not registered; result stays Success and the
                    // modal stays open.
                    OpenMessageBox("Cannot find component from CompLisat");
                }
            }
            return result;
        }
        /// <summary>
        /// Handle checkout to outsource function
        /// </summary>
        /// <returns></returns>
        public Result OnOutsourceCheckOutSave()
        {
            Result result = Result.Success;
            if (ValidatePageControls())
            {
                ICommonPlanCopy currComponent = (ICommonPlanCopy)CompList.GetByID(m_CommonPlanCopy);
                ICommonPlanCopyCollection collComponent = (ICommonPlanCopyCollection)CompList.GetByID(m_CommonPlanCopyCollection);
                if (currComponent != null && collComponent != null)
                {
                    // Same flow as OnOutsourceChangeSave, with CheckOutToOutsource as the
                    // collection call.
                    result = collComponent.CheckOutToOutsource(ApKey, currComponent);
                    if (result.IsSuccess)
                    {
                        result = CloseModalView();
                    }
                    // apply location rule problem
                    else if (result.Code == CommonPlanCopy.LocationInUse)
                    {
                        SetValidationMessage(GetDecoratedName("ebLocation"), "Location is in use");
                        result = Result.Success;
                    }
                }
                else
                {
                    OpenMessageBox("Cannot find component from CompLisat");
                }
            }
            return result;
        }
        /// <summary>
        /// Handle reviewer change function
        /// </summary>
        /// <returns></returns>
        public Result OnReviewerChangeSave()
        {
            Result result = Result.Success;
            if (ValidatePageControls())
            {
                ICommonPlanCopy currComponent = (ICommonPlanCopy)CompList.GetByID(m_CommonPlanCopy);
                ICommonPlanCopyCollection collComponent = (ICommonPlanCopyCollection)CompList.GetByID(m_CommonPlanCopyCollection);
                if (currComponent != null && collComponent != null)
                {
                    // Same flow as OnOutsourceChangeSave, with ChangeReviewer as the collection
                    // call.
                    result = collComponent.ChangeReviewer(ApKey, currComponent);
                    if (result.IsSuccess)
                    {
                        result = CloseModalView();
                    }
                    // apply location rule problem
                    else if (result.Code == CommonPlanCopy.LocationInUse)
                    {
                        SetValidationMessage(GetDecoratedName("ebLocation"), "Location is in use");
                        result = Result.Success;
                    }
                }
                else
                {
                    OpenMessageBox("Cannot find component from CompLisat");
                }
            }
            return result;
        }
        /// <summary>
        /// Handle checkout to reviewer function
        /// </summary>
        /// <returns></returns>
        public Result OnReviewerCheckOutSave()
        {
            Result result = Result.Success;
            if (ValidatePageControls())
            {
                ICommonPlanCopy currComponent = (ICommonPlanCopy)CompList.GetByID(m_CommonPlanCopy);
                ICommonPlanCopyCollection collComponent = (ICommonPlanCopyCollection)CompList.GetByID(m_CommonPlanCopyCollection);
                if (currComponent != null && collComponent != null)
                {
                    // Same flow as OnOutsourceChangeSave, with CheckOutToReviewer as the
                    // collection call.
                    result = collComponent.CheckOutToReviewer(ApKey, currComponent);
                    if (result.IsSuccess)
                    {
                        result = CloseModalView();
                    }
                    // apply location rule problem
                    else if (result.Code == CommonPlanCopy.LocationInUse)
                    {
                        SetValidationMessage(GetDecoratedName("ebLocation"), "Location is in use");
                        result = Result.Success;
                    }
                }
                else
                {
                    OpenMessageBox("Cannot find component from CompLisat");
                }
            }
            return result;	
        }
        /// <summary>
        /// action when select one item in Assignment Grid
        /// </summary>
        /// <returns></returns>
        public Result OnAssignedReviewerSelectGrid()
        {
            Result result = Result.Success;
            GridState gstate = GetControlValueContaining<GridState>("gAssignment");
            // Acts only when exactly one row is selected and its reviewer cell has a value; no
            // selection or several selected rows leave ebReviewer as it is.
            if (gstate != null && gstate.SelectedRows.Count == 1 && gstate.SelectedRows[0].Cells["gcAssignReviewer"].Value != null)
            {
                string keyDesc = gstate.SelectedRows[0].Cells["gcAssignReviewer"].Value.ToString();
                // A whitespace-only cell is ignored, so it cannot blank an existing reviewer.
                if (keyDesc != null && keyDesc.Trim() != "")
                {
                    result = SetControlValueContaining("ebReviewer", keyDesc);
                }
            }
            return result;
        }
        /// <summary>
        /// handle applicant change function
        /// </summary>
        /// <returns></returns>
        public Result OnApplicantChangeSave()
        {
            Result result = Result.Success;
            if (ValidatePageControls())
            {
                ICommonPlanCopy currComponent = (ICommonPlanCopy)CompList.GetByID(m_CommonPlanCopy);
                ICommonPlanCopyCollection collComponent = (ICommonPlanCopyCollection)CompList.GetByID(m_CommonPlanCopyCollection);
                if (currComponent != null && collComponent != null)
                {
                    // Same flow as OnOutsourceChangeSave, with ChangeApplicant as the collection
                    // call.
                    result = collComponent.ChangeApplicant(ApKey, currComponent);
                    if (result.IsSuccess)
                    {
                        result = CloseModalView();
                    }
                    // apply location rule problem
                    else if (result.Code == CommonPlanCopy.LocationInUse)
                    {
                        SetValidationMessage(GetDecoratedName("ebLocation"), "Location is in use");
                        result = Result.Success;
                    }
                }
                else
                {
                    OpenMessageBox("Cannot find component from CompLisat");
                }
            }
            return result;
        }
        /// <summary>
        /// handle checkout to applicant function
        /// </summary>
        /// <returns></returns>
        public Result OnApplicantCheckOutSave()
        {
            Result result = Result.Success;
            if (ValidatePageControls())
            {
                ICommonPlanCopy currComponent = (ICommonPlanCopy)CompList.GetByID(m_CommonPlanCopy);
                ICommonPlanCopyCollection collComponent = (ICommonPlanCopyCollection)CompList.GetByID(m_CommonPlanCopyCollection);
                if (currComponent != null && collComponent != null)
                {
                    // Same flow as OnOutsourceChangeSave, with CheckOutToApplicant as the
                    // collection call.
                    result = collComponent.CheckOutToApplicant(ApKey, currComponent);
                    if (result.IsSuccess)
                    {
                        result = CloseModalView();
                    }
                    // apply location rule problem
                    else if (result.Code == CommonPlanCopy.LocationInUse)
                    {
                        SetValidationMessage(GetDecoratedName("ebLocation"), "Location is in use");
                        result = Result.Success;
                    }
                }
                else
                {
                    OpenMessageBox("Cannot find component from CompLisat");
                }
            }
            return result;
        }
        /// <summary>
        /// handle check in function
        /// </summary>
        /// <returns></returns>
        public Result OnCheckInSave()
        {
            Result result = Result.Success;
            if (ValidatePageControls())
            {
                ICommonPlanCopy currComponent = (ICommonPlanCopy)CompList.GetByID(m_CommonPlanCopy);
                ICommonPlanCopyCollection collComponent = (ICommonPlanCopyCollection)CompList.GetByID(m_CommonPlanCopyCollection);
                if (currComponent != null && collComponent != null)
                {
                    // Same flow as OnOutsourceChangeSave, with CheckInCopy as the collection call;
                    // the one handler serves all three check-in modes.
                    result = collComponent.CheckInCopy(ApKey, currComponent);
                    if (result.IsSuccess)
                    {
                        result = CloseModalView();
                    }
                    // apply location rule problem
                    else if (result.Code == CommonPlanCopy.LocationInUse)
                    {
                        SetValidationMessage(GetDecoratedName("ebLocation"), "Location is in use");
                        result = Result.Success;
                    }
                }
                else
                {
                    OpenMessageBox("Cannot find component from CompLisat");
                }

            }
            return result;
        }
        /// <summary>
        /// close plan copy  window
        /// </summary>
        /// <returns></returns>
        public Result OnClosePlanCopy()
        {
            Result result = Result.Success;
            // Closes the modal without validating or saving anything.
            result = CloseModalView();
            return result;
        }
        private Result SetAssignmentReviewGridBinding()
        {
            Result result = Result.Success;
            String product = "";
            // Maps the family to a review name, for example Planning to "PlanningReview"; any
            // other value leaves it empty, shows a message, and still returns Success.
            switch (ProductFamily)
            {
                case CDRProductFamily.Building:
                    product = "BuildingReview";
                    break;
                case CDRProductFamily.Planning:
                    product = "PlanningReview";
                    break;
                case CDRProductFamily.Project:
                    product = "ProjectReview";
                    break;
                case CDRProductFamily.Use:
                    product = "UseReview";
                    break;
            }
            if (!string.IsNullOrEmpty(product))
            {

                String[] gdArray = new string[] {"gcAssignReviewKey", 
                                             "gcAssignReviewType", 
                                             "gcAssignReviewer", 
                                             "gcReviewerFullName"};
                GridColumn col;
                foreach (String gdCol in gdArray)
                {
                    // Columns that cannot be found are skipped.
                    col = (GridColumn)FindControl(GetDecoratedName(gdCol));
                    if (col != null)
                    {
                        // Each Bind is used as a format string whose {0} receives the review name,
                        // so a Bind of "{0}.Reviewer" becomes "PlanningReview.Reviewer". Once
                        // filled, the placeholder is gone, so a later call leaves the binding
                        // unchanged.
                        col.Bind = String.Format(col.Bind, product);
                    }
                }
            }
            else
            {
                OpenMessageBox("Invalid Product Family");
            }

            return result;
        }
        #endregion
        #region Validation
        /// <summary>
        /// Default update validations
        /// </summary>
        /// <returns></returns>
        protected bool ValidatePageControls()
        {
            // Base validation always runs first, so its messages appear even when the location
            // check also fails.
            bool result = base.ValidatePageControls();
            bool chkLocationOK = true;
            // Check to see if the new location will be used by other copies
            ICommonPlanCopy currComponent = (ICommonPlanCopy)CompList.GetByID(m_CommonPlanCopy);
            ICommonPlanCopyCollection collComponent = (ICommonPlanCopyCollection)CompList.GetByID(m_CommonPlanCopyCollection);
            if (currComponent != null && collComponent != null)
            {
                // A single-plan location may hold only one copy, so it is rejected when the
                // collection holds more than one; for example, two selected copies sent to a
                // single-plan location fail.
                if (currComponent.CurrentLocation.IsSinglePlan && collComponent.GetTotalCount() > 1)
                {
                    chkLocationOK = false;
                    SetValidationMessage(GetDecoratedName("ebLocation"), "Location is in use");
                }
            }
            // The form is valid only when both the base checks and the location check pass.
            return result && chkLocationOK ;
        }
        #endregion
        #region Common Functions
        /// <summary>
        /// Load the selected plan copies and, for reviewer check out or change, their reviews
        /// </summary>
        /// <param name="PlanCopyKies"></param>
        /// <returns></returns>
        public Result LoadPlanTracking(Int32[] PlanCopyKies)
        {
            Result result = Result.Success;
            // The review filter path is built from this one, giving
            // "PlanCopyReview.PlanCopy.Application.ApplicationKey".
            String fnApplicationKey = "PlanCopy.Application.ApplicationKey";
            String fnPlanCopyReviewApplicationKey = "PlanCopyReview." + fnApplicationKey;
            String idoName = "CDR";
            String fnPlanCopyKey = "PlanCopyReview.PlanCopy.PlanCopyKey";
            // Created once and cleared before the review query is built.
            DBOperativeCollection ops = new DBOperativeCollection();
            ICommonPlanCopyCollection plancopyCollComp = (ICommonPlanCopyCollection)CompList.GetByID(m_CommonPlanCopyCollection);
            if (plancopyCollComp != null)
            {

                // Each key is loaded as its own IPlanCopy; the first key that fails or is not
                // found stops the loop, and copies already added stay in the collection.
                foreach (Int32 keyTmp in PlanCopyKies)
                {
                    IPlanCopy PlanCopyComp = NewComponent<IPlanCopy>();
                    PlanCopyComp.PlanCopyKey = keyTmp;
                    result = PlanCopyComp.LoadByKey();
                    if (!result.IsSuccess || result.IsNoDataFound)
                    {
                        break;
                    }
                    // The collection receives each loaded copy's CommonPlanCopy.
                    plancopyCollComp.Add(PlanCopyComp.CommonPlanCopy);
                }
                // Reviews are loaded only when every key loaded successfully.
                if (result.IsSuccess && !result.IsNoDataFound)
                {
                    if (ChangeType == PlanCopyInOutChangeType.ReviewerCheckOut ||
                        ChangeType == PlanCopyInOutChangeType.ReviewerChange)
                    {
                        // The keys are copied into an ArrayList, which is the value passed to the
                        // In comparison below.
                        ArrayList planCopyKeyArray = new ArrayList();
                        foreach (Int32 tmpKey in PlanCopyKies)
                        {
                            planCopyKeyArray.Add(tmpKey);
                        }
                        IPlanCopyReviewCollection planCopyReviewCollComp = (IPlanCopyReviewCollection)CompList.GetByID(m_PlanCopyReviewCollection);
                        if (planCopyReviewCollComp != null)
                        {
                            ops.Clear();
                            // The review query filters on the application key and on the selected
                            // copy keys; for ApKey 42 and keys 3 and 5 it asks for the reviews of
                            // copies 3 and 5 under application 42.
                            ops.Add(new IDOperativeByCommonID(idoName, fnPlanCopyReviewApplicationKey, ComparisonOperator.Equal, Converter.CastToInt(ApKey)));
                            ops.Add(new IDOperativeByCommonID(idoName, fnPlanCopyKey, ComparisonOperator.In, planCopyKeyArray));

                            result = planCopyReviewCollComp.Load(ops);
                            if (result.IsSuccess)
                            {
                                // Refresh grid
                                GridState gstate = (GridState)GetControlValueContaining("gAssignment");
                                if (gstate != null)
                                {
                                    result += gstate.Refresh(true);
                                }
                            }
                        }
                        else
                        {
                            OpenMessageBox("Cannot retrieve PlanCopyReviewLinkCollection");
                        }
                    }
                }
                else if (result.IsNoDataFound)
                {
                    // A key that is not found shows this message and returns the NoDataFound
                    // result, so InitView opens no modal.
                    OpenMessageBox("Invalid PlanCopy Key");
                }
            }
            else
            {
                // Reached when the plan copy collection was not registered before this call;
                // result stays Success.
                OpenMessageBox("Cannot retrieve PlanCopyCollection");
            }
            return result;
        }
        #endregion
    }
}
