/*
 * Runs a modal plan copy history view for one common plan copy and a second modal page for editing
 * a single log entry. InitView saves the CDR key, product family and common plan copy key in
 * state, reads the application's status code, finds the matching Application, registers the common
 * plan copy in CompList and opens the history page. InitialLoad then reads CurrentPage to pick the
 * setup for that page: grid access rights for the history page, or edit box enabling for the edit
 * page. New grid rows are saved as new logs. Editing loads one log into CompList under
 * m_PLANCOPYLOG, and saving updates it. Values that must survive between requests go through
 * SaveStateValue, and CleanUpStateSettings clears them.
 */
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.UI.Web.Controls;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Welririx.UI.Web.Events;
using Welririx.UI.Web;
using Welririx.A4W;
using Welririx.Resources;
using Welririx.CDR;
using Welririx.CDR.Building;
using Welririx.CDR.Project;
using Welririx.CDR.Use;
using Welririx.CDR.Planning;

namespace Welririx.CDR
{
    /// <summary>
    /// Child applet shared by both pages; each request reaches the same state values, so the order
    /// in which InitView, OnEditHistory and InitialLoad run decides what each page sees.
    /// </summary>
    public class PlanCopyHistoryApplet : ChildVisualApplet
    {
        #region Private Memeber
        /// <summary>
        /// CompList ID for the plan copy log being edited or saved; SetDefaultValues,
        /// OnEditHistory, OnSaveEditPlanCopyLog and ClearApplicant all use this one ID.
        /// </summary>
        private const string m_PLANCOPYLOG = "PlanCopyLog";
        /// <summary>
        /// CompList ID of the common plan copy that InitView registers and ReloadPlanLog reloads.
        /// </summary>
        private const string m_COMMONPLANCOPY = "CommonPlanCopy";
        private const string WINDOW_TITLE = "Plan Copy History";
        private const string PlanCopyHistoryCOLLECTIONMONIKER = "Welririx.CDR.PlanCopyLogCollection";
        #endregion Private Memeber

        #region Constructors
        public PlanCopyHistoryApplet()
            : base() { }
        #endregion Constructors

        #region Properties

        /// <summary>
        /// Session key for the ID of the control that opened the applicant popup; the instance ID
        /// prefix keeps several applet instances in one session apart.
        /// </summary>
        protected string SessionPopupSource
        {
            get
            {
                return VContext.InstanceId + "_SOURCE";
            }
        }

        /// <summary>
        /// Page the applet last opened. InitialLoad matches it by substring to choose a setup
        /// routine. Returns an empty string when the state value is unset or is not a string.
        /// </summary>
        protected string CurrentPage
        {
            get
            {
                string output = "";

                if (GetStateValue("CurrentPage") != null && GetStateValue("CurrentPage") is string)
                {
                    output = Converter.CastToString(GetStateValue("CurrentPage"));
                }

                return output;
            }
            set
            {
                SaveStateValue("CurrentPage", value);
            }
        }

        /// <summary>
        /// Generic Application key found by InitView; each new log row is tied to it, and it is
        /// passed to the applicant popup. Returns 0 when unset.
        /// </summary>
        protected int APKey
        {
            get
            {
                int key = 0;

                if (GetStateValue("APKey") != null && GetStateValue("APKey") is int)
                {
                    key = Converter.CastToInt(GetStateValue("APKey"));
                }

                return key;
            }
            set
            {
                SaveStateValue("APKey", value);
            }
        }

        /// <summary>
        /// Check-out type of the log opened by OnEditHistory, kept so that SetControlPermission can
        /// run on the edit page's later load. Returns None when unset.
        /// </summary>
        protected CheckOutType UpdatePlanCopyLogCheckOutType
        {
            get
            {
                CheckOutType checkOutType = CheckOutType.None;

                if (GetStateValue("UpdatePlanCopyLogCheckOutType") != null && GetStateValue("UpdatePlanCopyLogCheckOutType") is CheckOutType)
                {
                    checkOutType = (CheckOutType)GetStateValue("UpdatePlanCopyLogCheckOutType");
                }

                return checkOutType;
            }
            set
            {
                SaveStateValue("UpdatePlanCopyLogCheckOutType", value);
            }
        }

        /// <summary>
        /// Status of the log opened by OnEditHistory; an In status makes SetControlPermission
        /// disable every edit box.
        /// </summary>
        protected PlanCopyLogStatusType UpdatePlanCopyLogStatus
        {
            get
            {
                PlanCopyLogStatusType status = PlanCopyLogStatusType.None;

                if (GetStateValue("UpdatePlanCopyLogStatus") != null && GetStateValue("UpdatePlanCopyLogStatus") is PlanCopyLogStatusType)
                {
                    status = (PlanCopyLogStatusType)GetStateValue("UpdatePlanCopyLogStatus");
                }

                return status;
            }
            set
            {
                SaveStateValue("UpdatePlanCopyLogStatus", value);
            }
        }

        /// <summary>
        /// Key of the common plan copy whose history is shown; new rows and ReloadPlanLog both use
        /// it.
        /// </summary>
        protected int CommonPlanCopyKey
        {
            get
            {
                int key = 0;

                if (GetStateValue("CommonPlanCopyKey") != null && GetStateValue("CommonPlanCopyKey") is int)
                {
                    key = Converter.CastToInt(GetStateValue("CommonPlanCopyKey"));
                }

                return key;
            }
            set
            {
                SaveStateValue("CommonPlanCopyKey", value);
            }
        }

        /// <summary>
        /// Product-family-specific application key; SetStatusCode loads the family's application by
        /// it, and InitView filters Application on it.
        /// </summary>
        protected Int32 CDRKey
        {
            get
            {
                int key = 0;

                if (GetStateValue("CDRKey") != null && GetStateValue("CDRKey") is int)
                {
                    key = Converter.CastToInt(GetStateValue("CDRKey"));
                }

                return key;
            }
            set
            {
                SaveStateValue("CDRKey", value);
            }
        }

        /// <summary>
        /// Unlike the other getters, this one tests only for null before the generic read; None
        /// falls through SetStatusCode's switch without loading anything.
        /// </summary>
        protected CDRProductFamily ProductFamily
        {
            get
            {
                CDRProductFamily prodFamily = CDRProductFamily.None;

                if (GetStateValue("ProductFamily") != null)
                {
                    prodFamily = GetStateValue<CDRProductFamily>("ProductFamily");
                }

                return prodFamily;
            }
            set
            {
                SaveStateValue("ProductFamily", value);
            }
        }

        protected override string PageUrl
        {
            get
            {
                return PagePath + "/PlanCopyHistory.aspx";
            }
        }

        /// <summary>
        /// Status code of the CDR application, written by SetStatusCode; SetAccess appends it to
        /// every status-based access path.
        /// </summary>
        protected string StatusCode
        {
            get
            {
                string statusCode = "";

                if (GetStateValue("StatusCode") != null && GetStateValue("StatusCode") is string)
                {
                    statusCode = Converter.CastToString(GetStateValue("StatusCode"));
                }

                return statusCode;
            }
            set
            {
                SaveStateValue("StatusCode", value);
            }
        }
        #endregion Properties

        #region Protected Overrides
        /// <summary>
        /// Clears every state value the properties use, plus the popup session entry, so the next
        /// InitView starts from the defaults.
        /// </summary>
        protected override void CleanUpStateSettings()
        {
            base.CleanUpStateSettings();
            ClearStateValue("CDRKey");
            ClearStateValue("ProductFamily");
            ClearStateValue("CommonPlanCopyKey");
            ClearStateValue("APKey");
            ClearStateValue("UpdatePlanCopyLogStatus");
            ClearStateValue("UpdatePlanCopyLogCheckOutType");
            ClearStateValue("CurrentPage");
            ClearStateValue("StatusCode");
            VContext.Session.Remove(SessionPopupSource);
        }

        /// <summary>
        /// Registers a PlanCopyLog component once; the null check stops repeated calls from adding
        /// a second one under the same ID. An exception is shown in an error box and the result
        /// already set is returned.
        /// </summary>
        protected override Result SetDefaultValues()
        {
            Result result = Result.Success;
            try
            {
                result = base.SetDefaultValues();
                if (result.IsSuccess)
                {
                    if (CompList.GetByID(m_PLANCOPYLOG) == null)
                    {
                        CompList.Add("Welririx.CDR.PlanCopyLog", m_PLANCOPYLOG);
                    }
                }
            }
            catch (Exception e)
            {
                OpenErrorBox(e);
            }
            return result;
        }

        /// <summary>
        /// Chooses the setup by page name. For example, "…/PlanCopyHistory.aspx" runs SetAccess,
        /// while "PlanCopyHistoryEdit.aspx" does not contain "PlanCopyHistory.aspx", so it reaches
        /// the second branch. An empty CurrentPage runs neither.
        /// </summary>
        protected override Result InitialLoad()
        {
            Result result = Result.Success;

            result = base.InitialLoad();

            if (result.IsSuccess)
            {
                if (CurrentPage.IndexOf("PlanCopyHistory.aspx") != -1)
                {
                    result = SetAccess();
                }
                else if (CurrentPage.IndexOf("PlanCopyHistoryEdit.aspx") != -1)
                {
                    result = SetControlPermission();
                }
            }

            return result;
        }

        #endregion Protected Overrides

        #region Public Methods
        /// <summary>
        /// Entry point that opens the history window. It fails with a message when the key and
        /// family match no Application. Exceptions go to an error box.
        /// </summary>
        public Result InitView(Int32 commonPlanCopyKey, Int32 CdrAppKey, CDRProductFamily prodFamily)
        {
            Result result = Result.Success;
            // These are saved before SetStatusCode because it reads CDRKey and ProductFamily back
            // from state.
            CDRKey = CdrAppKey;
            ProductFamily = prodFamily;
            CommonPlanCopyKey = commonPlanCopyKey;
            try
            {
                // Only a failing result stops here; when the status load finds no data,
                // SetStatusCode shows its own message and returns a successful result, so the
                // method carries on.
                result = SetStatusCode();
                if (result.IsSuccess)
                {
                    IApplication app = NewComponent<IApplication>();
                    if (app != null)
                    {
                        DBOperativeCollection dbOps = new DBOperativeCollection();
                        // The Application is filtered on the family-specific key and on the
                        // family, the same pair that SetStatusCode used.
                        dbOps.Add(new IDOperativeByCommonID("CDR", "Application.CDRProductFamilyApplicationKey", ComparisonOperator.EqualsTo, CdrAppKey));
                        dbOps.Add(new IDOperativeByCommonID("CDR", "Application.CDRProductFamily", ComparisonOperator.EqualsTo, prodFamily));

                        result = app.Load(dbOps);
                        if (result.IsSuccess && !result.IsNoDataFound)
                        {
                            // The generic key is kept for the log rows added later and for the
                            // applicant popup.
                            APKey = app.ApplicationKey; 
                            ICommonPlanCopy commonPlanCopy = NewComponent<ICommonPlanCopy>();
                            commonPlanCopy.CommonPlanCopyKey = CommonPlanCopyKey;

                            result = commonPlanCopy.LoadByKey();
                            if (result.IsSuccess)
                            {
                                // Registered so that ReloadPlanLog can find the object again and
                                // reload it by key.
                                CompList.Add(commonPlanCopy, m_COMMONPLANCOPY);
                                if (result.IsSuccess)
                                {
                                    // Recorded before the window opens so that the new page's
                                    // InitialLoad takes the SetAccess branch; the window is 850 by
                                    // 346.
                                    CurrentPage = PageUrl;
                                    result = OpenModalWindow(PageUrl, 850, 346, WINDOW_TITLE);
                                }
                            }
                        }
                        else if (result.IsNoDataFound)
                        {
                            OpenMessageBox("Invalid CDR Application Key or Product family.");
                        }
                    }
                    else
                    {
                        OpenMessageBox("Cannot create application component");
                    }
                }
            }
            catch (Exception e)
            {
                OpenErrorBox(e);
            }
            return result;
        }

        /// <summary>
        /// Saves the log that OnEditHistory loaded. When validation fails or no log is registered,
        /// nothing is written and Success is returned. After a successful update, the edit view
        /// closes with "ReloadPlanLog" as its return value.
        /// </summary>
        public Result OnSaveEditPlanCopyLog()
        {
            Result result = Result.Success;
            IPlanCopyLog planCopyLog = (IPlanCopyLog)CompList.GetByID(m_PLANCOPYLOG);
            if (ValidatePageControls() && planCopyLog != null)
            {
                 result = planCopyLog.Update();
                 if (result.IsSuccess)
                 {
                     this.CloseModalView("ReloadPlanLog");
                 }
            }
            return result;
        }

        /// <summary>
        /// Closes the edit view with false as its return value; this is the cancel path, and
        /// nothing is saved.
        /// </summary>
        public Result OnClosePlanCopyLogEdit()
        {
            Result result = Result.Success;
            result = this.CloseModalView(false);
            return result;
        }

        /// <summary>
        /// Clears the applicant contact on the registered log; returns Success when no log is
        /// registered.
        /// </summary>
        public Result ClearApplicant()
        {
            Result result = Result.Success;
            IPlanCopyLog planCopyLog = (IPlanCopyLog)CompList.GetByID(m_PLANCOPYLOG);
            if (planCopyLog != null)
            {
                result = planCopyLog.Contact.Clear();
            }
            return result;
        }

        /// <summary>
        /// Saves the calling control's ID so that the close handler knows where to write the chosen
        /// name, then opens the popup with APKey and OnApplicantPopupClose as its callback.
        /// </summary>
        public Result OnApplicantPopup()
        {
            Result result = Result.Success;

            VContext.Session[SessionPopupSource] = VContext.SourceID;
            result = CallChildApplet("Welririx.CDR.PlanCopyApplicantPopupApplet", new EventDelegate(OnApplicantPopupClose), APKey);
            return result;
        }

        /// <summary>
        /// Popup callback. It expects a GridState as the first argument: the selected key goes into
        /// the control whose ID contains ebContactKey, and the contact's full name goes into the
        /// saved source control. When info is empty, the session entry is left in place.
        /// </summary>
        public Result OnApplicantPopupClose(params object[] info)
        {
            Result result = Result.Success;

            if (info != null && info.Length > 0)
            {
                string source = (string)VContext.Session[SessionPopupSource];
                // The entry is removed before the type check, so a return value that is not a grid
                // still clears it.
                VContext.Session.Remove(SessionPopupSource);
                if (info[0] is GridState)
                {
                    GridState grid = info[0] as GridState;

                    result = SetControlValueContaining("ebContactKey", Converter.CastToInt(grid.SelectedKey));
                    if (result.IsSuccess)
                    {
                        IContact contact = NewComponent<IContact>();

                        if (contact != null)
                        {
                            contact.ContactKey = Converter.CastToInt(grid.SelectedKey);

                            result = contact.LoadByKey();
                            if (result.IsSuccess && !result.IsNoDataFound)
                            {
                                // source is the control ID that OnApplicantPopup stored in the
                                // session.
                                result = SetControlValueContaining(source, contact.Identity.FullName);
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Opens the edit page for the log whose key is updatedKey. After the if/else,
        /// m_PLANCOPYLOG holds a single log component: a newly registered one or the existing one
        /// cleared. OnSaveEditPlanCopyLog and ClearApplicant use that component.
        /// </summary>
        public Result OnEditHistory(object updatedKey)
        {
            Result result = Result.Success;
            // A new component is created on every call but is used only when none is registered
            // yet.
            IPlanCopyLog log = NewComponent<IPlanCopyLog>();

            if (log != null)
            {
                if (CompList.GetByID(m_PLANCOPYLOG) == null)
                {
                    CompList.Add(log, m_PLANCOPYLOG);
                }
                else
                {
                    log = CompList.GetByID(m_PLANCOPYLOG) as IPlanCopyLog;
                    result = log.Clear();
                }

                if (result.IsSuccess)
                {
                    // The grid is read only to confirm it exists; the key comes from updatedKey.
                    GridState grid = GetControlValueContaining<GridState>("gPlanCopyHistory");
                    if (grid != null)
                    {
                        int updatedRow = Converter.CastToInt(updatedKey);
                        // Keys of 1 or less get the invalid-key message. For example, updatedKey
                        // "57" becomes 57, and log 57 is loaded.
                        if (updatedRow > 1)
                        {
                            log.PlanCopyLogKey = updatedRow;
                            result = log.LoadByKey();
                            if (result.IsSuccess && !result.IsNoDataFound)
                            {
                                // Stored in state because SetControlPermission reads them on the
                                // edit page's own load, after this request ends.
                                UpdatePlanCopyLogStatus = log.Status;
                                UpdatePlanCopyLogCheckOutType = log.CheckedInOutToType;
                                // Matches the edit branch of InitialLoad; the window is 650 by
                                // 516.
                                CurrentPage = "PlanCopyHistoryEdit.aspx";
                                result = OpenModalWindow(PagePath + "/PlanCopyHistoryEdit.aspx", 650, 516, "Edit Plan Copy History");
                            }
                            else if (result.IsNoDataFound)
                            {
                                result = OpenMessageBox("Invalid PlanCopyLog Key");
                            }
                       }
                       else
                       {
                            result = OpenMessageBox("Invalid PlanCopyLog Key");
                       }
                    }
                    else
                    {
                        result = OpenMessageBox("Cannot find PlanCopyHistory grid");
                    }
                }
            }
            else
            {
                result = OpenMessageBox("Cannot Create PlanCopyLog Component");
            }
            return result;
        }

        /// <summary>
        /// Closes the history window without passing a return value.
        /// </summary>
        public Result OnClosePlanCopyHistory()
        {
            Result result = Result.Success;
            result = this.CloseModalView();
            return result;
        }

        /// <summary>
        /// Turns each added row of the history grid into a new log tied to CommonPlanCopyKey and
        /// APKey; rows of other grids go to the base class. Nothing runs when page validation
        /// fails.
        /// </summary>
        protected override Result AddGridRows(GridState grid)
        {
            Result result = Result.Success;
            if (ValidatePageControls())
            {
                if (grid.ID.Contains("gPlanCopyHistory"))
                {
                    if (grid != null)
                    {
                        foreach (GridState.GridRow gridRow in grid.AddedRows)
                        {
                            IPlanCopyLog planCopyLog = NewComponent<IPlanCopyLog>();
                            if (planCopyLog != null)
                            {
                                // Each new log is stamped with the keys that InitView saved, so
                                // the row belongs to the shown history.
                                planCopyLog.CommonPlanCopy.CommonPlanCopyKey = CommonPlanCopyKey;
                                planCopyLog.Application.ApplicationKey = APKey;
                                foreach (GridState.GridCell gridCell in gridRow.Cells)
                                {
                                    // Cell text is mapped to the enum by exact, case-sensitive
                                    // match; text that matches no case leaves the component's
                                    // initial value.
                                    if (gridCell.Column.ID == "gcStatus")
                                    {
                                        switch (gridCell.Value.ToString())
                                        {
                                            case "None":
                                                planCopyLog.Status = PlanCopyLogStatusType.None;
                                                break;
                                            case "In":
                                                planCopyLog.Status = PlanCopyLogStatusType.In;
                                                break;
                                            case "Out":
                                                planCopyLog.Status = PlanCopyLogStatusType.Out;
                                                break;
                                            case "Change":
                                                planCopyLog.Status = PlanCopyLogStatusType.Change;
                                                break;
                                        }
                                    }

                                    else if (gridCell.Column.ID == "gcCheckOutType")
                                    {
                                        // Same mapping for the check-out type; "Applicant",
                                        // "Outsource" and "Reviewer" are the only non-None values
                                        // handled.
                                        switch (gridCell.Value.ToString())
                                        {
                                            case "None":
                                                planCopyLog.CheckedInOutToType = CheckOutType.None;
                                                break;
                                            case "Applicant":
                                                planCopyLog.CheckedInOutToType = CheckOutType.Applicant;
                                                break;
                                            case "Outsource":
                                                planCopyLog.CheckedInOutToType = CheckOutType.Outsource;
                                                break;
                                            case "Reviewer":
                                                planCopyLog.CheckedInOutToType = CheckOutType.Reviewer;
                                                break;
                                        }
                                    }

                                    else if (gridCell.Column.ID == "gcCheckOutDate")
                                    {
                                        // A blank date leaves LogDateTime at its default, which
                                        // the check after the loop treats as missing; non-blank
                                        // text is parsed by Convert.ToDateTime with the current
                                        // culture.
                                        if (Convert.ToString(gridCell.Value).Trim().Length > 0)
                                            planCopyLog.LogDateTime = Convert.ToDateTime(gridCell.Value.ToString());
                                    }

                                    else if (gridCell.Column.ID == "gcReviewer")
                                    {
                                        // The reviewer is set by employee ID and the location by
                                        // code; the raw cell text is used as given.
                                        planCopyLog.Reviewer.EmployeeID = gridCell.Value.ToString();
                                    }

                                    else if (gridCell.Column.ID == "gcLocation")
                                    {
                                        planCopyLog.Location.Code = gridCell.Value.ToString();
                                    }

                                    else if (gridCell.Column.ID == "gcComments")
                                    {
                                        planCopyLog.Comments = gridCell.Value.ToString();
                                    }
                                }//end of grid cell loop

                                // If no date was entered, then do not attempt to add a detail
                                if (planCopyLog.LogDateTime != NullDefault.DateTimeDefault)
                                {
                                    // Rows are saved one at a time, and after each success the
                                    // grid edits are accepted and the history reloads. result is
                                    // overwritten on each pass, so it holds the last row's
                                    // outcome.
                                    result = planCopyLog.Add();

                                    // A result with Exception severity is treated as a failure
                                    // even when IsSuccess is set.
                                    if (result.IsSuccess && result.Severity != ResultSeverity.Exception)
                                    {
                                        result = grid.AcceptEdits();
                                        if (result.IsSuccess)
                                        {
                                            result = ReloadPlanLog();
                                        }
                                    }
                                }
                                else
                                {
                                    // Attaches the message to the date column by combining the
                                    // grid's decorated ID with the column ID.
                                    result = SetValidationMessage(GetDecoratedName("gPlanCopyHistory") + "!gcCheckOutDate", "DateTime is required");
                                }
                            }
                            else
                            {
                                OpenMessageBox("Cannot create IPlanCopyLog");
                            }
                        }
                    }
                }
                else
                {
                    // Grids other than the history grid keep the base behavior.
                    result = base.AddGridRows(grid);
                }
            }
            return result;
        }

        /// <summary>
        /// Reloads the common plan copy that InitView registered, then refreshes the history grid
        /// so that it shows the latest rows. The refresh result is added onto the load result with
        /// +=. Called after each added row.
        /// </summary>
        public Result ReloadPlanLog()
        {
            Result result = Result.Success;
            ICommonPlanCopy dbObject = CompList.GetById<ICommonPlanCopy>(m_COMMONPLANCOPY);
            if (dbObject != null)
            {
                dbObject.CommonPlanCopyKey = CommonPlanCopyKey;
                result = dbObject.LoadByKey();
                if (result.IsSuccess)
                {
                    GridState grid = (GridState)GetControlValueContaining("gPlanCopyHistory");
                    if (grid != null)
                    {
                        result += grid.Refresh(true);
                    }
                }
            }
            else
            {
                OpenMessageBox("Cannot retrieve IPlanCopy");
            }
            return result;
        }

        #endregion Public Methods

        #region Private Methods
        /// <summary>
        /// Edit page rule: an In status or a None check-out type disables all three boxes.
        /// Otherwise only the holder's box stays editable; for example, Reviewer leaves ebReviewer
        /// enabled and disables ebApplicant and ebOutsource. A check-out type outside the switch
        /// leaves all three enabled.
        /// </summary>
        private Result SetControlPermission()
        {
            Result result = Result.Success;

            // Determines if an editbox value can be changed
            Boolean disableEbApplicant = false; 
            Boolean disableEbReviewer = false; 
            Boolean disableEbOutsource = false; 

            // If the Status given is "In", or no one has the log out, then disable all the editboxes
            if ((UpdatePlanCopyLogStatus == PlanCopyLogStatusType.In || 
                 UpdatePlanCopyLogCheckOutType == CheckOutType.None))
            {
                disableEbApplicant = true;
                disableEbReviewer = true;
                disableEbOutsource = true;
            }
            else
            {
                switch (UpdatePlanCopyLogCheckOutType)
                {
                    case CheckOutType.Applicant:
                        disableEbReviewer = true;
                        disableEbOutsource = true;
                        break;

                    case CheckOutType.Outsource:
                        disableEbApplicant = true;
                        disableEbReviewer = true;
                        break;

                    case CheckOutType.Reviewer:
                        disableEbApplicant = true;
                        disableEbOutsource = true;
                        break;
                }
            }

            // If the applicant cannot be changed, disable the Applicant editbox
            if (disableEbApplicant)
            {
                EditBox indocuControl = this.FindControl("ebApplicant") as EditBox;
                if (indocuControl != null)
                {
                    // The popup is turned off as well as the box, so a disabled box cannot still
                    // be filled through its popup.
                    indocuControl.ShowPopupWhenDisabled = false;
                    indocuControl.Enabled = false;
                }

                // The clear button needs to be hidden because the editbox is not editable
                Button btnControl = this.FindControl("btClearApp") as Button;
                if (btnControl != null)
                {
                    btnControl.Visible = false;
                }
            }

            // If the outsource cannot be changed, disable the Outsource editbox
            if (disableEbOutsource)
            {
                EditBox outsourceControl = this.FindControl("ebOutsource") as EditBox;
                if (outsourceControl != null)
                {
                    outsourceControl.ShowPopupWhenDisabled = false;
                    outsourceControl.Enabled = false;
                }
            }

            // If the reviewer cannot be changed, disable the Reviewer editbox
            if (disableEbReviewer)
            {
                EditBox reviewerControl = this.FindControl("ebReviewer") as EditBox;
                if (reviewerControl != null)
                {
                    reviewerControl.ShowPopupWhenDisabled = false;
                    reviewerControl.Enabled = false;
                }
            }
            return result;
        }

        /// <summary>
        /// Loads the family's own application by CDRKey and copies its status code into StatusCode.
        /// A failed or empty load shows a message and returns that load result. A family outside
        /// the four cases leaves StatusCode unchanged and returns Success.
        /// </summary>
        private Result SetStatusCode()
        {
            Result result = Result.Success;
            switch (ProductFamily)
            {
                case CDRProductFamily.Construction:
                    // The same pattern repeats for each family; only the component type and the
                    // key and status properties differ.
                    IBuildingApplication building = NewComponent<IBuildingApplication>();
                    if (building != null)
                    {
                        building.BuildingApplicationKey = CDRKey;
                        result = building.LoadByKey();
                        if (result.IsSuccess && !result.IsNoDataFound)
                        {
                            StatusCode = building.BuildingApplicationStatus.Code;
                        }
                        else
                        {
                            OpenMessageBox("Cannot load application by specified application key");
                        }
                    }
                    else
                    {
                        OpenMessageBox("Cannot create BuildingApplication business object");
                    }
                    break;

                case CDRProductFamily.Planning:
                    IPlanningApplication planning = NewComponent<IPlanningApplication>();
                    if (planning != null)
                    {
                        planning.PlanningApplicationKey = CDRKey;
                        result = planning.LoadByKey();
                        if (result.IsSuccess && !result.IsNoDataFound)
                        {
                            StatusCode = planning.PlanApplicationStatus.Code;
                        }
                        else
                        {
                            OpenMessageBox("Cannot load application by specified application key");
                        }
                    }
                    else
                    {
                        OpenMessageBox("Cannot create PlanningApplication business object");
                    }
                    break;

                case CDRProductFamily.Project:
                    IProjectApplication project = NewComponent<IProjectApplication>();
                    if (project != null)
                    {
                        project.ProjectApplicationKey = CDRKey;
                        result = project.LoadByKey();
                        if (result.IsSuccess && !result.IsNoDataFound)
                        {
                            StatusCode = project.ProjectApplicationStatus.Code;
                        }
                        else
                        {
                            OpenMessageBox("Cannot load application by specified application key");
                        }
                    }
                    else
                    {
                        OpenMessageBox("Cannot create ProjectApplication business object");
                    }
                    break;

                case CDRProductFamily.Use:
                    IUseApplication use = NewComponent<IUseApplication>();
                    if (use != null)
                    {
                        use.UseApplicationKey = CDRKey;
                        result = use.LoadByKey();
                        if (result.IsSuccess && !result.IsNoDataFound)
                        {
                            StatusCode = use.UseApplicationStatus.Code;
                        }
                        else
                        {
                            OpenMessageBox("Cannot load application by specified application key");
                        }
                    }
                    else
                    {
                        OpenMessageBox("Cannot create UseApplication business object");
                    }
                    break;
            }
            return result;
        }

        /// <summary>
        /// Sets history grid rights from paths built on the parent's type and status base paths.
        /// View needs both checks to pass, and delete and update are checked only when view passes.
        /// For example, a status base path [A] with StatusCode "X" gives [A, Plan Copy Log, Update,
        /// Status, X] for update.
        /// </summary>
        private Result SetAccess()
        {
            Result result = Result.Success;

            //-------------------------------------------------
            // Set Base Access
            //-------------------------------------------------
            List<String> TypeBaseAccessPath = this.GetDelegateProperty(ParentDelegate, "TypeBaseAccessPath") as List<string>;
            List<String> StatusBaseAccessPath = this.GetDelegateProperty(ParentDelegate, "StatusBaseAccessPath") as List<string>;
            //view
            List<String> baseAccessPathTypeView = AddRange(TypeBaseAccessPath, new List<string> { "Plan Copy Log", "Plan Copy Log" }) as List<string>;
            // The status paths end with StatusCode, so rights can differ for each application
            // status; an empty code still adds an element.
            List<String> baseAccessPathStatusView = AddRange(StatusBaseAccessPath, new List<string> { "Plan Copy Log", "View", "Status", StatusCode }) as List<string>;
            bool canView = CurrentUser.HasAccess(baseAccessPathTypeView) && CurrentUser.HasAccess(baseAccessPathStatusView);

            bool canDelete = false;
            bool canUpdate = false;
            //delete
            if (canView)
            {
                List<String> baseAccessPathTypeDelete = AddRange(TypeBaseAccessPath, new List<string> { "Plan Copy Log", "Delete" }) as List<string>;
                List<String> baseAccessPathStatusDelete = AddRange(StatusBaseAccessPath, new List<string> { "Plan Copy Log", "Delete", "Status", StatusCode }) as List<string>;
                canDelete = CurrentUser.HasAccess(baseAccessPathTypeDelete) && CurrentUser.HasAccess(baseAccessPathStatusDelete);

                //add and update
                List<String> baseAccessPathTypeUpdate = AddRange(TypeBaseAccessPath, new List<string> { "Plan Copy Log", "Update" }) as List<string>;
                List<String> baseAccessPathStatusUpdate = AddRange(StatusBaseAccessPath, new List<string> { "Plan Copy Log", "Update", "Status", StatusCode }) as List<string>;
                canUpdate = CurrentUser.HasAccess(baseAccessPathTypeUpdate) && CurrentUser.HasAccess(baseAccessPathStatusUpdate);

            }
            // The grid is looked up by its decorated ID, unlike the substring lookups used
            // elsewhere.
            Grid PlanCopyHistoryGrid = FindControl(GetDecoratedName("gPlanCopyHistory")) as Grid;
            if (PlanCopyHistoryGrid != null)
            {
                // A grid hidden for lack of view rights gets no flags set.
                PlanCopyHistoryGrid.Visible = canView;
                if (canView)
                {
                    // Adding rows through the grid is turned off in every case; delete and edit
                    // follow the user's rights.
                    PlanCopyHistoryGrid.CanAdd = false;
                    PlanCopyHistoryGrid.CanDelete = canDelete;
                    PlanCopyHistoryGrid.CanEdit = canUpdate;
                }
            }
            return result;
        }

        /// <summary>
        /// Returns a new list holding list1 followed by list2. Neither input is changed, so the
        /// parent's base paths can be reused for each check. The result is a List&lt;string&gt;, so
        /// the as casts in SetAccess succeed.
        /// </summary>
        private IList<String> AddRange(IList<String> list1, IList<String> list2)
        {
            IList<String> listReturn = new List<string>();
            foreach (string accessPath in list1)
            {
                listReturn.Add(accessPath);
            }
            foreach (string accessPath in list2)
            {
                listReturn.Add(accessPath);
            }
            return listReturn;
        }
        #endregion Private Methods

    }
}
