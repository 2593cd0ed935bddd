/*
 * Drives a web view that lists the plan copies assigned to one review of an application and lets a
 * user link, relink and move those copies. Initialization loads the application and stores its
 * keys and product family in applet state. It registers the plan copy and plan copy review
 * collections and fills the assignment grid through ReloadPlanTracking. SetAccess turns pairs of
 * type-based and status-based permission checks into grid rights and stored flags. OnSelectGrid
 * combines those flags with the selected rows' statuses to enable or disable the action links.
 * Grid edits go through AddAssignment or UpdateAssignment, and every child dialog reloads the grid
 * when it closes.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Welririx.Core;
using Welririx.Core.Data;
using Welririx.Core.Business;
using Welririx.UI.Web;
using Welririx.UI.Web.Events;
using Welririx.UI.Web.Controls;

namespace Welririx.CDR
{
    /// <summary>
    /// Holds its working data under GetStateValue and SaveStateValue keys instead of fields, and
    /// CleanUpStateSettings clears those keys. Every switch over ProductFamily handles only
    /// Building, Planning, Project and Use. Any other value falls through with empty names and no
    /// loads.
    /// </summary>
    public class AssignedPlanCopyApplet : ContainedVisualApplet
    {
        //Private Const
        private const string m_CommonPlanCopy = "CommonPlanCopy";
        /// <summary>
        /// Component list ID for the application's plan copies. InitAssignedPlanCopy registers it
        /// once and ReloadPlanTracking loads it by ApKey. The grid add and update handlers search
        /// it to turn a typed copy number into a PlanCopyKey.
        /// </summary>
        private const string m_PlanCopyCollection = "PlanCopyCollection";
        /// <summary>
        /// Component list ID for the links between plan copies and reviews. ReloadPlanTracking
        /// filters it by application and ReviewKey. The grid handlers save no rows when it is not
        /// registered.
        /// </summary>
        private const string m_PlanCopyReviewCollection = "PlanCopyReviewCollection";
        /// <summary>
        /// Component list ID under which InitAssignedPlanCopy stores the loaded application object.
        /// </summary>
        private const string m_Application = "Application";

        /// <summary>
        /// Constructor of the AssignedPlanCopyApplet class
        /// </summary>
        public AssignedPlanCopyApplet()
            : base()
        {
        }

        /// <summary>
        /// SessionPopupSource
        /// </summary>
        protected string SessionPopupSource
        {
            // Session key for the control that opened the review popup. Including InstanceId keeps
            // two instances of this applet in one session from overwriting each other's entry.
            // OnReviewPopup writes it, and OnReviewPopupClose and CleanUpStateSettings remove it.
            get { return VContext.InstanceId + "_SOURCE"; }
        }

        /// <summary>
        /// Property to retrieve the CurrentPageURL
        /// </summary>
        protected CurrentPageURL CurrentPage
        {
            get
            {
                // PlanTracking is the fallback when the state slot is empty or holds another type,
                // so a fresh instance starts on the tracking view. SetAccess switches it to
                // NoAccess, and InitialLoad only binds the grid and checks access while it is
                // PlanTracking.
                CurrentPageURL _CurrentPage = CurrentPageURL.PlanTracking;
                if (GetStateValue("CurrentPage") != null)
                {
                    // A stored value of any other type is ignored rather than cast, so a wrong
                    // entry cannot throw here.
                    if (GetStateValue("CurrentPage") is CurrentPageURL)
                    {
                        _CurrentPage = (CurrentPageURL)GetStateValue("CurrentPage");
                    }
                }
                return _CurrentPage;
            }
            set { SaveStateValue("CurrentPage", value); }
        }

        /// <summary>
        /// Virtual method to retrieve the Url Path of the Applet	
        /// </summary>
        protected override string PageUrl
        {
            get
            {
                // The view path is built on PagePath, the same base SetAccess uses when it swaps
                // in PlanTrackingNoAccess.ascx.
                return PagePath + @"/AssignedPlanCopy.ascx";
            }
        }

        /// <summary>
        /// Property to retrieve the Review Key (ie. ReviewKey)
        /// </summary>
        protected int ReviewKey
        {
            get
            {
                // Returns 0 when the state slot is empty or not an Int32. AddGridRows and
                // UpdateGridRows treat any ReviewKey of 1 or less as unusable and save nothing for
                // it.
                int _ReviewKey = 0;
                if (GetStateValue("ReviewKey") != null)
                {
                    if (GetStateValue("ReviewKey") is Int32)
                    {
                        _ReviewKey = Converter.CastToInt(GetStateValue("ReviewKey"));
                    }
                }
                return _ReviewKey;
            }
            set { SaveStateValue("ReviewKey", value); }
        }

        /// <summary>
        /// Property to retrieve the CDR Key (ie. Permit,BuildingApplication, ProjectApplication,UseApplication and Land)
        /// </summary>
        protected int CDRKey
        {
            get
            {
                // Key of the family-specific application record, copied from
                // CDRProductFamilyApplicationKey in InitAssignedPlanCopy. SetAccess and
                // TypeBaseAccessPath load the family application by it, and OnLogHistory passes it
                // to the history applet. It is 0 when unset or not an Int32.
                int _CDRKey = 0;
                if (GetStateValue("CDRKey") != null)
                {
                    if (GetStateValue("CDRKey") is Int32)
                    {
                        _CDRKey = Converter.CastToInt(GetStateValue("CDRKey"));
                    }
                }
                return _CDRKey;
            }
            set { SaveStateValue("CDRKey", value); }
        }

        /// <summary>
        /// Property to retrieve the Application Key (ie. ApKey)
        /// </summary>
        protected int ApKey
        {
            get
            {
                // The application key set by InitAssignedPlanCopy. ReloadPlanTracking filters both
                // collections on it, and the in/out change, review popup and edit applets receive
                // it. It is 0 when unset or not an Int32.
                int _ApKey = 0;
                if (GetStateValue("ApKey") != null)
                {
                    if (GetStateValue("ApKey") is Int32)
                    {
                        _ApKey = Converter.CastToInt(GetStateValue("ApKey"));
                    }
                }
                return _ApKey;
            }
            set { SaveStateValue("ApKey", value); }
        }

        /// <summary>
        /// Property to retrieve the ProductFamily
        /// </summary>
        protected CDRProductFamily ProductFamily
        {
            get
            {
                // Falls back to default(CDRProductFamily) when nothing is stored.
                // InitAssignedPlanCopy sets it from the loaded application before
                // ReloadPlanTracking first switches on it.
                CDRProductFamily _ProductFamily = default(CDRProductFamily);
                if (GetStateValue("ProductFamily") != null)
                {
                    _ProductFamily = GetStateValue<CDRProductFamily>("ProductFamily");
                }
                return _ProductFamily;
            }
            set { SaveStateValue("ProductFamily", value); }
        }

        /// <summary>
        /// Property to retrieve Has permission to Edit Copies
        /// </summary>
        protected bool HasEditCopyAccess
        {
            get
            {
                // Like the other Has flags below, this defaults to false when unset. SetAccess
                // writes the flags only when the application type, status code and review type
                // were all found, so otherwise they keep their earlier values. OnSelectGrid reads
                // this one for lEditCopies whenever it sets links for a non-empty selection.
                bool _HasEditCopyAccess = false;
                if (GetStateValue("HasEditCopyAccess") != null)
                {
                    _HasEditCopyAccess = GetStateValue<bool>("HasEditCopyAccess");
                }
                return _HasEditCopyAccess;
            }
            set { SaveStateValue("HasEditCopyAccess", value); }
        }

        /// <summary>
        /// Property to retrieve Has permission to Applicant CheckIn
        /// </summary>
        protected bool HasApplicantInAccess
        {
            get
            {
                // Gates lApplicantIn in OnSelectGrid, only for a single Applicant row or several
                // rows that all have Applicant status.
                bool _HasApplicantInAccess = false;
                if (GetStateValue("HasApplicantInAccess") != null)
                {
                    _HasApplicantInAccess = GetStateValue<bool>("HasApplicantInAccess");
                }
                return _HasApplicantInAccess;
            }
            set { SaveStateValue("HasApplicantInAccess", value); }
        }

        /// <summary>
        /// Property to retrieve Has permission to Applicant CheckOut
        /// </summary>
        protected bool HasApplicantOutAccess
        {
            get
            {
                // Gates lApplicantOut, which OnSelectGrid enables only when every selected row
                // with a recognized status is CheckedIn.
                bool _HasApplicantOutAccess = false;
                if (GetStateValue("HasApplicantOutAccess") != null)
                {
                    _HasApplicantOutAccess = GetStateValue<bool>("HasApplicantOutAccess");
                }
                return _HasApplicantOutAccess;
            }
            set { SaveStateValue("HasApplicantOutAccess", value); }
        }

        /// <summary>
        /// Property to retrieve Has permission to Applicant Change
        /// </summary>
        protected bool HasApplicantChangeAccess
        {
            get
            {
                // Gates lApplicantChange, enabled only for one selected row in Applicant status.
                // This matches the single-row rule OpenPlanCopyInOutChangeApplet applies to
                // ApplicantChange.
                bool _HasApplicantChangeAccess = false;
                if (GetStateValue("HasApplicantChangeAccess") != null)
                {
                    _HasApplicantChangeAccess = GetStateValue<bool>("HasApplicantChangeAccess");
                }
                return _HasApplicantChangeAccess;
            }
            set { SaveStateValue("HasApplicantChangeAccess", value); }
        }

        /// <summary>
        /// Property to retrieve Has permission to Outsource CheckIn
        /// </summary>
        protected bool HasOutsourceInAccess
        {
            get
            {
                // Gates lOutsourceCheckIn for a single Outsource row or several rows that all have
                // Outsource status.
                bool _HasOutsourceInAccess = false;
                if (GetStateValue("HasOutsourceInAccess") != null)
                {
                    _HasOutsourceInAccess = GetStateValue<bool>("HasOutsourceInAccess");
                }
                return _HasOutsourceInAccess;
            }
            set { SaveStateValue("HasOutsourceInAccess", value); }
        }

        /// <summary>
        /// Property to retrieve Has permission to Outsource CheckOut
        /// </summary>
        protected bool HasOutsourceOutAccess
        {
            get
            {
                // Gates lOutsourceCheckOut, enabled together with lApplicantOut when the selection
                // is all CheckedIn, whether one row or several.
                bool _HasOutsourceOutAccess = false;
                if (GetStateValue("HasOutsourceOutAccess") != null)
                {
                    _HasOutsourceOutAccess = GetStateValue<bool>("HasOutsourceOutAccess");
                }
                return _HasOutsourceOutAccess;
            }
            set { SaveStateValue("HasOutsourceOutAccess", value); }
        }

        /// <summary>
        /// Property to retrieve Has permission to Outsource Change
        /// </summary>
        protected bool HasOutsourceChangeAccess
        {
            get
            {
                // Gates lOutsourceChange for exactly one selected row in Outsource status, in line
                // with the single-row rule for OutsourceChange.
                bool _HasOutsourceChangeAccess = false;
                if (GetStateValue("HasOutsourceChangeAccess") != null)
                {
                    _HasOutsourceChangeAccess = GetStateValue<bool>("HasOutsourceChangeAccess");
                }
                return _HasOutsourceChangeAccess;
            }
            set { SaveStateValue("HasOutsourceChangeAccess", value); }
        }

        /// <summary>
        /// Property to retrieve Has permission to Reviewer CheckIn
        /// </summary>
        protected bool HasReviewerInAccess
        {
            get
            {
                // Gates lReviewerCheckIn for a single Reviewer row or several rows that all have
                // Reviewer status.
                bool _HasReviewerInAccess = false;
                if (GetStateValue("HasReviewerInAccess") != null)
                {
                    _HasReviewerInAccess = GetStateValue<bool>("HasReviewerInAccess");
                }
                return _HasReviewerInAccess;
            }
            set { SaveStateValue("HasReviewerInAccess", value); }
        }

        /// <summary>
        /// Property to retrieve Has permission to Reviewer CheckOut
        /// </summary>
        protected bool HasReviewerOutAccess
        {
            get
            {
                // Gates lReviewerCheckOut, which OnSelectGrid enables only for one selected
                // CheckedIn row. A multi-row CheckedIn selection leaves it off, matching the
                // single-row rule for ReviewerCheckOut.
                bool _HasReviewerOutAccess = false;
                if (GetStateValue("HasReviewerOutAccess") != null)
                {
                    _HasReviewerOutAccess = GetStateValue<bool>("HasReviewerOutAccess");
                }
                return _HasReviewerOutAccess;
            }
            set { SaveStateValue("HasReviewerOutAccess", value); }
        }

        /// <summary>
        /// Property to retrieve Has permission to Reviewer Change
        /// </summary>
        protected bool HasReviewerChangeAccess
        {
            get
            {
                // Gates lReviewerChange for one selected row in Reviewer status. A selected
                // Outsource row sets that link off directly.
                bool _HasReviewerChangeAccess = false;
                if (GetStateValue("HasReviewerChangeAccess") != null)
                {
                    _HasReviewerChangeAccess = GetStateValue<bool>("HasReviewerChangeAccess");
                }
                return _HasReviewerChangeAccess;
            }
            set { SaveStateValue("HasReviewerChangeAccess", value); }
        }

        /// <summary>
        /// Property to retrieve ParentUCC Id
        /// </summary>
        protected string ParentUCCId
        {
            get
            {
                // Empty string by default. SetAccess swaps to the no-access view only when this
                // holds a value. With it empty, a user lacking view access only sees the grid
                // hidden.
                string _ParentUCCId = "";
                if (GetStateValue("ParentUCCId") != null)
                {
                    _ParentUCCId = GetStateValue<string>("ParentUCCId");
                }
                return _ParentUCCId;
            }
            set { SaveStateValue("ParentUCCId", value); }
        }

        /// <summary>
        /// Property to retrieve the access path based on the application type and review type
        /// </summary>
        public IList<string> TypeBaseAccessPath
        {
            get
            {
                // Builds the nine-part type-based permission path for this applet, matching the
                // first nine arguments of the view check in SetAccess. It loads the family
                // application by CDRKey for its application type, then the review by ReviewKey for
                // its review type code. If a load returns no data, the matching part stays empty.
                Result result = Result.Success;
                string productFamilyCode = "";
                string appTypeGroup = "";
                string reviewGroup = "";
                string accessPath = "";
                string appType = "";
                string reviewSubGroup = "";

                switch (ProductFamily)
                {
                    case CDRProductFamily.Building:
                        productFamilyCode = "Building";
                        appTypeGroup = "Application Types";
                        reviewGroup = "Review";
                        accessPath = "View Review";
                        // Parents whose AppletID contains RecordResult use the Record Review
                        // Results branch of the permission tree. Every other parent uses View
                        // Review.
                        if (ParentDelegate.AppletID.Contains("RecordResult"))
                        {
                            accessPath = "Record Review Results";
                        }

                        Building.IBuildingApplication bldgApplication = NewComponent<Building.IBuildingApplication>();
                        // If the component can't be created, the type and review parts stay empty
                        // and result stays Success, so the getter does not throw.
                        if (bldgApplication != null)
                        {
                            bldgApplication.BuildingApplicationKey = CDRKey;
                            result = bldgApplication.LoadByKey();
                            // The review is loaded only after the application loads with data. A
                            // missing application leaves both appType and reviewSubGroup empty.
                            if (result.IsSuccess && !result.IsNoDataFound)
                            {
                                appType = bldgApplication.ApplicationType.ApplicationType;

                                Building.IReview bldgReview = NewComponent<Building.IReview>();
                                if (bldgReview != null)
                                {
                                    bldgReview.ReviewKey = ReviewKey;
                                    result = bldgReview.LoadByKey();
                                    if (result.IsSuccess && !result.IsNoDataFound)
                                    {
                                        reviewSubGroup = bldgReview.ReviewType.Code;
                                    }
                                }
                            }
                        }
                        break;
                    // Planning, Project and Use repeat the Building steps with their own
                    // application and review components and key properties.
                    case CDRProductFamily.Planning:
                        productFamilyCode = "Planning";
                        appTypeGroup = "Application Types";
                        reviewGroup = "Review";
                        accessPath = "View Review";
                        if (ParentDelegate.AppletID.Contains("RecordResult"))
                        {
                            accessPath = "Record Review Results";
                        }

                        Planning.IPlanningApplication planApplication = NewComponent<Planning.IPlanningApplication>();
                        if (planApplication != null)
                        {
                            planApplication.PlanningApplicationKey = CDRKey;
                            result = planApplication.LoadByKey();
                            if (result.IsSuccess && !result.IsNoDataFound)
                            {
                                appType = planApplication.ApplicationType.ApplicationType;

                                Planning.IReview planReview = NewComponent<Planning.IReview>();
                                if (planReview != null)
                                {
                                    planReview.ReviewKey = ReviewKey;
                                    result = planReview.LoadByKey();
                                    if (result.IsSuccess && !result.IsNoDataFound)
                                    {
                                        reviewSubGroup = planReview.ReviewType.Code;
                                    }
                                }
                            }
                        }
                        break;
                    case CDRProductFamily.Project:
                        productFamilyCode = "Project";
                        appTypeGroup = "Application Types";
                        reviewGroup = "Review";
                        accessPath = "View Review";
                        if (ParentDelegate.AppletID.Contains("RecordResult"))
                        {
                            accessPath = "Record Review Results";
                        }

                        Project.IProjectApplication projectApplication = NewComponent<Project.IProjectApplication>();
                        if (projectApplication != null)
                        {
                            projectApplication.ProjectApplicationKey = CDRKey;
                            result = projectApplication.LoadByKey();
                            if (result.IsSuccess && !result.IsNoDataFound)
                            {
                                appType = projectApplication.ApplicationType.ApplicationType;

                                Project.IReview projectReview = NewComponent<Project.IReview>();
                                if (projectReview != null)
                                {
                                    projectReview.ReviewKey = ReviewKey;
                                    result = projectReview.LoadByKey();
                                    if (result.IsSuccess && !result.IsNoDataFound)
                                    {
                                        reviewSubGroup = projectReview.ReviewType.Code;
                                    }
                                }
                            }
                        }
                        break;
                    case CDRProductFamily.Use:
                        productFamilyCode = "Use";
                        appTypeGroup = "Application Types";
                        reviewGroup = "Review";
                        accessPath = "View Review";
                        if (ParentDelegate.AppletID.Contains("RecordResult"))
                        {
                            accessPath = "Record Review Results";
                        }

                        Use.IUseApplication useApplication = NewComponent<Use.IUseApplication>();
                        if (useApplication != null)
                        {
                            useApplication.UseApplicationKey = CDRKey;
                            result = useApplication.LoadByKey();
                            if (result.IsSuccess && !result.IsNoDataFound)
                            {
                                appType = useApplication.ApplicationType.ApplicationType;

                                Use.IReview useReview = NewComponent<Use.IReview>();
                                if (useReview != null)
                                {
                                    useReview.ReviewKey = ReviewKey;
                                    result = useReview.LoadByKey();
                                    if (result.IsSuccess && !result.IsNoDataFound)
                                    {
                                        reviewSubGroup = useReview.ReviewType.Code;
                                    }
                                }
                            }
                        }
                        break;
                }

                // A failed load inside the switch is raised as a ResultException, because a
                // property getter cannot return the Result. An outcome that succeeds with no data
                // found does not throw; it only leaves parts empty.
                if (!result.IsSuccess)
                {
                    throw new ResultException(result);
                }

                // Example: a Building application with type T and review type code R, under a
                // RecordResult parent, gives CDR, Building, Application Types, T, Review, R,
                // Record Review Results, View Plan Copy, Assigned Plan Copy.
                return new List<string>() { "CDR", productFamilyCode, appTypeGroup, appType, reviewGroup, reviewSubGroup, accessPath, "View Plan Copy", "Assigned Plan Copy" };
            }
        }

        /// <summary>
        /// Property to retrieve the access path based on the status codes
        /// </summary>
        public IList<string> StatusBaseAccessPath
        {
            get
            {
                // Builds the seven-part status-based path without loading any data. It matches the
                // first seven arguments of the Status Codes checks SetAccess makes for the grid
                // and log rights, which then add an action, Status and the status code.
                string productFamilyCode = "";
                string reviewGroup = "";
                string accessPath = "";

                switch (ProductFamily)
                {
                    case CDRProductFamily.Building:
                        productFamilyCode = "Building";
                        reviewGroup = "Review";
                        accessPath = "View Review";
                        // Same parent rule as TypeBaseAccessPath: a RecordResult parent selects
                        // Record Review Results, any other parent View Review.
                        if (ParentDelegate.AppletID.Contains("RecordResult"))
                        {
                            accessPath = "Record Review Results";
                        }
                        break;
                    case CDRProductFamily.Planning:
                        productFamilyCode = "Planning";
                        reviewGroup = "Review";
                        accessPath = "View Review";
                        if (ParentDelegate.AppletID.Contains("RecordResult"))
                        {
                            accessPath = "Record Review Results";
                        }
                        break;
                    case CDRProductFamily.Project:
                        productFamilyCode = "Project";
                        reviewGroup = "Review";
                        accessPath = "View Review";
                        if (ParentDelegate.AppletID.Contains("RecordResult"))
                        {
                            accessPath = "Record Review Results";
                        }
                        break;
                    case CDRProductFamily.Use:
                        productFamilyCode = "Use";
                        reviewGroup = "Review";
                        accessPath = "View Review";
                        if (ParentDelegate.AppletID.Contains("RecordResult"))
                        {
                            accessPath = "Record Review Results";
                        }
                        break;
                }

                // For an unhandled family every variable part is empty. The list is then CDR,
                // empty, Status Codes, empty, empty, View Plan Copy, Assigned Plan Copy.
                return new List<string>() { "CDR", productFamilyCode, "Status Codes", reviewGroup, accessPath, "View Plan Copy", "Assigned Plan Copy" };
            }
        }

        #region OOTB

        /// <summary>
        /// Function to set the default values and declare the CommonPlanCopy component
        /// </summary>
        /// <returns>Result object</returns>
        protected override Result SetDefaultValues()
        {
            // Base defaults run first. CommonPlanCopy is registered by type name only when it is
            // absent, so repeated calls do not add it twice. ValidatePageControls reads it back
            // under m_CommonPlanCopy.
            Result result = base.SetDefaultValues();
            if (CompList.GetByID(m_CommonPlanCopy) == null)
            {
                CompList.Add("Welririx.CDR.CommonPlanCopy", m_CommonPlanCopy);
            }
            return result;
        }

        /// <summary>
        /// Function to clear the state values of the applet
        /// </summary>
        protected override void CleanUpStateSettings()
        {
            // Base cleanup runs first. Then every state key the properties above read is cleared,
            // so the getters return their fallbacks: zero keys, false flags, PlanTracking and an
            // empty ParentUCCId.
            base.CleanUpStateSettings();
            this.ClearStateValue("ApKey");
            this.ClearStateValue("CDRKey");
            this.ClearStateValue("ProductFamily");
            this.ClearStateValue("HasEditCopyAccess");
            this.ClearStateValue("HasApplicantOutAccess");
            this.ClearStateValue("HasApplicantInAccess");
            this.ClearStateValue("HasApplicantChangeAccess");
            this.ClearStateValue("HasOutsourceOutAccess");
            this.ClearStateValue("HasOutsourceInAccess");
            this.ClearStateValue("HasOutsourceChangeAccess");
            this.ClearStateValue("HasReviewerOutAccess");
            this.ClearStateValue("HasReviewerInAccess");
            this.ClearStateValue("HasReviewerChangeAccess");
            this.ClearStateValue("EditCopyGridState");
            this.ClearStateValue("CurrentPageURL");
            this.ClearStateValue("CurrentPage");
            this.ClearStateValue("ParentUCCId");
            this.ClearStateValue("ReviewKey");
            // The popup source entry lives in the session rather than in applet state, so it is
            // removed separately.
            VContext.Session.Remove(SessionPopupSource);
        }

        /// <summary>
        /// Function to initialize the AssignedPlanCopy Applet
        /// </summary>
        /// <param name="key">Application Key</param>
        /// <param name="id">ID</param>
        /// <returns>Result object</returns>
        public override Result InitViewEx(object key, string id)
        {
            Result result = Result.Success;

            // Only an int key is accepted. Any other key shows a message, and the untouched
            // Success result is returned.
            if (key is int)
            {
                // The key argument is the application key. The review key comes from the parent
                // delegate's ReviewKey property. It is stored before base init and
                // InitAssignedPlanCopy, whose ReloadPlanTracking call filters on it.
                ReviewKey = Converter.CastToInt(GetDelegateProperty(ParentDelegate, "ReviewKey"));
                // The page is reset to PlanTracking so that InitialLoad binds the grid and checks
                // access for this review, even if an earlier SetAccess had set NoAccess.
                CurrentPage = CurrentPageURL.PlanTracking;
                // InitAssignedPlanCopy runs only when base init succeeds, and its Result becomes
                // the returned one.
                result = base.InitViewEx(key, id);
                if (result.IsSuccess)
                {
                    result = InitAssignedPlanCopy((int)key);
                }
            }
            else
            {
                OpenMessageBox("Invalid Application Key");
            }
            return result;
        }

        /// <summary>
        /// Function to initialize the AssignedPlanCopy Applet for container
        /// </summary>
        /// <param name="key">Application Key</param>
        /// <param name="ucc">ucc</param>
        /// <returns>Result object</returns>
        public override Result InitViewEx(object key, UserControlContainer ucc)
        {
            Result result = Result.Success;

            // Same sequence as the string-id overload, for a view hosted in a
            // UserControlContainer. The review key comes from the parent, the page is reset to
            // PlanTracking, base init runs, then InitAssignedPlanCopy.
            if (key is int)
            {
                ReviewKey = Converter.CastToInt(GetDelegateProperty(ParentDelegate, "ReviewKey"));
                CurrentPage = CurrentPageURL.PlanTracking;
                result = base.InitViewEx(key, ucc);
                if (result.IsSuccess)
                {
                    result = InitAssignedPlanCopy((int)key);
                }
            }
            else
            {
                OpenMessageBox("Invalid Application Key");
            }
            return result;
        }

        /// <summary>
        /// Function to load the page and set the grid binding and the access rights
        /// </summary>
        /// <returns>Result object</returns>
        protected override Result InitialLoad()
        {
            Result result = Result.Success;

            result = base.InitialLoad();
            // Grid binding and access rights are set only while CurrentPage is PlanTracking. Once
            // SetAccess has swapped in the NoAccess view, later loads leave that view alone.
            if (result.IsSuccess && CurrentPage == CurrentPageURL.PlanTracking)
            {
                result += SetAssignmentReviewGridBinding();
                // The binding Result is added into result but then replaced, so the method returns
                // SetAccess's outcome.
                result = SetAccess();
            }
            return result;
        }

        #endregion

        #region ACTIONS
        /// <summary>
        /// Method to reset the review
        /// </summary>
        /// <returns></returns>
        public virtual Result ResetReview(object key)
        {
            Result result = Result.Success;
            // Switches the view to another review. The int key becomes ReviewKey, the collections
            // and grid are reloaded for it, and access flags are recomputed for the new review
            // type. A non-int key only shows a message, and its Result is returned.
            if (key is int)
            {
                ReviewKey = (int)key;
                result = ReloadPlanTracking();
                result += SetAccess();
                // Runs after SetAccess because ReloadPlanTracking's own OnSelectGrid call happens
                // before the flags are updated for the new review.
                result += OnPlanCopyClearClicked();
            }
            else
            {
                result = OpenMessageBox("Invalid Review Key");
            }
            return result;
        }

        /// <summary>
        /// Function to reload the PlanTracking
        /// </summary>
        /// <returns>Result object</returns>
        public Result ReloadPlanTracking()
        {
            // Reloads both collections and the grid for the current ApKey and ReviewKey. Plan
            // copies are loaded first; the review links are loaded only if that succeeds. Then the
            // grid selection is cleared, OnSelectGrid resets the action links and the grid is
            // refreshed. A failed load stops the chain and its Result is returned.
            Result result = Result.Success;

            string ccKey = "PlanCopy.Application.ApplicationKey";
            // The link filter is prefixed with PlanCopyReview, so it reaches the application
            // through the link's plan copy rather than a direct field.
            string planCopyCCKey = "PlanCopyReview." + ccKey;
            string ns = "CDR";
            string planCopyReviewCommonId = "";
            // The review key sits on a different navigation for each family, so the filter path is
            // chosen here. An unhandled family leaves planCopyReviewCommonId empty.
            switch (ProductFamily)
            {
                case CDRProductFamily.Building:
                    planCopyReviewCommonId = "PlanCopyReview.BuildingReview.ReviewKey";
                    break;
                case CDRProductFamily.Planning:
                    planCopyReviewCommonId = "PlanCopyReview.PlanningReview.ReviewKey";
                    break;
                case CDRProductFamily.Project:
                    planCopyReviewCommonId = "PlanCopyReview.ProjectReview.ReviewKey";
                    break;
                case CDRProductFamily.Use:
                    planCopyReviewCommonId = "PlanCopyReview.UseReview.ReviewKey";
                    break;
            }

            // One operative collection is reused. It is cleared before the second query so that
            // query carries only its own two filters.
            DBOperativeCollection ops = new DBOperativeCollection();
            IPlanCopyCollection planCopyCollection = (IPlanCopyCollection)CompList.GetByID(m_PlanCopyCollection);

            if (planCopyCollection != null)
            {
                // Plan copies are filtered on their application's key being equal to ApKey.
                ops.Add(new IDOperativeByCommonID(ns, ccKey, ComparisonOperator.Equal, ApKey));
                result = planCopyCollection.Load(ops);
                if (result.IsSuccess)
                {
                    IPlanCopyReviewCollection planCopyReviewCollection = (IPlanCopyReviewCollection)CompList.GetByID(m_PlanCopyReviewCollection);
                    if (planCopyReviewCollection != null)
                    {
                        ops.Clear();
                        ops.Add(new IDOperativeByCommonID(ns, planCopyCCKey, ComparisonOperator.Equal, ApKey));
                        // Both conditions apply together: a link must belong to this application
                        // and to ReviewKey on the family's review.
                        ops.Add(new IDOperativeByCommonID(ns, planCopyReviewCommonId, ComparisonOperator.Equal, ReviewKey));
                        result = planCopyReviewCollection.Load(ops);
                        if (result.IsSuccess)
                        {
                            GridState gs = (GridState)GetControlValueContaining("gAssignment");
                            if (gs != null)
                            {
                                // Selections are cleared before OnSelectGrid so link states follow
                                // the reloaded rows rather than rows chosen before the reload.
                                gs.ClearSelections();

                                result = OnSelectGrid();
                                if (result.IsSuccess)
                                {
                                    // Refresh runs only when OnSelectGrid succeeded, and its
                                    // outcome is added to the returned result.
                                    result += gs.Refresh(true);
                                }
                            }
                        }
                    }
                    else
                    {
                        OpenMessageBox("Cannot retrieve PlanCopyLinkCollection");
                    }
                }
            }
            else
            {
                OpenMessageBox("Cannot retrieve PlanCopyCollection");
            }

            return result;
        }

        #endregion

        #region Custom Base Data

        /// <summary>
        /// Function to declare and initialize the PlanCopy New Component
        /// </summary>
        /// <param name="key">Application Key</param>
        /// <returns>Result</returns>
        private Result InitAssignedPlanCopy(int key)
        {
            Result result = Result.Success;

            // Loads the application by the init key and copies its key, family application key and
            // product family into state. It then registers the application and both collections
            // and calls ReloadPlanTracking. The order matters because ReloadPlanTracking reads
            // ApKey, ProductFamily and the two collections.
            IApplication application = NewComponent<IApplication>();
            if (application != null)
            {
                application.ApplicationKey = Converter.CastToInt(key);
                result = application.LoadByKey();
                // If the load fails, nothing is stored and the failed Result is returned with no
                // message.
                if (result.IsSuccess)
                {
                    ApKey = application.ApplicationKey;
                    CDRKey = application.CDRProductFamilyApplicationKey;
                    ProductFamily = application.CDRProductFamily;

                    CompList.Add(m_Application, application);

                    // The collections are registered only when absent, so initializing the applet
                    // again reuses the existing ones.
                    if (CompList.GetByID(m_PlanCopyCollection) == null)
                    {
                        CompList.Add("Welririx.CDR.PlanCopyCollection", m_PlanCopyCollection);
                    }

                    if (CompList.GetByID(m_PlanCopyReviewCollection) == null)
                    {
                        CompList.Add("Welririx.CDR.PlanCopyReviewCollection", m_PlanCopyReviewCollection);
                    }

                    result = ReloadPlanTracking();
                }
            }
            else
            {
                result = OpenMessageBox("Cannot create IApplication object");
            }
            return result;
        }

        /// <summary>
        /// Function to set the access rights
        /// </summary>
        /// <returns>Result object</returns>
        private Result SetAccess()
        {
            // Computes the user's rights for the current application and review. It loads the
            // family application by CDRKey for its type and status code, and the review by
            // ReviewKey for its review type code. A message is shown when a record is missing or a
            // component can't be made. Each right needs two HasAccess checks to pass: a type-based
            // path, and a Status Codes path ending in the status code.
            Result result = Result.Success;
            string productFamilyCode = "";
            string appTypeGroup = "";
            string reviewTypeCode = "";
            string appType = "";
            string reviewSubGroup = "";
            string accessPath = "";

            // The permission branch depends on the parent applet: a parent whose ID contains
            // RecordResult uses Record Review Results, any other uses View Review.
            if (!ParentDelegate.AppletID.Contains("RecordResult"))
            {
                accessPath = "View Review";
            }
            else
            {
                accessPath = "Record Review Results";
            }

            switch (ProductFamily)
            {
                case CDRProductFamily.Building:
                    productFamilyCode = "Building";
                    appTypeGroup = "Application Types";

                    Building.IBuildingApplication bldgApplication = NewComponent<Building.IBuildingApplication>();
                    if (bldgApplication != null)
                    {
                        bldgApplication.BuildingApplicationKey = CDRKey;
                        result = bldgApplication.LoadByKey();
                        if (result.IsSuccess && !result.IsNoDataFound)
                        {
                            appType = bldgApplication.ApplicationType.ApplicationType;
                            // The application status code, not the review type, goes into
                            // reviewTypeCode. It is the last argument of every Status Codes check
                            // below.
                            reviewTypeCode = bldgApplication.BuildingApplicationStatus.Code;

                            Building.IReview review = NewComponent<Building.IReview>();
                            if (review != null)
                            {
                                review.ReviewKey = ReviewKey;
                                result = review.LoadByKey();
                                // When the review is missing, a message is shown and
                                // reviewSubGroup stays empty, so the access block below cannot
                                // grant anything.
                                if (result.IsSuccess && !result.IsNoDataFound)
                                {
                                    reviewSubGroup = review.ReviewType.Code;
                                }
                                else if (result.IsNoDataFound)
                                {
                                    OpenMessageBox("Cannot load Review by specified Review key");
                                }
                            }
                            else
                            {
                                OpenMessageBox("Cannot create Review business object");
                            }
                        }
                        else if (result.IsNoDataFound)
                        {
                            OpenMessageBox("Cannot load Application by specified Application key");
                        }
                    }
                    else
                    {
                        OpenMessageBox("Cannot create BuildingApplication business object");
                    }
                    break;
                // Project, Planning and Use repeat the Building steps with their own application
                // type and status properties and their own messages.
                case CDRProductFamily.Project:
                    productFamilyCode = "Project";
                    appTypeGroup = "Application Types";

                    Project.IProjectApplication projectApplication = NewComponent<Project.IProjectApplication>();
                    if (projectApplication != null)
                    {
                        projectApplication.ProjectApplicationKey = CDRKey;
                        result = projectApplication.LoadByKey();
                        if (result.IsSuccess && !result.IsNoDataFound)
                        {
                            appType = projectApplication.ApplicationType.ApplicationType;
                            reviewTypeCode = projectApplication.ProjectApplicationStatus.Code;

                            Project.IReview review = NewComponent<Project.IReview>();
                            if (review != null)
                            {
                                review.ReviewKey = ReviewKey;
                                result = review.LoadByKey();
                                if (result.IsSuccess && !result.IsNoDataFound)
                                {
                                    reviewSubGroup = review.ReviewType.Code;
                                }
                                else if (result.IsNoDataFound)
                                {
                                    OpenMessageBox("Cannot load Review by specified Review key");
                                }
                            }
                            else
                            {
                                OpenMessageBox("Cannot create Review business object");
                            }
                        }
                        else if (result.IsNoDataFound)
                        {
                            OpenMessageBox("Cannot load Application by specified Application key");
                        }
                    }
                    else
                    {
                        OpenMessageBox("Cannot create ProjectApplication business object");
                    }
                    break;
                case CDRProductFamily.Planning:
                    productFamilyCode = "Planning";
                    appTypeGroup = "Application Types";

                    Planning.IPlanningApplication planApplication = NewComponent<Planning.IPlanningApplication>();
                    if (planApplication != null)
                    {
                        planApplication.PlanningApplicationKey = CDRKey;
                        result = planApplication.LoadByKey();
                        if (result.IsSuccess && !result.IsNoDataFound)
                        {
                            appType = planApplication.ApplicationType.ApplicationType;
                            reviewTypeCode = planApplication.PlanApplicationStatus.Code;

                            Planning.IReview review = NewComponent<Planning.IReview>();
                            if (review != null)
                            {
                                review.ReviewKey = ReviewKey;
                                result = review.LoadByKey();
                                if (result.IsSuccess && !result.IsNoDataFound)
                                {
                                    reviewSubGroup = review.ReviewType.Code;
                                }
                                else if (result.IsNoDataFound)
                                {
                                    OpenMessageBox("Cannot load Review by specified Review key");
                                }
                            }
                            else
                            {
                                OpenMessageBox("Cannot create Review business object");
                            }
                        }
                        else if (result.IsNoDataFound)
                        {
                            OpenMessageBox("Cannot load Application by specified Application key");
                        }
                    }
                    else
                    {
                        OpenMessageBox("Cannot create PlanningApplication business object");
                    }
                    break;
                case CDRProductFamily.Use:
                    productFamilyCode = "Use";
                    appTypeGroup = "Application Types";

                    Use.IUseApplication useApplication = NewComponent<Use.IUseApplication>();
                    if (useApplication != null)
                    {
                        useApplication.UseApplicationKey = CDRKey;
                        result = useApplication.LoadByKey();
                        if (result.IsSuccess && !result.IsNoDataFound)
                        {
                            appType = useApplication.ApplicationType.ApplicationType;
                            reviewTypeCode = useApplication.UseApplicationStatus.Code;

                            Use.IReview review = NewComponent<Use.IReview>();
                            if (review != null)
                            {
                                review.ReviewKey = ReviewKey;
                                result = review.LoadByKey();
                                if (result.IsSuccess && !result.IsNoDataFound)
                                {
                                    reviewSubGroup = review.ReviewType.Code;
                                }
                                else if (result.IsNoDataFound)
                                {
                                    OpenMessageBox("Cannot load Review by specified Review key");
                                }
                            }
                            else
                            {
                                OpenMessageBox("Cannot create Review business object");
                            }
                        }
                        else if (result.IsNoDataFound)
                        {
                            OpenMessageBox("Cannot load Application by specified Application key");
                        }
                    }
                    else
                    {
                        OpenMessageBox("Cannot create UseApplication business object");
                    }
                    break;
            }
            // Rights are computed only when every load succeeded. After a failure the grid and the
            // stored flags are left as they were.
            if (result.IsSuccess)
            {
                // Access for PlanCopyLog
                bool hasPlanCopyLogViewAccess = false;

                // Access for Grid
                bool hasViewAccess = false;
                bool hasAddAccess = false;
                bool hasDeleteAccess = false;
                bool hasUpdateAccess = false;

                // All three values must be non-blank after trimming. Otherwise every grid right
                // stays false and the stored flags are not rewritten.
                if (appType.Trim() != "" && reviewTypeCode.Trim() != "" && reviewSubGroup.Trim() != "")
                {
                    // View needs two checks to pass. The type path must end in Assigned Plan Copy,
                    // Assigned Plan Copy, and the status path must end in View, Status and the
                    // status code.
                    hasViewAccess = CurrentUser.HasAccess("CDR", productFamilyCode, appTypeGroup, appType, "Review", reviewSubGroup, accessPath, "View Plan Copy", "Assigned Plan Copy", "Assigned Plan Copy") && CurrentUser.HasAccess("CDR", productFamilyCode, "Status Codes", "Review", accessPath, "View Plan Copy", "Assigned Plan Copy", "View", "Status", reviewTypeCode);

                    // Log, add, delete and update rights are checked only when view is granted, so
                    // a user without view access gets none of them.
                    if (hasViewAccess)
                    {
                        // The log right needs both checks to pass. The type path ends in Plan Copy
                        // Log twice, and the status path ends in Plan Copy Log, View, Status and
                        // the status code.
                        hasPlanCopyLogViewAccess = CurrentUser.HasAccess("CDR", productFamilyCode, appTypeGroup, appType, "Review", reviewSubGroup, accessPath, "View Plan Copy", "Assigned Plan Copy", "Plan Copy Log", "Plan Copy Log") && CurrentUser.HasAccess("CDR", productFamilyCode, "Status Codes", "Review", accessPath, "View Plan Copy", "Assigned Plan Copy", "Plan Copy Log", "View", "Status", reviewTypeCode);

                        hasAddAccess = CurrentUser.HasAccess("CDR", productFamilyCode, appTypeGroup, appType, "Review", reviewSubGroup, accessPath, "View Plan Copy", "Assigned Plan Copy", "Add") && CurrentUser.HasAccess("CDR", productFamilyCode, "Status Codes", "Review", accessPath, "View Plan Copy", "Assigned Plan Copy", "Add", "Status", reviewTypeCode);

                        hasDeleteAccess = CurrentUser.HasAccess("CDR", productFamilyCode, appTypeGroup, appType, "Review", reviewSubGroup, accessPath, "View Plan Copy", "Assigned Plan Copy", "Delete") && CurrentUser.HasAccess("CDR", productFamilyCode, "Status Codes", "Review", accessPath, "View Plan Copy", "Assigned Plan Copy", "Delete", "Status", reviewTypeCode);

                        hasUpdateAccess = CurrentUser.HasAccess("CDR", productFamilyCode, appTypeGroup, appType, "Review", reviewSubGroup, accessPath, "View Plan Copy", "Assigned Plan Copy", "Update") && CurrentUser.HasAccess("CDR", productFamilyCode, "Status Codes", "Review", accessPath, "View Plan Copy", "Assigned Plan Copy", "Update", "Status", reviewTypeCode);

                    }

                    // The link flags are computed whether or not view is granted and saved to
                    // state for OnSelectGrid. Each pairs a type path ending in the action name
                    // twice with a status path ending in the action name, Status and the status
                    // code.
                    HasEditCopyAccess = CurrentUser.HasAccess("CDR", productFamilyCode, appTypeGroup, appType, "Review", reviewSubGroup, accessPath, "View Plan Copy", "Change Copy Information", "Change Copy Information") && CurrentUser.HasAccess("CDR", productFamilyCode, "Status Codes", "Review", accessPath, "View Plan Copy", "Change Copy Information", "Status", reviewTypeCode);

                    HasApplicantInAccess = CurrentUser.HasAccess("CDR", productFamilyCode, appTypeGroup, appType, "Review", reviewSubGroup, accessPath, "View Plan Copy", "Applicant Check In", "Applicant Check In") && CurrentUser.HasAccess("CDR", productFamilyCode, "Status Codes", "Review", accessPath, "View Plan Copy", "Applicant Check In", "Status", reviewTypeCode);

                    HasApplicantOutAccess = CurrentUser.HasAccess("CDR", productFamilyCode, appTypeGroup, appType, "Review", reviewSubGroup, accessPath, "View Plan Copy", "Applicant Check Out", "Applicant Check Out") && CurrentUser.HasAccess("CDR", productFamilyCode, "Status Codes", "Review", accessPath, "View Plan Copy", "Applicant Check Out", "Status", reviewTypeCode);

                    HasApplicantChangeAccess = CurrentUser.HasAccess("CDR", productFamilyCode, appTypeGroup, appType, "Review", reviewSubGroup, accessPath, "View Plan Copy", "Applicant Change", "Applicant Change") && CurrentUser.HasAccess("CDR", productFamilyCode, "Status Codes", "Review", accessPath, "View Plan Copy", "Applicant Change", "Status", reviewTypeCode);

                    HasOutsourceInAccess = CurrentUser.HasAccess("CDR", productFamilyCode, appTypeGroup, appType, "Review", reviewSubGroup, accessPath, "View Plan Copy", "Outsource Check In", "Outsource Check In") && CurrentUser.HasAccess("CDR", productFamilyCode, "Status Codes", "Review", accessPath, "View Plan Copy", "Outsource Check In", "Status", reviewTypeCode);

                    HasOutsourceOutAccess = CurrentUser.HasAccess("CDR", productFamilyCode, appTypeGroup, appType, "Review", reviewSubGroup, accessPath, "View Plan Copy", "Outsource Check Out", "Outsource Check Out") && CurrentUser.HasAccess("CDR", productFamilyCode, "Status Codes", "Review", accessPath, "View Plan Copy", "Outsource Check Out", "Status", reviewTypeCode);

                    HasOutsourceChangeAccess = CurrentUser.HasAccess("CDR", productFamilyCode, appTypeGroup, appType, "Review", reviewSubGroup, accessPath, "View Plan Copy", "Outsource Change", "Outsource Change") && CurrentUser.HasAccess("CDR", productFamilyCode, "Status Codes", "Review", accessPath, "View Plan Copy", "Outsource Change", "Status", reviewTypeCode);

                    HasReviewerInAccess = CurrentUser.HasAccess("CDR", productFamilyCode, appTypeGroup, appType, "Review", reviewSubGroup, accessPath, "View Plan Copy", "Reviewer Check In", "Reviewer Check In") && CurrentUser.HasAccess("CDR", productFamilyCode, "Status Codes", "Review", accessPath, "View Plan Copy", "Reviewer Check In", "Status", reviewTypeCode);

                    HasReviewerOutAccess = CurrentUser.HasAccess("CDR", productFamilyCode, appTypeGroup, appType, "Review", reviewSubGroup, accessPath, "View Plan Copy", "Reviewer Check Out", "Reviewer Check Out") && CurrentUser.HasAccess("CDR", productFamilyCode, "Status Codes", "Review", accessPath, "View Plan Copy", "Reviewer Check Out", "Status", reviewTypeCode);

                    HasReviewerChangeAccess = CurrentUser.HasAccess("CDR", productFamilyCode, appTypeGroup, appType, "Review", reviewSubGroup, accessPath, "View Plan Copy", "Reviewer Change", "Reviewer Change") && CurrentUser.HasAccess("CDR", productFamilyCode, "Status Codes", "Review", accessPath, "View Plan Copy", "Reviewer Change", "Status", reviewTypeCode);
                }


                // The grid is hidden without view access. Its add, delete and edit rights are set
                // only when it is visible, so a hidden grid keeps whatever rights it already had.
                Grid gridPlanCopy = FindControl(GetDecoratedName("gAssignment")) as Grid;
                if (gridPlanCopy != null)
                {
                    gridPlanCopy.Visible = hasViewAccess;
                    if (hasViewAccess)
                    {
                        gridPlanCopy.CanAdd = hasAddAccess;
                        gridPlanCopy.CanDelete = hasDeleteAccess;
                        gridPlanCopy.CanEdit = hasUpdateAccess;
                        // With log access, the log column's zoom rule is pointed at OnLogHistory.
                        // Without it, the rule is not touched here.
                        if (hasPlanCopyLogViewAccess)
                        {
                            GridColumn gcLogHistory = FindControl(GetDecoratedName("gcLogHistory")) as GridColumn;
                            if (gcLogHistory != null)
                            {
                                gcLogHistory.ZoomRule = "OnLogHistory";
                            }
                        }
                    }

                }

                // When ParentUCCId holds a value and view is denied, the parent container is
                // swapped to the no-access view. CurrentPage becomes NoAccess, which stops
                // InitialLoad from rebinding and checking access again.
                if (!String.IsNullOrEmpty(ParentUCCId))
                {
                    if (!hasViewAccess)
                    {
                        CurrentPage = CurrentPageURL.NoAccess;
                        result += SwapView(ParentUCCId, PagePath + "/PlanTrackingNoAccess.ascx");
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Function to Set Assignment Review Grid Binding
        /// </summary>
        /// <returns>Result</returns>
        private Result SetAssignmentReviewGridBinding()
        {
            // Points the review key column at the family's review entity. The entity name, chosen
            // per family, is passed through String.Format into each listed column's existing Bind,
            // replacing any {0} placeholder. An unhandled family shows Invalid Product Family but
            // still returns Success.
            Result result = Result.Success;
            string grdEntName = "";
            switch (ProductFamily)
            {
                case CDRProductFamily.Building:
                    grdEntName = "BuildingReview";
                    break;
                case CDRProductFamily.Planning:
                    grdEntName = "PlanningReview";
                    break;
                case CDRProductFamily.Project:
                    grdEntName = "ProjectReview";
                    break;
                case CDRProductFamily.Use:
                    grdEntName = "UseReview";
                    break;
            }
            if (!String.IsNullOrEmpty(grdEntName))
            {
                // Only gcAssignReviewKey is rebound. Adding IDs to this array rebinds more columns
                // the same way.
                String[] gridColumn = new String[] { "gcAssignReviewKey" };
                foreach (String gcItem in gridColumn)
                {
                    GridColumn gridColumnCtrl = (GridColumn)FindControl(GetDecoratedName(gcItem));
                    if (gridColumnCtrl != null)
                    {
                        // After one call the placeholder has been replaced. A later call on a Bind
                        // with no format items left returns it unchanged.
                        gridColumnCtrl.Bind = String.Format(gridColumnCtrl.Bind, grdEntName);
                    }
                }
            }
            else
            {
                OpenMessageBox("Invalid Product Family");
            }
            return result;
        }


        /// <summary>
        /// Function to add a copy to the existing review
        /// <param name="PlanCopyKey">PlanCopyKey</param>
        /// </summary>
        private Result AddAssignment(int PlanCopyKey)
        {
            // Links a plan copy to the current review unless that pair already exists. For the
            // current family it loads links matching both ReviewKey and PlanCopyKey, and only a
            // successful load with no rows leads to a new link. Other outcomes add an
            // Error-severity Result, which AddGridRows checks before accepting the row.
            Result result = Result.Success;

            switch (ProductFamily)
            {
                case CDRProductFamily.Building:
                    IPlanCopyReviewCollection bldgPlanCopyReviewCollection;
                    bldgPlanCopyReviewCollection = NewComponent<IPlanCopyReviewCollection>();
                    if (bldgPlanCopyReviewCollection != null)
                    {
                        DBOperativeCollection ops = new DBOperativeCollection();
                        ops.Add(new IDOperativeByCommonID("CDR", "PlanCopyReview.BuildingReview.ReviewKey", ComparisonOperator.Equal, ReviewKey));
                        ops.Add(new IDOperativeByCommonID("CDR", "PlanCopyReview.PlanCopy.PlanCopyKey", ComparisonOperator.Equal, PlanCopyKey));
                        result = bldgPlanCopyReviewCollection.Load(ops);
                        // Example: review 7 and copy 41 with no existing link load no data, so a
                        // link for 7 and 41 is added. A second attempt finds that row and is
                        // refused.
                        if (result.IsSuccess && result.IsNoDataFound)
                        {
                            IPlanCopyReview bldgPlanCopyReview;
                            bldgPlanCopyReview = NewComponent<IPlanCopyReview>();
                            if (bldgPlanCopyReview != null)
                            {
                                // The new link is saved with ProcessCollectionsRecursively on, and
                                // its plan copy and review are set only by key.
                                bldgPlanCopyReview.ProcessCollectionsRecursively = true;
                                bldgPlanCopyReview.PlanCopy.PlanCopyKey = PlanCopyKey;
                                bldgPlanCopyReview.BuildingReview.ReviewKey = ReviewKey;
                                result = bldgPlanCopyReview.Add();
                            }
                            else
                            {
                                OpenMessageBox("Cannot create PlanCopyReview Object");
                                result = result + new Result(0, Welririx.Core.ResultSeverity.Error, "Cannot create PlanCopyReview Object");
                                return result;
                            }
                        }
                        else
                        {
                            // A load that is not flagged no-data-found lands here and is reported
                            // on the copy number cell as an existing assignment. A failed load
                            // flagged no-data-found falls through, and its Result is returned as
                            // is.
                            if (!result.IsNoDataFound)
                            {
                                result = SetValidationMessage(GetDecoratedName("gAssignment") + "!gcRevCopyNo", "Assignment already exist");
                                // Appending an Error-severity Result lets AddGridRows see the
                                // refusal through result.Severity.
                                result = result + new Result(0, Welririx.Core.ResultSeverity.Error, "Assignment already exist");
                                return result;
                            }
                        }
                    }
                    else
                    {
                        OpenMessageBox("Cannot create PlanCopyReview Object");
                        result = result + new Result(0, Welririx.Core.ResultSeverity.Error, "Cannot create PlanCopyReview Object");
                        return result;
                    }
                    break;
                // Planning, Project and Use repeat the Building steps. They differ only in the
                // review navigation used in the filter and on the new link.
                case CDRProductFamily.Planning:
                    IPlanCopyReviewCollection plnPlanCopyReviewCollection;
                    plnPlanCopyReviewCollection = NewComponent<IPlanCopyReviewCollection>();
                    if (plnPlanCopyReviewCollection != null)
                    {
                        DBOperativeCollection ops = new DBOperativeCollection();
                        ops.Add(new IDOperativeByCommonID("CDR", "PlanCopyReview.PlanningReview.ReviewKey", ComparisonOperator.Equal, ReviewKey));
                        ops.Add(new IDOperativeByCommonID("CDR", "PlanCopyReview.PlanCopy.PlanCopyKey", ComparisonOperator.Equal, PlanCopyKey));
                        result = plnPlanCopyReviewCollection.Load(ops);
                        if (result.IsSuccess && result.IsNoDataFound)
                        {
                            IPlanCopyReview plnPlanCopyReview;
                            plnPlanCopyReview = NewComponent<IPlanCopyReview>();
                            if (plnPlanCopyReview != null)
                            {
                                plnPlanCopyReview.ProcessCollectionsRecursively = true;
                                plnPlanCopyReview.PlanCopy.PlanCopyKey = PlanCopyKey;
                                plnPlanCopyReview.PlanningReview.ReviewKey = ReviewKey;
                                result = plnPlanCopyReview.Add();
                            }
                            else
                            {
                                OpenMessageBox("Cannot create PlanCopyReview Object");
                                result = result + new Result(0, Welririx.Core.ResultSeverity.Error, "Cannot create PlanCopyReview Object");
                                return result;
                            }
                        }
                        else
                        {
                            if (!result.IsNoDataFound)
                            {
                                result = SetValidationMessage(GetDecoratedName("gAssignment") + "!gcRevCopyNo", "Assignment already exist");
                                result = result + new Result(0, Welririx.Core.ResultSeverity.Error, "Assignment already exist");
                                return result;
                            }
                        }
                    }
                    else
                    {
                        OpenMessageBox("Cannot create PlanCopyReview Object");
                        result = result + new Result(0, Welririx.Core.ResultSeverity.Error, "Cannot create PlanCopyReview Object");
                        return result;
                    }
                    break;
                case CDRProductFamily.Project:
                    IPlanCopyReviewCollection prjtPlanCopyReviewCollection;
                    prjtPlanCopyReviewCollection = NewComponent<IPlanCopyReviewCollection>();
                    if (prjtPlanCopyReviewCollection != null)
                    {
                        DBOperativeCollection ops = new DBOperativeCollection();
                        ops.Add(new IDOperativeByCommonID("CDR", "PlanCopyReview.ProjectReview.ReviewKey", ComparisonOperator.Equal, ReviewKey));
                        ops.Add(new IDOperativeByCommonID("CDR", "PlanCopyReview.PlanCopy.PlanCopyKey", ComparisonOperator.Equal, PlanCopyKey));
                        result = prjtPlanCopyReviewCollection.Load(ops);
                        if (result.IsSuccess && result.IsNoDataFound)
                        {
                            IPlanCopyReview prjtPlanCopyReview;
                            prjtPlanCopyReview = NewComponent<IPlanCopyReview>();
                            if (prjtPlanCopyReview != null)
                            {
                                prjtPlanCopyReview.ProcessCollectionsRecursively = true;
                                prjtPlanCopyReview.PlanCopy.PlanCopyKey = PlanCopyKey;
                                prjtPlanCopyReview.ProjectReview.ReviewKey = ReviewKey;
                                result = prjtPlanCopyReview.Add();
                            }
                            else
                            {
                                OpenMessageBox("Cannot create PlanCopyReview Object");
                                result = result + new Result(0, Welririx.Core.ResultSeverity.Error, "Cannot create PlanCopyReview Object");
                                return result;
                            }
                        }
                        else
                        {
                            if (!result.IsNoDataFound)
                            {
                                result = SetValidationMessage(GetDecoratedName("gAssignment") + "!gcRevCopyNo", "Assignment already exist");
                                result = result + new Result(0, Welririx.Core.ResultSeverity.Error, "Assignment already exist");
                                return result;
                            }
                        }
                    }
                    else
                    {
                        OpenMessageBox("Cannot create PlanCopyReview Object");
                        result = result + new Result(0, Welririx.Core.ResultSeverity.Error, "Cannot create PlanCopyReview Object");
                        return result;
                    }
                    break;
                case CDRProductFamily.Use:
                    IPlanCopyReviewCollection usePlanCopyReviewCollection;
                    usePlanCopyReviewCollection = NewComponent<IPlanCopyReviewCollection>();
                    if (usePlanCopyReviewCollection != null)
                    {
                        DBOperativeCollection ops = new DBOperativeCollection();
                        ops.Add(new IDOperativeByCommonID("CDR", "PlanCopyReview.UseReview.ReviewKey", ComparisonOperator.Equal, ReviewKey));
                        ops.Add(new IDOperativeByCommonID("CDR", "PlanCopyReview.PlanCopy.PlanCopyKey", ComparisonOperator.Equal, PlanCopyKey));
                        result = usePlanCopyReviewCollection.Load(ops);
                        if (result.IsSuccess && result.IsNoDataFound)
                        {
                            IPlanCopyReview usePlanCopyReview;
                            usePlanCopyReview = NewComponent<IPlanCopyReview>();
                            if (usePlanCopyReview != null)
                            {
                                usePlanCopyReview.ProcessCollectionsRecursively = true;
                                usePlanCopyReview.PlanCopy.PlanCopyKey = PlanCopyKey;
                                usePlanCopyReview.UseReview.ReviewKey = ReviewKey;
                                result = usePlanCopyReview.Add();
                            }
                            else
                            {
                                OpenMessageBox("Cannot create PlanCopyReview Object");
                                result = result + new Result(0, Welririx.Core.ResultSeverity.Error, "Cannot create PlanCopyReview Object");
                                return result;
                            }
                        }
                        else
                        {
                            if (!result.IsNoDataFound)
                            {
                                result = SetValidationMessage(GetDecoratedName("gAssignment") + "!gcRevCopyNo", "Assignment already exist");
                                result = result + new Result(0, Welririx.Core.ResultSeverity.Error, "Assignment already exist");
                                return result;
                            }
                        }
                    }
                    else
                    {
                        OpenMessageBox("Cannot create PlanCopyReview Object");
                        result = result + new Result(0, Welririx.Core.ResultSeverity.Error, "Cannot create PlanCopyReview Object");
                        return result;
                    }
                    break;
            }
            // An unhandled family skips the switch and returns Success with nothing added.
            return result;
        }

        /// <summary>
        /// Function to update the existing assigned PlanCopy
        /// <param name="PlanCopyReviewKey">PlanCopyReviewKey</param>
        /// <param name="PlanCopyKey">PlanCopyKey</param>
        /// </summary>
        private Result UpdateAssignment(int PlanCopyReviewKey, int PlanCopyKey)
        {
            // Moves an existing link to another plan copy for the current review. The link is
            // loaded by PlanCopyReviewKey; a missing link gives Invalid PlanCopyReview Key. A
            // query for links matching ReviewKey and the new PlanCopyKey then decides. No match,
            // or a loaded link that already holds both keys, lets Update run; otherwise the change
            // is refused as an existing assignment.
            Result result = Result.Success;
            switch (ProductFamily)
            {
                case CDRProductFamily.Building:
                    IPlanCopyReview bldgPlanCopyReview;
                    bldgPlanCopyReview = NewComponent<IPlanCopyReview>();
                    if (bldgPlanCopyReview != null)
                    {
                        bldgPlanCopyReview.PlanCopyReviewKey = PlanCopyReviewKey;
                        result = bldgPlanCopyReview.LoadByKey();
                        // A failed LoadByKey skips every branch, and its Result is returned after
                        // the switch.
                        if (result.IsSuccess)
                        {
                            if (!result.IsNoDataFound)
                            {
                                IPlanCopyReviewCollection bldgPlanCopyReviewCollection;
                                bldgPlanCopyReviewCollection = NewComponent<IPlanCopyReviewCollection>();
                                if (bldgPlanCopyReviewCollection != null)
                                {
                                    DBOperativeCollection ops = new DBOperativeCollection();
                                    ops.Add(new IDOperativeByCommonID("CDR", "PlanCopyReview.BuildingReview.ReviewKey", ComparisonOperator.Equal, ReviewKey));
                                    ops.Add(new IDOperativeByCommonID("CDR", "PlanCopyReview.PlanCopy.PlanCopyKey", ComparisonOperator.Equal, PlanCopyKey));
                                    result = bldgPlanCopyReviewCollection.Load(ops);
                                    // Example: link 50 holds copy 10 on review 7. Changing it to
                                    // copy 12, with no link yet for 7 and 12, updates link 50.
                                    // Keeping copy 10 finds link 50 itself, but its keys match, so
                                    // the update still runs. If another link already holds 7 and
                                    // 12, the change is refused.
                                    if ((result.IsSuccess && result.IsNoDataFound) || (result.IsSuccess && PlanCopyKey == bldgPlanCopyReview.PlanCopy.PlanCopyKey && ReviewKey == bldgPlanCopyReview.BuildingReview.ReviewKey))
                                    {
                                        bldgPlanCopyReview.PlanCopy.PlanCopyKey = PlanCopyKey;
                                        bldgPlanCopyReview.BuildingReview.ReviewKey = ReviewKey;
                                        result = bldgPlanCopyReview.Update();
                                    }
                                    else
                                    {
                                        if (!result.IsNoDataFound)
                                        {
                                            result = SetValidationMessage(GetDecoratedName("gAssignment") + "!gcRevCopyNo", "Assignment already exist");
                                            result = result + new Result(0, Welririx.Core.ResultSeverity.Error, "Assignment already exist");
                                            return result;
                                        }
                                    }
                                }
                                else
                                {
                                    OpenMessageBox("Cannot create PlanCopyReview Object");
                                    result = result + new Result(0, Welririx.Core.ResultSeverity.Error, "Cannot create PlanCopyReview Object");
                                    return result;
                                }
                            }
                            else
                            {
                                // The link key from the grid no longer matches a stored link, so
                                // an Error Result is appended and the method returns early.
                                OpenMessageBox("Invalid PlanCopyReview Key");
                                result = result + new Result(0, Welririx.Core.ResultSeverity.Error, "Invalid PlanCopyReview Key");
                                return result;

                            }
                        }
                    }
                    else
                    {
                        OpenMessageBox("Cannot create PlanCopyReview Object");
                        result = result + new Result(0, Welririx.Core.ResultSeverity.Error, "Cannot create PlanCopyReview Object");
                        return result;
                    }
                    break;
                // Planning, Project and Use follow the same steps, each on its own review
                // navigation.
                case CDRProductFamily.Planning:
                    IPlanCopyReview plnPlanCopyReview;
                    plnPlanCopyReview = NewComponent<IPlanCopyReview>();
                    if (plnPlanCopyReview != null)
                    {
                        plnPlanCopyReview.PlanCopyReviewKey = PlanCopyReviewKey;
                        result = plnPlanCopyReview.LoadByKey();
                        if (result.IsSuccess)
                        {
                            if (!result.IsNoDataFound)
                            {

                                IPlanCopyReviewCollection plnPlanCopyReviewCollection;
                                plnPlanCopyReviewCollection = NewComponent<IPlanCopyReviewCollection>();
                                if (plnPlanCopyReviewCollection != null)
                                {
                                    DBOperativeCollection ops = new DBOperativeCollection();
                                    ops.Add(new IDOperativeByCommonID("CDR", "PlanCopyReview.PlanningReview.ReviewKey", ComparisonOperator.Equal, ReviewKey));
                                    ops.Add(new IDOperativeByCommonID("CDR", "PlanCopyReview.PlanCopy.PlanCopyKey", ComparisonOperator.Equal, PlanCopyKey));
                                    result = plnPlanCopyReviewCollection.Load(ops);
                                    if ((result.IsSuccess && result.IsNoDataFound) || (result.IsSuccess && PlanCopyKey == plnPlanCopyReview.PlanCopy.PlanCopyKey && ReviewKey == plnPlanCopyReview.PlanningReview.ReviewKey))
                                    {
                                        plnPlanCopyReview.PlanCopy.PlanCopyKey = PlanCopyKey;
                                        plnPlanCopyReview.PlanningReview.ReviewKey = ReviewKey;
                                        result = plnPlanCopyReview.Update();
                                    }
                                    else
                                    {
                                        if (!result.IsNoDataFound)
                                        {
                                            result = SetValidationMessage(GetDecoratedName("gAssignment") + "!gcRevCopyNo", "Assignment already exist");
                                            result = result + new Result(0, Welririx.Core.ResultSeverity.Error, "Assignment already exist");
                                            return result;
                                        }
                                    }
                                }
                                else
                                {
                                    OpenMessageBox("Cannot create PlanCopyReview Object");
                                    result = result + new Result(0, Welririx.Core.ResultSeverity.Error, "Cannot create PlanCopyReview Object");
                                    return result;
                                }
                            }
                            else
                            {
                                OpenMessageBox("Invalid PlanCopyReview Key");
                                result = result + new Result(0, Welririx.Core.ResultSeverity.Error, "Invalid PlanCopyReview Key");
                                return result;
                            }
                        }
                    }
                    else
                    {
                        OpenMessageBox("Cannot create PlanCopyReview Object");
                        result = result + new Result(0, Welririx.Core.ResultSeverity.Error, "Cannot create PlanCopyReview Object");
                        return result;
                    }
                    break;
                case CDRProductFamily.Project:
                    IPlanCopyReview prjtPlanCopyReview;
                    prjtPlanCopyReview = NewComponent<IPlanCopyReview>();
                    if (prjtPlanCopyReview != null)
                    {
                        prjtPlanCopyReview.PlanCopyReviewKey = PlanCopyReviewKey;
                        result = prjtPlanCopyReview.LoadByKey();
                        if (result.IsSuccess)
                        {
                            if (!result.IsNoDataFound)
                            {

                                IPlanCopyReviewCollection prjtPlanCopyReviewCollection;
                                prjtPlanCopyReviewCollection = NewComponent<IPlanCopyReviewCollection>();
                                if (prjtPlanCopyReviewCollection != null)
                                {
                                    DBOperativeCollection ops = new DBOperativeCollection();
                                    ops.Add(new IDOperativeByCommonID("CDR", "PlanCopyReview.ProjectReview.ReviewKey", ComparisonOperator.Equal, ReviewKey));
                                    ops.Add(new IDOperativeByCommonID("CDR", "PlanCopyReview.PlanCopy.PlanCopyKey", ComparisonOperator.Equal, PlanCopyKey));
                                    result = prjtPlanCopyReviewCollection.Load(ops);
                                    if ((result.IsSuccess && result.IsNoDataFound) || (result.IsSuccess && PlanCopyKey == prjtPlanCopyReview.PlanCopy.PlanCopyKey && ReviewKey == prjtPlanCopyReview.ProjectReview.ReviewKey))
                                    {
                                        prjtPlanCopyReview.PlanCopy.PlanCopyKey = PlanCopyKey;
                                        prjtPlanCopyReview.ProjectReview.ReviewKey = ReviewKey;
                                        result = prjtPlanCopyReview.Update();
                                    }
                                    else
                                    {
                                        if (!result.IsNoDataFound)
                                        {
                                            result = SetValidationMessage(GetDecoratedName("gAssignment") + "!gcRevCopyNo", "Assignment already exist");
                                            result = result + new Result(0, Welririx.Core.ResultSeverity.Error, "Assignment already exist");
                                            return result;
                                        }
                                    }
                                }
                                else
                                {
                                    OpenMessageBox("Cannot create PlanCopyReview Object");
                                    result = result + new Result(0, Welririx.Core.ResultSeverity.Error, "Cannot create PlanCopyReview Object");
                                    return result;
                                }
                            }
                            else
                            {
                                OpenMessageBox("Invalid PlanCopyReview Key");
                                result = result + new Result(0, Welririx.Core.ResultSeverity.Error, "Invalid PlanCopyReview Key");
                                return result;
                            }
                        }
                    }
                    else
                    {
                        OpenMessageBox("Cannot create PlanCopyReview Object");
                        result = result + new Result(0, Welririx.Core.ResultSeverity.Error, "Cannot create PlanCopyReview Object");
                        return result;
                    }
                    break;
                case CDRProductFamily.Use:
                    IPlanCopyReview usePlanCopyReview;
                    usePlanCopyReview = NewComponent<IPlanCopyReview>();
                    if (usePlanCopyReview != null)
                    {
                        usePlanCopyReview.PlanCopyReviewKey = PlanCopyReviewKey;
                        result = usePlanCopyReview.LoadByKey();
                        if (result.IsSuccess)
                        {
                            if (!result.IsNoDataFound)
                            {

                                IPlanCopyReviewCollection usePlanCopyReviewCollection;
                                usePlanCopyReviewCollection = NewComponent<IPlanCopyReviewCollection>();
                                if (usePlanCopyReviewCollection != null)
                                {
                                    DBOperativeCollection ops = new DBOperativeCollection();
                                    ops.Add(new IDOperativeByCommonID("CDR", "PlanCopyReview.UseReview.ReviewKey", ComparisonOperator.Equal, ReviewKey));
                                    ops.Add(new IDOperativeByCommonID("CDR", "PlanCopyReview.PlanCopy.PlanCopyKey", ComparisonOperator.Equal, PlanCopyKey));
                                    result = usePlanCopyReviewCollection.Load(ops);
                                    if ((result.IsSuccess && result.IsNoDataFound) || (result.IsSuccess && PlanCopyKey == usePlanCopyReview.PlanCopy.PlanCopyKey && ReviewKey == usePlanCopyReview.UseReview.ReviewKey))
                                    {
                                        usePlanCopyReview.PlanCopy.PlanCopyKey = PlanCopyKey;
                                        usePlanCopyReview.UseReview.ReviewKey = ReviewKey;
                                        result = usePlanCopyReview.Update();
                                    }
                                    else
                                    {
                                        if (!result.IsNoDataFound)
                                        {
                                            result = SetValidationMessage(GetDecoratedName("gAssignment") + "!gcRevCopyNo", "Assignment already exist");
                                            result = result + new Result(0, Welririx.Core.ResultSeverity.Error, "Assignment already exist");
                                            return result;
                                        }
                                    }
                                }
                                else
                                {
                                    OpenMessageBox("Cannot create PlanCopyReview Object");
                                    result = result + new Result(0, Welririx.Core.ResultSeverity.Error, "Cannot create PlanCopyReview Object");
                                    return result;
                                }
                            }
                            else
                            {
                                OpenMessageBox("Invalid PlanCopyReview Key");
                                result = result + new Result(0, Welririx.Core.ResultSeverity.Error, "Invalid PlanCopyReview Key");
                                return result;

                            }
                        }
                    }
                    else
                    {
                        OpenMessageBox("Cannot create PlanCopyReview Object");
                        result = result + new Result(0, Welririx.Core.ResultSeverity.Error, "Cannot create PlanCopyReview Object");
                        return result;
                    }
                    break;
            }
            // An unhandled family returns Success without loading or updating anything.
            return result;
        }



        /// <summary>
        /// Function to open the PlanCopyInOutChangeApplet
        /// <param name="changeType">PlanCopyInOutChangeType</param>
        /// </summary>
        private Result OpenPlanCopyInOutChangeApplet(PlanCopyInOutChangeType changeType)
        {
            // Opens the check in, check out and change dialog for the selected plan copies. With
            // no grid or no selection it does nothing and returns Success. Otherwise it passes
            // each selected row's PlanCopyKey with ApKey and the change type. Closing the dialog
            // reloads the grid.
            Result result = Result.Success;
            int[] iKeys = new int[0];

            GridState grid = GetControlValContaining<GridState>("gAssignment");
            if (grid != null && grid.SelectedRows.Count > 0)
            {
                // These four types accept exactly one row and put a validation message on the grid
                // for more. The other types accept many rows. OnSelectGrid likewise leaves these
                // links off when more than one row is selected.
                if (((changeType == PlanCopyInOutChangeType.OutsourceChange) || (changeType == PlanCopyInOutChangeType.ReviewerCheckOut) || (changeType == PlanCopyInOutChangeType.ReviewerChange) || (changeType == PlanCopyInOutChangeType.ApplicantChange)))
                {
                    if ((grid.SelectedRows.Count > 1))
                    {
                        if (changeType == PlanCopyInOutChangeType.ReviewerChange)
                        {
                            result = SetValidationMessage(GetDecoratedName("gAssignment"), "Only allow single selection for Reviewer Change");
                        }
                        else if (changeType == PlanCopyInOutChangeType.ReviewerCheckOut)
                        {
                            result = SetValidationMessage(GetDecoratedName("gAssignment"), "Only allow single selection for Reviewer Check Out");
                        }
                        else if (changeType == PlanCopyInOutChangeType.OutsourceChange)
                        {
                            result = SetValidationMessage(GetDecoratedName("gAssignment"), "Only allow single selection for Outsource Change");
                        }
                        else if (changeType == PlanCopyInOutChangeType.ApplicantChange)
                        {
                            result = SetValidationMessage(GetDecoratedName("gAssignment"), "Only allow single selection for Applicant Change");
                        }
                        return result;
                    }
                }
                // The key array is sized to the selection, so it holds one entry per selected row
                // in selection order.
                iKeys = new int[grid.SelectedRows.Count];
                int j = 0;
                foreach (GridState.GridRow row in grid.SelectedRows)
                {
                    iKeys[j] = Converter.CastToInt(row.Cells["gcPlanCopyKey"].Value);
                    j++;
                }

                if (iKeys.Length > 0)
                {
                    // OnCheckInChangeClosed runs when the dialog closes and reloads both
                    // collections and the grid.
                    result = CallChildApplet("Welririx.CDR.PlanCopyInOutChangeApplet", new EventDelegate(OnCheckInChangeClosed), ApKey, iKeys, changeType);
                }
                else
                {
                    result = OpenMessageBox("Select a plan copy");
                }
            }
            return result;
        }

        #endregion

        #region Event/Triggers
        /// <summary>
        /// Resets the action links before deletion: the selection list is emptied, OnSelectGrid
        /// runs and grid selections are cleared. If gs is the state OnSelectGrid reads, it then
        /// sees no rows and turns every link off. The returned Result is the one from
        /// base.DeleteGridRows.
        /// </summary>
        protected override Result DeleteGridRows(GridState gs)
        {
            Result result = Result.Success;
            if (result.IsSuccess)
            {
                gs.SelectedRows.Clear();
                result = OnSelectGrid();
                result += gs.ClearSelections();
            }

            result = base.DeleteGridRows(gs);
            return result;
        }

        /// <summary>
        /// Clearing only recomputes the link states from the current grid selection.
        /// </summary>
        public Result OnPlanCopyClearClicked()
        {
            return OnSelectGrid();
        }

        /// <summary>
        /// Stores VContext.SourceID in the session under SessionPopupSource, then opens the review
        /// popup for ApKey. OnReviewPopupClose writes the chosen key back through that stored ID.
        /// </summary>
        public Result OnReviewPopup()
        {
            Result result = Result.Success;

            VContext.Session[SessionPopupSource] = VContext.SourceID;
            result = CallChildApplet("Welririx.CDR.PlanCopyReviewPopupApplet", new EventDelegate(OnReviewPopupClose), ApKey);

            return result;
        }

        /// <summary>
        /// Expects the popup's grid state as the first argument. The stored source ID is read and
        /// removed from the session. The grid's SelectedKey, cast to int, is set through
        /// SetControlValueContaining with that ID. When info is null or empty, the session entry is
        /// left in place.
        /// </summary>
        public Result OnReviewPopupClose(params object[] info)
        {
            Result result = Result.Success;
            if (info != null && info.Length > 0)
            {
                String sourceID = (String)VContext.Session[SessionPopupSource];
                VContext.Session.Remove(SessionPopupSource);
                // A first argument that is not a GridState is ignored, and Success is returned.
                GridState grid = info[0] as GridState;
                if (grid != null)
                {
                    Converter.CastToInt(grid.SelectedKey);
                    result = SetControlValueContaining(sourceID, Converter.CastToInt(grid.SelectedKey));
                }
            }

            return result;
        }

        /// <summary>
        /// This handler and the eight below each pass their own change type to
        /// OpenPlanCopyInOutChangeApplet, which applies the selection rules.
        /// </summary>
        public Result OnApplicantCheckIn()
        {
            return OpenPlanCopyInOutChangeApplet(PlanCopyInOutChangeType.ApplicantCheckIn);
        }

        public Result OnApplicantChange()
        {
            return OpenPlanCopyInOutChangeApplet(PlanCopyInOutChangeType.ApplicantChange);
        }

        public Result OnApplicantCheckOut()
        {
            return OpenPlanCopyInOutChangeApplet(PlanCopyInOutChangeType.ApplicantCheckOut);
        }

        public Result OnOutsourceCheckIn()
        {
            return OpenPlanCopyInOutChangeApplet(PlanCopyInOutChangeType.OutsourceCheckIn);
        }

        public Result OnOutsourceChange()
        {
            return OpenPlanCopyInOutChangeApplet(PlanCopyInOutChangeType.OutsourceChange);
        }

        public Result OnOutsourceCheckOut()
        {
            return OpenPlanCopyInOutChangeApplet(PlanCopyInOutChangeType.OutsourceCheckOut);
        }

        public Result OnReviewerCheckIn()
        {
            return OpenPlanCopyInOutChangeApplet(PlanCopyInOutChangeType.ReviewerCheckIn);
        }

        public Result OnReviewerChange()
        {
            return OpenPlanCopyInOutChangeApplet(PlanCopyInOutChangeType.ReviewerChange);
        }

        public Result OnReviewerCheckOut()
        {
            return OpenPlanCopyInOutChangeApplet(PlanCopyInOutChangeType.ReviewerCheckOut);
        }

        /// <summary>
        /// Ignores every argument and only reloads plan tracking.
        /// </summary>
        public Result OnCheckInChangeClosed(params object[] info)
        {
            return ReloadPlanTracking();
        }

        /// <summary>
        /// Combines base validation with one extra rule. When cbLocation is checked, the
        /// CommonPlanCopy component must hold a CurrentLocationDateTime other than
        /// NullDefault.DateTimeDefault; otherwise ebLocationDttm is marked Required Field. A
        /// missing component shows a message but does not fail validation.
        /// </summary>
        protected bool ValidatePageControls()
        {
            bool valid = base.ValidatePageControls();

            bool proceed = true;

            if ((GetControlValContaining("cbLocation") != null) && ((bool)this.GetControlValue("cbLocation")))
            {
                ICommonPlanCopy commonPlanCopy = (ICommonPlanCopy)CompList.GetByID(m_CommonPlanCopy);
                if (commonPlanCopy != null)
                {
                    if (commonPlanCopy.CurrentLocationDateTime == NullDefault.DateTimeDefault)
                    {
                        SetValidationMessage(GetDecoratedName("ebLocationDttm"), "Required Field");
                        proceed = false;
                    }
                }
                else
                {
                    OpenMessageBox("Cannot retrieve PlanCopy Object");
                }
            }

            // Both parts are always evaluated, so the location message is set even when base
            // validation already failed.
            return proceed && valid;
        }

        public Result OnClosePlanCopy()
        {
            Result result = Result.Success;
            result = CloseModalView(false);
            return result;
        }

        /// <summary>
        /// Opens the copy editor for the selected rows, passing ApKey and each row's
        /// gcCommonPlanCopyKey; closing it reloads plan tracking. With no selection, Select a plan
        /// copy is put on gPlanCopy and Success is returned. A missing grid shows a message and
        /// returns its Result.
        /// </summary>
        public Result OnEditCopies()
        {
            Result result = Result.Success;
            IList<int> lContactKeys = new List<int>();
            GridState grid = GetControlValueContaining<GridState>("gAssignment");
            if (grid != null)
            {
                foreach (GridState.GridRow row in grid.SelectedRows)
                {
                    lContactKeys.Add(Converter.CastToInt(row.Cells["gcCommonPlanCopyKey"].Value));
                }
                if (lContactKeys.Count > 0)
                {
                    result = CallChildApplet("Welririx.CDR.PlanCopyEditApplet", new EventDelegate(OnCheckInChangeClosed), this.ApKey, lContactKeys);
                }
                else
                {
                    SetValidationMessage(GetDecoratedName("gPlanCopy"), "Select a plan copy");
                }
            }
            else
            {
                result = OpenMessageBox("Cannot find Assigned PlanCopy grid");
            }
            return result;
        }

        /// <summary>
        /// Reached through the gcLogHistory zoom rule that SetAccess sets only for users with log
        /// access. The key argument is passed with CDRKey and ProductFamily to the history applet,
        /// and closing it reloads plan tracking.
        /// </summary>
        public Result OnLogHistory(Object key)
        {
            Result result = Result.Success;
            result = CallChildApplet("Welririx.CDR.PlanCopyHistoryApplet", new EventDelegate(OnCloseToRefresh), key, CDRKey, ProductFamily);

            return result;
        }

        /// <summary>
        /// Ignores its arguments and reloads both collections and the grid.
        /// </summary>
        public Result OnCloseToRefresh(params object[] info)
        {
            return ReloadPlanTracking();
        }

        /// <summary>
        /// Enables or disables the ten action links by adding InfoViewerEnable commands to the
        /// page, based on the selected rows' gcStatus values and the stored flags. One row gets
        /// links matched to its status. Several rows are grouped as all CheckedIn, all one other
        /// status, or mixed. No rows turns every link off.
        /// </summary>
        public Result OnSelectGrid()
        {
            Result result = Result.Success;
            GridState gridPlanCopy = (GridState)GetControlValueContaining("gAssignment");
            if (gridPlanCopy != null)
            {
                // A single row with a null or unlisted status adds no commands, so every link
                // keeps its previous state.
                if (gridPlanCopy.SelectedRows.Count == 1)
                {
                    if (gridPlanCopy.SelectedRows[0].Cells["gcStatus"].Value != null)
                    {
                        string selectedStatus = gridPlanCopy.SelectedRows[0].Cells["gcStatus"].Value.ToString();

                        switch (selectedStatus)
                        {
                            // A CheckedIn copy can only go out: the three check out links follow
                            // their flags, and every check in and change link is off.
                            case "CheckedIn":
                                result += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lEditCopies"), "InfoViewerEnable", HasEditCopyAccess));
                                result += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lApplicantIn"), "InfoViewerEnable", false));
                                result += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lApplicantOut"), "InfoViewerEnable", HasApplicantOutAccess));
                                result += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lApplicantChange"), "InfoViewerEnable", false));
                                result += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lOutsourceCheckIn"), "InfoViewerEnable", false));
                                result += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lOutsourceCheckOut"), "InfoViewerEnable", HasOutsourceOutAccess));
                                result += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lOutsourceChange"), "InfoViewerEnable", false));
                                result += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lReviewerCheckIn"), "InfoViewerEnable", false));
                                result += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lReviewerCheckOut"), "InfoViewerEnable", HasReviewerOutAccess));
                                result += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lReviewerChange"), "InfoViewerEnable", false));
                                break;
                            // selectedStatus is Applicant here, so the Outsource and Reviewer
                            // comparisons are false. Only lApplicantIn and lApplicantChange,
                            // beside lEditCopies, can turn on.
                            case "Applicant":
                                result += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lEditCopies"), "InfoViewerEnable", HasEditCopyAccess));
                                result += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lApplicantIn"), "InfoViewerEnable", (selectedStatus == "Applicant" && HasApplicantInAccess)));
                                result += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lApplicantOut"), "InfoViewerEnable", false));
                                result += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lApplicantChange"), "InfoViewerEnable", (selectedStatus == "Applicant" && HasApplicantChangeAccess)));
                                result += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lOutsourceCheckIn"), "InfoViewerEnable", (selectedStatus == "Outsource" && HasOutsourceInAccess)));
                                result += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lOutsourceCheckOut"), "InfoViewerEnable", false));
                                result += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lOutsourceChange"), "InfoViewerEnable", (selectedStatus == "Outsource" && HasOutsourceChangeAccess)));
                                result += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lReviewerCheckIn"), "InfoViewerEnable", (selectedStatus == "Reviewer" && HasReviewerInAccess)));
                                result += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lReviewerCheckOut"), "InfoViewerEnable", false));
                                result += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lReviewerChange"), "InfoViewerEnable", (selectedStatus == "Reviewer" && HasReviewerChangeAccess)));
                                break;
                            // selectedStatus is Reviewer here, so only lReviewerCheckIn and
                            // lReviewerChange, beside lEditCopies, can turn on.
                            case "Reviewer":
                                result += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lEditCopies"), "InfoViewerEnable", HasEditCopyAccess));
                                result += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lApplicantIn"), "InfoViewerEnable", (selectedStatus == "Applicant" && HasApplicantInAccess)));
                                result += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lApplicantOut"), "InfoViewerEnable", false));
                                result += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lApplicantChange"), "InfoViewerEnable", (selectedStatus == "Applicant" && HasApplicantChangeAccess)));
                                result += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lOutsourceCheckIn"), "InfoViewerEnable", (selectedStatus == "Outsource" && HasOutsourceInAccess)));
                                result += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lOutsourceCheckOut"), "InfoViewerEnable", false));
                                result += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lOutsourceChange"), "InfoViewerEnable", (selectedStatus == "Outsource" && HasOutsourceChangeAccess)));
                                result += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lReviewerCheckIn"), "InfoViewerEnable", (selectedStatus == "Reviewer" && HasReviewerInAccess)));
                                result += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lReviewerCheckOut"), "InfoViewerEnable", false));
                                result += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lReviewerChange"), "InfoViewerEnable", (selectedStatus == "Reviewer" && HasReviewerChangeAccess)));
                                break;
                            // Only lOutsourceCheckIn and lOutsourceChange, beside lEditCopies, can
                            // turn on. lReviewerChange is set off directly.
                            case "Outsource":
                                result += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lEditCopies"), "InfoViewerEnable", HasEditCopyAccess));
                                result += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lApplicantIn"), "InfoViewerEnable", (selectedStatus == "Applicant" && HasApplicantInAccess)));
                                result += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lApplicantOut"), "InfoViewerEnable", false));
                                result += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lApplicantChange"), "InfoViewerEnable", (selectedStatus == "Applicant" && HasApplicantChangeAccess)));
                                result += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lOutsourceCheckIn"), "InfoViewerEnable", (selectedStatus == "Outsource" && HasOutsourceInAccess)));
                                result += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lOutsourceCheckOut"), "InfoViewerEnable", false));
                                result += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lOutsourceChange"), "InfoViewerEnable", (selectedStatus == "Outsource" && HasOutsourceChangeAccess)));
                                result += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lReviewerCheckIn"), "InfoViewerEnable", (selectedStatus == "Reviewer" && HasReviewerInAccess)));
                                result += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lReviewerCheckOut"), "InfoViewerEnable", false));
                                result += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lReviewerChange"), "InfoViewerEnable", false));
                                break;
                            default:
                                break;
                        }
                    }
                }
                else
                {
                    if (gridPlanCopy.SelectedRows.Count > 1)
                    {
                        // For several rows, each recognized status only sets a flag. Rows with a
                        // null or unlisted status are skipped and do not affect which branch is
                        // taken.
                        bool isCheckedInSelected = false;
                        bool isApplicantchecked = false;
                        bool isOutsourceChecked = false;
                        bool isReviewerChecked = false;

                        foreach (GridState.GridRow row in gridPlanCopy.SelectedRows)
                        {

                            if (row.Cells["gcStatus"].Value != null)
                            {
                                string selectedStatus = row.Cells["gcStatus"].Value.ToString();

                                switch (selectedStatus)
                                {
                                    case "CheckedIn":
                                        isCheckedInSelected = true;
                                        break;
                                    case "Applicant":
                                        isApplicantchecked = true;
                                        break;
                                    case "Reviewer":
                                        isReviewerChecked = true;
                                        break;
                                    case "Outsource":
                                        isOutsourceChecked = true;
                                        break;
                                    default:
                                        break;

                                }

                            }
                        }

                        // All recognized rows are CheckedIn: applicant and outsource check out
                        // follow their flags. Reviewer check out stays off, matching the
                        // single-row rule for ReviewerCheckOut in OpenPlanCopyInOutChangeApplet.
                        if (isCheckedInSelected && (!isApplicantchecked && !isOutsourceChecked && !isReviewerChecked))
                        {
                            result += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lEditCopies"), "InfoViewerEnable", HasEditCopyAccess));
                            result += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lApplicantIn"), "InfoViewerEnable", false));
                            result += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lApplicantOut"), "InfoViewerEnable", HasApplicantOutAccess));
                            result += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lApplicantChange"), "InfoViewerEnable", false));
                            result += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lOutsourceCheckIn"), "InfoViewerEnable", false));
                            result += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lOutsourceCheckOut"), "InfoViewerEnable", HasOutsourceOutAccess));
                            result += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lOutsourceChange"), "InfoViewerEnable", false));
                            result += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lReviewerCheckIn"), "InfoViewerEnable", false));
                            result += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lReviewerCheckOut"), "InfoViewerEnable", false));
                            result += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lReviewerChange"), "InfoViewerEnable", false));
                        }
                        else if (!isCheckedInSelected && (isApplicantchecked && !isOutsourceChecked && !isReviewerChecked) || (!isCheckedInSelected && !isApplicantchecked && isOutsourceChecked && !isReviewerChecked) || (!isCheckedInSelected && !isApplicantchecked && !isOutsourceChecked && isReviewerChecked))
                        {
                            // Reached when the recognized rows share one status among Applicant,
                            // Outsource and Reviewer; since && binds tighter than ||, each
                            // alternative still requires no CheckedIn row. The status is read from
                            // the first selected row. Only its check in link can turn on, because
                            // change links need a single row.
                            string selectedStatus = gridPlanCopy.SelectedRows[0].Cells["gcStatus"].Value.ToString();

                            result += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lEditCopies"), "InfoViewerEnable", HasEditCopyAccess));
                            result += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lApplicantIn"), "InfoViewerEnable", (selectedStatus == "Applicant" && HasApplicantInAccess)));
                            result += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lApplicantOut"), "InfoViewerEnable", false));
                            result += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lApplicantChange"), "InfoViewerEnable", false));
                            result += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lOutsourceCheckIn"), "InfoViewerEnable", (selectedStatus == "Outsource" && HasOutsourceInAccess)));
                            result += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lOutsourceCheckOut"), "InfoViewerEnable", false));
                            result += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lOutsourceChange"), "InfoViewerEnable", false));
                            result += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lReviewerCheckIn"), "InfoViewerEnable", (selectedStatus == "Reviewer" && HasReviewerInAccess)));
                            result += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lReviewerCheckOut"), "InfoViewerEnable", false));
                            result += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lReviewerChange"), "InfoViewerEnable", false));
                        }
                        else
                        {
                            // Mixed statuses, such as one CheckedIn row and one Applicant row,
                            // turn off every link except Edit Copies.
                            result += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lEditCopies"), "InfoViewerEnable", HasEditCopyAccess));
                            result += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lApplicantIn"), "InfoViewerEnable", false));
                            result += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lApplicantOut"), "InfoViewerEnable", false));
                            result += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lApplicantChange"), "InfoViewerEnable", false));
                            result += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lOutsourceCheckIn"), "InfoViewerEnable", false));
                            result += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lOutsourceCheckOut"), "InfoViewerEnable", false));
                            result += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lOutsourceChange"), "InfoViewerEnable", false));
                            result += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lReviewerCheckIn"), "InfoViewerEnable", false));
                            result += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lReviewerCheckOut"), "InfoViewerEnable", false));
                            result += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lReviewerChange"), "InfoViewerEnable", false));
                        }
                    }
                    else
                    {
                        // No rows selected: every link is off, Edit Copies included.
                        result += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lEditCopies"), "InfoViewerEnable", false));
                        result += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lApplicantIn"), "InfoViewerEnable", false));
                        result += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lApplicantOut"), "InfoViewerEnable", false));
                        result += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lApplicantChange"), "InfoViewerEnable", false));
                        result += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lOutsourceCheckIn"), "InfoViewerEnable", false));
                        result += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lOutsourceCheckOut"), "InfoViewerEnable", false));
                        result += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lOutsourceChange"), "InfoViewerEnable", false));
                        result += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lReviewerCheckIn"), "InfoViewerEnable", false));
                        result += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lReviewerCheckOut"), "InfoViewerEnable", false));
                        result += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lReviewerChange"), "InfoViewerEnable", false));
                    }
                }
            }
            return result;
        }

        #endregion

        #region grid DataBinding
        /// <summary>
        /// Saves rows added to the assignment grid; any other grid goes to the base handler. For
        /// each added row, the typed copy number is turned into a PlanCopyKey. AddAssignment is
        /// called only when that key and ReviewKey are both greater than 1. result is reassigned
        /// per row rather than accumulated.
        /// </summary>
        protected override Result AddGridRows(GridState grid)
        {
            Result result = Result.Success;
            // The grid ID is matched with Contains, so any grid whose ID includes gAssignment is
            // handled here.
            if (grid.ID.Contains("gAssignment"))
            {
                IPlanCopyReviewCollection planCollection = (IPlanCopyReviewCollection)this.CompList.GetByID(m_PlanCopyReviewCollection);
                IPlanCopyCollection commonplancollection = (IPlanCopyCollection)this.CompList.GetByID(m_PlanCopyCollection);
                // Without the review link collection no row is saved, and only a message is shown.
                if (planCollection != null)
                {
                    if (grid != null)
                    {
                        foreach (GridState.GridRow row in grid.AddedRows)
                        {
                            // CopyKey starts at 0 for each row, so a row whose copy number finds no
                            // match is refused instead of reusing the row before it.
                            int CopyKey = 0;
                            foreach (GridState.GridCell cell in row.Cells)
                            {
                                if (cell.Column.ID == "gcRevCopyNo")
                                {
                                    int iCopynumber = Converter.CastToInt(cell.Value);

                                    // The typed copy number is matched against
                                    // CommonPlanCopy.CopyNumber across the loaded plan copies, and
                                    // the first match supplies the PlanCopyKey; if none match,
                                    // CopyKey stays 0.
                                    foreach (IPlanCopy item in commonplancollection)
                                    {
                                        int iCommonPlanCopyKey = item.CommonPlanCopy.CopyNumber;
                                        if (iCommonPlanCopyKey == iCopynumber)
                                        {
                                            CopyKey = item.PlanCopyKey;
                                            break;
                                        }
                                    }
                                }
                            }

                            // Example: copies numbered 1 and 2 are loaded under keys 40 and 41.
                            // Typing 2 gives CopyKey 41, and with ReviewKey 7 calls
                            // AddAssignment(41). Typing 5 leaves CopyKey 0 and marks the cell
                            // Invalid Plan Copy Number.
                            if (CopyKey > 1 && ReviewKey > 1)
                            {
                                result = AddAssignment(CopyKey);
                                // AddAssignment reports duplicates and creation failures through
                                // an appended Error Result, so this check keeps those rows
                                // unaccepted.
                                if (result.IsSuccess && result.Severity != Core.ResultSeverity.Error)
                                {
                                    result = grid.AcceptEdits();
                                    if (result.IsSuccess)
                                    {
                                        // On success the selection list is emptied before
                                        // OnSelectGrid, and ReloadPlanTracking then reloads the
                                        // collections so the new link appears.
                                        grid.SelectedRows.Clear();
                                        result = OnSelectGrid();
                                        result += ReloadPlanTracking();
                                    }
                                }
                            }
                            else
                            {
                                // When the copy key is valid but ReviewKey is 1 or less, the row
                                // is skipped with no message.
                                if (CopyKey <= 1)
                                {
                                    result = SetValidationMessage(GetDecoratedName("gAssignment") + "!gcRevCopyNo", "Invalid Plan Copy Number");
                                }
                            }
                        }
                    }
                }
                else
                {
                    OpenMessageBox("Cannot retrieve PlanCopyLinkCollection");
                }
            }
            else
            {
                result = base.AddGridRows(grid);
            }


            return result;
        }

        /// <summary>
        /// Saves edited assignment rows; other grids go to the base handler. Each row's gcPlanRev
        /// cell gives the link key, and gcRevCopyNo is mapped to a PlanCopyKey as in AddGridRows.
        /// With the link key, copy key and ReviewKey all greater than 1, UpdateAssignment moves the
        /// link. Success accepts the edits, clears the selection, resets the links and reloads.
        /// </summary>
        protected override Result UpdateGridRows(GridState grid)
        {
            Result result = Result.Success;
            if (grid.ID.Contains("gAssignment"))
            {
                IPlanCopyReviewCollection planCollection = (IPlanCopyReviewCollection)this.CompList.GetByID(m_PlanCopyReviewCollection);
                IPlanCopyCollection commonplancollection = (IPlanCopyCollection)this.CompList.GetByID(m_PlanCopyCollection);
                if (planCollection != null)
                {
                    if (grid != null)
                    {
                        foreach (GridState.GridRow row in grid.UpdatedRows)
                        {
                            // CopyKey and iPlanReviewKey start at 0 for each row, so an updated row
                            // lacking a match or a gcPlanRev cell is refused, not given the previous
                            // row's values.
                            int CopyKey = 0;
                            int iPlanReviewKey = 0;
                            foreach (GridState.GridCell cell in row.Cells)
                            {
                                if (cell.Column.ID == "gcPlanRev")
                                {
                                    // gcPlanRev holds the key of the existing link being edited.
                                    // It stays 0 when the row has no such cell.
                                    iPlanReviewKey = Converter.CastToInt(cell.Value);
                                }
                                if (cell.Column.ID == "gcRevCopyNo")
                                {
                                    int iCopynumber = Converter.CastToInt(cell.Value);
                                    foreach (IPlanCopy item in commonplancollection)
                                    {
                                        int iCommonPlanCopyKey = item.CommonPlanCopy.CopyNumber;
                                        if (iCommonPlanCopyKey == iCopynumber)
                                        {
                                            CopyKey = item.PlanCopyKey;
                                            break;
                                        }
                                    }
                                }
                            }
                            // Example: gcPlanRev 50 and copy number 2 mapping to key 41, with
                            // ReviewKey 7, call UpdateAssignment(50, 41).
                            if (iPlanReviewKey > 1 && CopyKey > 1 && ReviewKey > 1)
                            {
                                result = UpdateAssignment(iPlanReviewKey, CopyKey);
                                // Same severity check as AddGridRows: a refused move or an invalid
                                // link key leaves the row's edits unaccepted.
                                if (result.IsSuccess && result.Severity != Core.ResultSeverity.Error)
                                {
                                    result = grid.AcceptEdits();
                                    if (result.IsSuccess)
                                    {
                                        grid.SelectedRows.Clear();
                                        result = OnSelectGrid();
                                        result += ReloadPlanTracking();
                                    }
                                }
                            }
                            else
                            {
                                // A bad copy number is reported on its cell. Otherwise the link
                                // key or ReviewKey was 1 or less, which is shown as Cannot
                                // retrieve PlanCopyReviewKey.
                                if (CopyKey <= 1)
                                {
                                    result = SetValidationMessage(GetDecoratedName("gAssignment") + "!gcRevCopyNo", "Invalid Plan Copy Number");
                                }
                                else
                                {
                                    OpenMessageBox("Cannot retrieve PlanCopyReviewKey");
                                }
                            }
                        }
                    }
                }
                else
                {
                    // As in AddGridRows, without the review link collection the updated rows are
                    // not saved, and only a message is shown.
                    OpenMessageBox("Cannot retrieve PlanCopyLinkCollection");
                }
            }
            else
            {
                result = base.UpdateGridRows(grid);
            }
            return result;
        }
        #endregion
    }
}
