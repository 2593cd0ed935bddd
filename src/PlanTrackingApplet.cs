/*
 * Tracks the plan copies of one application and their review assignments, and gates each copy
 * action by the application's type and status. InitViewEx loads the application, caches its keys
 * and product family in applet state, registers two collections in CompList and calls
 * ReloadPlanTracking. ReloadPlanTracking loads both collections by application key, refreshes the
 * gPlanCopy and gAssignment grids and runs OnSelectGrid. InitialLoad then binds the assignment
 * columns and calls SetAccess, which sets grid visibility and stores one flag per action.
 * OnSelectGrid combines those flags with the status of the selected copies to enable command
 * links, while the grid overrides and child applets change data and then reload the page.
 */
using System;
using System.Collections.Generic;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.Core.RDM;
using Welririx.Core.Security;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Welririx.CDR.Building;
using Welririx.CDR.Planning;
using Welririx.CDR.Project;
using Welririx.CDR.Use;
using Welririx.Resources;

namespace Welririx.CDR
{
    /// <summary>
    /// Each property below keeps its value in applet state under a string key instead of a field,
    /// so the value survives between requests for the same applet instance. Each getter falls back
    /// to a default when the key is missing or holds another type. CleanUpStateSettings clears
    /// these keys when the applet closes, so a later open starts from the defaults.
    /// </summary>
    public class PlanTrackingApplet : ContainedVisualApplet
    {
        // moniker
        //
        private const string m_CommonPlanCopy = "CommonPlanCopy";
        /// <summary>
        /// CompList moniker of the plan copy list. ReloadPlanTracking fills it for ApKey.
        /// GetNextCopyNumber, AddGridRows and UpdateGridRows scan this in-memory list instead of
        /// querying again, so they see the copies as of the last reload.
        /// </summary>
        private const string m_PlanCopyCollection = "PlanCopyCollection";
        /// <summary>
        /// CompList moniker of the review assignment list, which ReloadPlanTracking loads for
        /// ApKey. DeleteGridRows scans it to refuse deleting a copy that a review still references.
        /// </summary>
        private const string m_PlanCopyReviewCollection = "PlanCopyReviewCollection";
        /// <summary>
        /// This value has two roles. It is the CompList moniker under which InitViewEx stores the
        /// loaded IApplication, and it is the application segment of every access path built by
        /// TypeBaseAccessPath, StatusBaseAccessPath and SetAccess.
        /// </summary>
        private const string m_Application = "Application";

        //Session
        //
        protected string SessionPopupSource
        {
            // The session key is made unique per applet instance through InstanceId, so two open
            // instances in one session keep separate popup sources. OnReviewPopup writes the
            // raising control's id here, and OnReviewPopupClose reads and removes it.
            // CleanUpStateSettings also removes it, for the case where the popup never returned.
            get { return VContext.InstanceId + "_SOURCE"; }
        }
        
        /// <summary>
        /// Current Page
        /// </summary>
        protected CurrentPageURL CurrentPage
        {
            get
            {
                // Falls back to PlanTracking when nothing is stored or the stored value is not a
                // CurrentPageURL. InitViewEx resets it to PlanTracking, and SetAccess switches it
                // to NoAccess when it swaps the view. InitialLoad does its grid setup only while
                // the value is PlanTracking.
                CurrentPageURL ret = CurrentPageURL.PlanTracking;
                if (GetStateValue("CurrentPage")!=null && GetStateValue("CurrentPage") is CurrentPageURL)
                {
                    ret = (CurrentPageURL)GetStateValue("CurrentPage");
                }
                return ret;
            }
            set
            {
                SaveStateValue("CurrentPage", value);
            }
        }                
        
        protected override String PageUrl
        {
            get 
            {
                // Control loaded for the normal tracking view. SetAccess swaps to
                // PlanTrackingNoAccess.ascx under the same PagePath when the user lacks the right
                // to view plan copies.
                return PagePath + "/PlanTracking.ascx";
            }
        }
        
        /// <summary>
        /// Application Primary Key from the parent applet
        /// </summary>
        protected Int32 CDRKey 
        {
            get
            {
                // Key of the family-specific application record, copied from
                // IApplication.CDRProductFamilyApplicationKey. It reads 0 when unset or when the
                // stored value is not a boxed Int32. SetAccess and TypeBaseAccessPath load the
                // family record by this key. AddGridRows and UpdateGridRows use it to limit review
                // lookups to this application.
                Int32 nRet = 0;
                if (GetStateValue("CDRKey")!=null && GetStateValue("CDRKey") is Int32)
                {
                    nRet = Converter.CastToInt(GetStateValue("CDRKey"));
                }
                return nRet;
            }
            set
            {
                SaveStateValue("CDRKey", value);
            }
        }
        
        /// <summary>
        /// Common Application Primary Key from the parent applet
        /// </summary>
        protected Int32 ApKey
        {
            get
            {
                // Key of the common application that InitViewEx received. ReloadPlanTracking
                // filters both collections by it, and the add, edit, change and review popup
                // applets receive it as an argument. Like CDRKey, it reads 0 when unset or when
                // the stored value has another type.
                Int32 nRet = 0;
                if (GetStateValue("ApKey")!=null && GetStateValue("ApKey") is Int32)
                {
                    nRet = Converter.CastToInt(GetStateValue("ApKey"));
                }
                return nRet;
            }
            set
            {
                SaveStateValue("ApKey", value);
            }
        }
        
        /// <summary>
        /// Hold ApplicationTypeKey
        /// </summary>
        protected CDRProductFamily ProductFamily
        {
            get
            {
                // Stays NotApplicable until InitViewEx or ResetPlanTracking copies the
                // application's family. No switch in this class has a NotApplicable case. With
                // that value, SetAccess finds no type or status and grants nothing,
                // SetAssignmentReviewGridBinding reports an invalid family, and OnZoomReview shows
                // a message.
                CDRProductFamily ret = CDRProductFamily.NotApplicable;
                if (GetStateValue("ProductFamily") != null)
                {
                    ret = GetStateValue<CDRProductFamily>("ProductFamily");
                }
                return ret;
            }
            set
            {
                SaveStateValue("ProductFamily", value);
            }
        }

        /// <summary>
        /// In OnSelectGrid this flag controls lEditCopies for any non-empty selection whose status
        /// leads to commands being sent. Like every Has...Access flag below, it reads false until
        /// SetAccess writes it, and SetAccess is the only writer in this class.
        /// </summary>
        protected bool HasEditCopyAccess
        {
            get
            {
                bool bRet = false;
                if (GetStateValue("HasEditCopyAccess") != null)
                {
                    bRet = GetStateValue<bool>("HasEditCopyAccess");
                }
                return bRet;
            }
            set
            {
                SaveStateValue("HasEditCopyAccess", value);
            }
        }

        /// <summary>
        /// Controls lApplicantIn when the selection is one copy, or a group of copies, whose status
        /// is Applicant.
        /// </summary>
        protected bool HasApplicantInAccess
        {
            get
            {
                bool bRet = false;
                if (GetStateValue("HasApplicantInAccess") != null)
                {
                    bRet = GetStateValue<bool>("HasApplicantInAccess");
                }
                return bRet;
            }
            set
            {
                SaveStateValue("HasApplicantInAccess", value);
            }
        }

        /// <summary>
        /// Controls lApplicantOut when the selection is one CheckedIn copy, or copies whose only
        /// recognised status is CheckedIn.
        /// </summary>
        protected bool HasApplicantOutAccess
        {
            get
            {
                bool bRet = false;
                if (GetStateValue("HasApplicantOutAccess") != null)
                {
                    bRet = GetStateValue<bool>("HasApplicantOutAccess");
                }
                return bRet;
            }
            set
            {
                SaveStateValue("HasApplicantOutAccess", value);
            }
        }

        /// <summary>
        /// Controls lApplicantChange only when a single copy with status Applicant is selected.
        /// OpenPlanCopyInOutChangeApplet also refuses a multiple selection for this action.
        /// </summary>
        protected bool HasApplicantChangeAccess
        {
            get
            {
                bool bRet = false;
                if (GetStateValue("HasApplicantChangeAccess") != null)
                {
                    bRet = GetStateValue<bool>("HasApplicantChangeAccess");
                }
                return bRet;
            }
            set
            {
                SaveStateValue("HasApplicantChangeAccess", value);
            }
        }

        /// <summary>
        /// Controls lOutsourceCheckIn when one selected copy, or every selected copy with a
        /// recognised status, has status Outsource.
        /// </summary>
        protected bool HasOutsourceInAccess
        {
            get
            {
                bool bRet = false;
                if (GetStateValue("HasOutsourceInAccess") != null)
                {
                    bRet = GetStateValue<bool>("HasOutsourceInAccess");
                }
                return bRet;
            }
            set
            {
                SaveStateValue("HasOutsourceInAccess", value);
            }
        }

        /// <summary>
        /// Controls lOutsourceCheckOut for one CheckedIn copy, or for a selection whose only
        /// recognised status is CheckedIn.
        /// </summary>
        protected bool HasOutsourceOutAccess
        {
            get
            {
                bool bRet = false;
                if (GetStateValue("HasOutsourceOutAccess") != null)
                {
                    bRet = GetStateValue<bool>("HasOutsourceOutAccess");
                }
                return bRet;
            }
            set
            {
                SaveStateValue("HasOutsourceOutAccess", value);
            }
        }

        /// <summary>
        /// Controls lOutsourceChange only when exactly one copy with status Outsource is selected.
        /// </summary>
        protected bool HasOutsourceChangeAccess
        {
            get
            {
                bool bRet = false;
                if (GetStateValue("HasOutsourceChangeAccess") != null)
                {
                    bRet = GetStateValue<bool>("HasOutsourceChangeAccess");
                }
                return bRet;
            }
            set
            {
                SaveStateValue("HasOutsourceChangeAccess", value);
            }
        }

        /// <summary>
        /// Controls lReviewerCheckIn when one selected copy, or every selected copy with a
        /// recognised status, has status Reviewer.
        /// </summary>
        protected bool HasReviewerInAccess
        {
            get
            {
                bool bRet = false;
                if (GetStateValue("HasReviewerInAccess") != null)
                {
                    bRet = GetStateValue<bool>("HasReviewerInAccess");
                }
                return bRet;
            }
            set
            {
                SaveStateValue("HasReviewerInAccess", value);
            }
        }

        /// <summary>
        /// Controls lReviewerCheckOut only for a single CheckedIn copy. A multi-row CheckedIn
        /// selection turns the link off, which matches the single-selection rule for this action in
        /// OpenPlanCopyInOutChangeApplet.
        /// </summary>
        protected bool HasReviewerOutAccess
        {
            get
            {
                bool bRet = false;
                if (GetStateValue("HasReviewerOutAccess") != null)
                {
                    bRet = GetStateValue<bool>("HasReviewerOutAccess");
                }
                return bRet;
            }
            set
            {
                SaveStateValue("HasReviewerOutAccess", value);
            }
        }

        /// <summary>
        /// Controls lReviewerChange only when exactly one copy with status Reviewer is selected.
        /// </summary>
        protected bool HasReviewerChangeAccess
        {
            get
            {
                bool bRet = false;
                if (GetStateValue("HasReviewerChangeAccess") != null)
                {
                    bRet = GetStateValue<bool>("HasReviewerChangeAccess");
                }
                return bRet;
            }
            set
            {
                SaveStateValue("HasReviewerChangeAccess", value);
            }
        }

        protected String ParentUCCId
        {
            get
            {
                // Id of the hosting container. Only the InitViewEx overload that takes a string id
                // writes it. When it is empty, SetAccess does not swap to the no-access view, so
                // the applet stays on its page even without view rights.
                String ret = "";
                if (GetStateValue("ParentUCCId") != null)
                {
                    ret = GetStateValue<String>("ParentUCCId");
                }
                return ret;
            }
            set
            {
                SaveStateValue("ParentUCCId", value);
            }
        }

        /// <summary>
        /// Provides an access for the Base Application and Applicant
        /// </summary>
        /// <value></value>
        /// <returns> An array of string that that contains the access path
        /// </returns>
        public IList<string> TypeBaseAccessPath
        {
            get
            {
                // Loads the family application by CDRKey to read its type name, then returns the
                // eight-segment path under which plan copy rights are granted for that type. For a
                // building application of type T the path is CDR, Building, Application Types, T,
                // Application, View Application, View Plan Copy, Plan Copy. SetAccess checks this
                // same prefix for plan copy view access.
                Result rs = Result.Success;
                string strModuleName = "";
                string strApplicationTypeName = "";
                string strApplicationMoniker = "";
                string strViewApplicationMoniker = "";

                string strApplicationType = "";
                string strApplicationStatus = "";
                // For a family with no case, no segment is filled and rs stays Success. The path
                // then comes back with empty module and type segments instead of an error.
                switch (ProductFamily)
                {
                    case CDRProductFamily.Building:
                        strModuleName = "Building";
                        strApplicationTypeName = "Application Types";
                        strApplicationMoniker = m_Application;
                        strViewApplicationMoniker = "View Application";                        

                        IBuildingApplication buildingApplicationBiz = NewComponent<IBuildingApplication>();
                        if (buildingApplicationBiz != null)
                        {                            
                            buildingApplicationBiz.BuildingApplicationKey = CDRKey;
                            rs = buildingApplicationBiz.LoadByKey();
                            // A load that succeeds but finds no record leaves the type segment
                            // empty. Only an outright failure reaches the exception below.
                            if (rs.IsSuccess && !rs.IsNoDataFound)
                            {                                
                                strApplicationType = buildingApplicationBiz.ApplicationType.ApplicationType;                                
                                strApplicationStatus = buildingApplicationBiz.BuildingApplicationStatus.Code;                                
                            }
                        }
                        break;
                    // Same as the building case; only the business interface, its key property and
                    // the status property read differ.
                    case CDRProductFamily.Planning:
                        strModuleName = "Planning";
                        strApplicationTypeName = "Application Types";
                        strApplicationMoniker = m_Application;
                        strViewApplicationMoniker = "View Application";
                        
                        IPlanningApplication planningApplicationBiz = NewComponent<IPlanningApplication>();
                        if (planningApplicationBiz != null)
                        {                            
                            planningApplicationBiz.PlanningApplicationKey = CDRKey;
                            rs = planningApplicationBiz.LoadByKey();
                            if (rs.IsSuccess && !rs.IsNoDataFound)
                            {                                
                                strApplicationType = planningApplicationBiz.ApplicationType.ApplicationType;                                
                                strApplicationStatus = planningApplicationBiz.PlanApplicationStatus.Code;                                
                            }
                        }
                        break;
                    case CDRProductFamily.Project:
                        strModuleName = "Project";
                        strApplicationTypeName = "Application Types";
                        strApplicationMoniker = m_Application;
                        strViewApplicationMoniker = "View Application";
                        
                        IProjectApplication projectApplicationBiz = NewComponent<IProjectApplication>();
                        if (projectApplicationBiz != null)
                        {                            
                            projectApplicationBiz.ProjectApplicationKey = CDRKey;
                            rs = projectApplicationBiz.LoadByKey();
                            if (rs.IsSuccess && !rs.IsNoDataFound)
                            {                                
                                strApplicationType = projectApplicationBiz.ApplicationType.ApplicationType;                                
                                strApplicationStatus = projectApplicationBiz.ProjectApplicationStatus.Code;                                
                            }
                        }
                        break;
                    case CDRProductFamily.Use:
                        strModuleName = "Use";
                        strApplicationTypeName = "Application Types";
                        strApplicationMoniker = m_Application;
                        strViewApplicationMoniker = "View Application";
                        
                        IUseApplication useApplicationBiz = NewComponent<IUseApplication>();
                        if (useApplicationBiz != null)
                        {                            
                            useApplicationBiz.UseApplicationKey = CDRKey;
                            rs = useApplicationBiz.LoadByKey();
                            if (rs.IsSuccess && !rs.IsNoDataFound)
                            {                                
                                strApplicationType = useApplicationBiz.ApplicationType.ApplicationType;                                
                                strApplicationStatus = useApplicationBiz.UseApplicationStatus.Code;                                
                            }
                        }
                        break;
                }
                if (!rs.IsSuccess)
                {
                    // A failed load is raised as a ResultException instead of being returned,
                    // because a property getter cannot hand back a Result.
                    throw new ResultException(rs);
                }
                return new List<string>(new string[] { "CDR",
                                                    strModuleName,
                                                    strApplicationTypeName,
                                                    strApplicationType,
                                                    strApplicationMoniker,
                                                    strViewApplicationMoniker,
                                                    "View Plan Copy",
                                                    "Plan Copy" });
            }
        }
        
        /// <summary>
        /// Provides an access for the Base Application Status
        /// </summary>
        /// <value></value>
        /// <returns>An array of string that that contains the access path
        /// </returns>
        public IList<string> StatusBaseAccessPath
        {
            get
            {
                // Prefix of the status-based plan copy rights. Unlike TypeBaseAccessPath it needs
                // no database load, because only the module name depends on the family. SetAccess
                // extends this prefix with an action, then Status and the status code; for
                // example, it adds View, Status, S to check view rights while the application is
                // in status S.
                string strModuleName = "";
                string strApplicationMoniker = "";
                string strViewApplicationMoniker = "";

                switch (ProductFamily)
                {
                    case CDRProductFamily.Building:
                        strModuleName = "Building";                
                        strApplicationMoniker = m_Application;
                        strViewApplicationMoniker = "View Application";
                        break;
                    case CDRProductFamily.Planning:
                        strModuleName = "Planning";                
                        strApplicationMoniker = m_Application;
                        strViewApplicationMoniker = "View Application";
                        break;
                    case CDRProductFamily.Project:
                        strModuleName = "Project";                
                        strApplicationMoniker = m_Application;
                        strViewApplicationMoniker = "View Application";
                        break;
                    case CDRProductFamily.Use:
                        strModuleName = "Use";                
                        strApplicationMoniker = m_Application;
                        strViewApplicationMoniker = "View Application";
                        break;
                    // A family with no case yields empty module and application segments in the
                    // returned path.
                    default:
                        break;
                }

               return new List<string>(new string[] { "CDR",
                                                    strModuleName,
                                                    "Status Codes",                                                    
                                                    strApplicationMoniker,
                                                    strViewApplicationMoniker,
                                                    "View Plan Copy",
                                                    "Plan Copy" });
            }
        }
        
        protected override Result SetDefaultValues()
        {
            // The base defaults run first. The common plan copy component is then added only if
            // CompList lacks it, so repeated calls do not register a second instance under the
            // same moniker.
            Result res = base.SetDefaultValues();
            if (CompList.GetByID(m_CommonPlanCopy) == null)
            {
                CompList.Add("Welririx.CDR.CommonPlanCopy", m_CommonPlanCopy);
            }            
            return res;
        }
        
        /// <summary>
        /// Clean up all of the state value before closing the applet, it's called from the Back Button and on Cancel event
        /// </summary>
        protected override void CleanUpStateSettings()
        {
            // The base cleanup runs first. Then every state key this applet writes is cleared, so
            // reopening the applet for another application does not inherit the previous keys,
            // family or access flags.
            base.CleanUpStateSettings();

            ClearStateValue("ApKey");
            ClearStateValue("CDRKey");            
            ClearStateValue("ProductFamily");
            ClearStateValue("HasEditCopyAccess");
            ClearStateValue("HasApplicantOutAccess");
            ClearStateValue("HasApplicantInAccess");
            ClearStateValue("HasApplicantChangeAccess");
            ClearStateValue("HasOutsourceOutAccess");
            ClearStateValue("HasOutsourceInAccess");            
            ClearStateValue("HasOutsourceChangeAccess");
            ClearStateValue("HasReviewerOutAccess");
            ClearStateValue("HasReviewerInAccess");
            ClearStateValue("HasReviewerChangeAccess");
             
            ClearStateValue("EditCopyGridState");
            ClearStateValue("CurrentPageURL");
            ClearStateValue("CurrentPage");
            ClearStateValue("ParentUCCId");

            // The popup source lives in session rather than in applet state, so it is removed
            // separately. Otherwise a popup closed without returning would leave the entry behind.
            VContext.Session.Remove(SessionPopupSource);
        }
        
        /// <summary>
        /// Initialize all value that required to load the Applet
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public override Result InitViewEx(Object key, String id)
        {
            // Entry point when the applet is opened with a container id. The order matters:
            // ParentUCCId is stored first, because SetAccess (run later from InitialLoad) reads it
            // to decide whether to swap to the no-access view.
            Result res = Result.Success;
            ParentUCCId = id;
            // Only a boxed Int32 key is accepted. A long or string holding the same number shows
            // "Invalid Application Key" and returns Success without loading anything.
            if (key is Int32)
            {
                CurrentPage = CurrentPageURL.PlanTracking;                
                if (res.IsSuccess)
                {
                    IApplication appBiz = NewComponent<IApplication>();
                    if (appBiz != null)
                    {
                        appBiz.ApplicationKey = Converter.CastToInt(key);
                        // If the load fails, its Result is returned without a message box, and
                        // without the collection setup or the base initialisation.
                        res = appBiz.LoadByKey();
                        if (res.IsSuccess)
                        {
                            // The keys and family are cached in state because later requests
                            // rebuild this object and read them back through the properties.
                            ApKey = appBiz.ApplicationKey;
                            CDRKey = appBiz.CDRProductFamilyApplicationKey;
                            ProductFamily = appBiz.CDRProductFamily;
                            CompList.Add(m_Application, appBiz);

                            // Each collection is registered only when missing, so initialising the
                            // same applet again reuses the existing components instead of adding
                            // duplicates under one moniker.
                            if (CompList.GetByID(m_PlanCopyCollection) == null)
                            {
                                CompList.Add("Welririx.CDR.PlanCopyCollection", m_PlanCopyCollection);
                            }

                            if (CompList.GetByID(m_PlanCopyReviewCollection) == null)
                            {
                                CompList.Add("Welririx.CDR.PlanCopyReviewCollection", m_PlanCopyReviewCollection);
                            }

                            // Both collections are loaded before base.InitViewEx runs, and the
                            // base call is skipped if the reload fails.
                            res = ReloadPlanTracking();
                            if (res.IsSuccess)
                            {
                                res = base.InitViewEx(key, id);
                            }
                        }                        
                    }
                    else
                    {
                        OpenMessageBox("Cannot create IApplication object");
                    }
                }
            }
            else
            {
                OpenMessageBox("Invalid Application Key");
            }
            return res;
        }
        
        public override Result InitViewEx(object key, UserControlContainer ucc)
        {
            // Overload for opening inside a UserControlContainer. It differs from the id overload
            // in three ways: base.InitViewEx runs first and gates everything after it, ParentUCCId
            // is not written, and nothing runs after ReloadPlanTracking.
            Result res = Result.Success;
            if (key is Int32)
            {
                CurrentPage = CurrentPageURL.PlanTracking;               
                res = base.InitViewEx(key, ucc);
                if (res.IsSuccess)
                {
                    IApplication appBiz = NewComponent<IApplication>();
                    if (appBiz != null)
                    {
                        appBiz.ApplicationKey = Converter.CastToInt(key);
                        res = appBiz.LoadByKey();
                        if (res.IsSuccess)
                        {
                            ApKey = appBiz.ApplicationKey;
                            CDRKey = appBiz.CDRProductFamilyApplicationKey;
                            ProductFamily = appBiz.CDRProductFamily;
                            CompList.Add(m_Application, appBiz);

                            if (CompList.GetByID(m_PlanCopyCollection) == null)
                            {
                                CompList.Add("Welririx.CDR.PlanCopyCollection", m_PlanCopyCollection);
                            }

                            if (CompList.GetByID(m_PlanCopyReviewCollection) == null)
                            {
                                CompList.Add("Welririx.CDR.PlanCopyReviewCollection", m_PlanCopyReviewCollection);
                            }

                            res = ReloadPlanTracking();
                        }
                    }
                    else
                    {
                        // A null component only produces a message box; res still holds the base
                        // result.
                        OpenMessageBox("Cannot create IApplication object");
                    }
                }
            }
            else
            {
                OpenMessageBox("Invalid Application Key");
            }
            return res;
        }
        
        /// <summary>
        /// Load the state of the client into the server.
        /// This method is called after Applet references are
        /// updated
        /// </summary>
        protected override Result InitialLoad()
        {
            Result res = Result.Success;

            // Setup runs only on the tracking page. Once SetAccess has switched CurrentPage to
            // NoAccess, later loads skip the column binding and access work for the swapped-in
            // control.
            if (res.IsSuccess && CurrentPage == CurrentPageURL.PlanTracking)
            {
                // Only set up the AssignmentReview grid since it depends on the product family 
                // It will receive this information to be set up 
                res += SetAssignmentReviewGridBinding();

                // Set the access of all of the grid control
                res = SetAccess();
            }

            return res;
        }

        public virtual Result ResetPlanTracking(Object key)
        {
            // Points an already open applet at another application without initialising it again.
            // The collections must already be registered by InitViewEx, because this method does
            // not add them; if they are missing, ReloadPlanTracking only shows a message.
            Result res = Result.Success;

            if (key is Int32)
            {
                IApplication appBiz = NewComponent<IApplication>();
                if (appBiz != null)
                {
                    appBiz.ApplicationKey = Converter.CastToInt(key);
                    res = appBiz.LoadByKey();
                    if (res.IsSuccess)
                    {
                        ApKey = appBiz.ApplicationKey;
                        CDRKey = appBiz.CDRProductFamilyApplicationKey;
                        ProductFamily = appBiz.CDRProductFamily;

                        // The order is significant. ReloadPlanTracking refreshes the grids and
                        // calls OnSelectGrid with the previous application's flags. SetAccess then
                        // recomputes the flags for the new type and status, and
                        // OnPlanCopyClearClicked sends the link states again using them.
                        res = ReloadPlanTracking();
                        res += SetAccess();
                        res += OnPlanCopyClearClicked();
                    }
                }
            }
            else
            {
                // A key that is not a boxed Int32 shows this message. The message result becomes
                // the return value, and the cached keys keep their old values.
                res = OpenMessageBox("Invalid Review Key");
            }
            return res;
        }

        public Result ReloadPlanTracking()
        {
            // Loads both collections for ApKey and refreshes the two grids. Adds, updates, deletes
            // and child applet closes all end here, so this is where the page catches up with the
            // database.
            Result res = Result.Success;

            // Filter path from a plan copy to its application key. With ApKey 42, the copies whose
            // Application.ApplicationKey is 42 load first. The reviews then load through
            // PlanCopyReview.PlanCopy.Application.ApplicationKey equal to 42, which are the
            // reviews of those same copies.
            string strPlanCopyReviewCollectionSort = "PlanCopy.Application.ApplicationKey";
            string strSortReview = "PlanCopyReview." + strPlanCopyReviewCollectionSort;
            string strClientBizAssembly = "CDR";

            DBOperativeCollection Sort = new DBOperativeCollection();
            
            // The review collection is loaded only when the copy load succeeds, so a failure there
            // leaves the previous review rows in memory.
            IPlanCopyCollection planCopyCollection = (IPlanCopyCollection)CompList.GetByID(m_PlanCopyCollection);
            if (planCopyCollection != null)
            {
                Sort.Add(new IDOperativeByCommonID(strClientBizAssembly, strPlanCopyReviewCollectionSort, ComparisonOperator.Equal, ApKey));
                res = planCopyCollection.Load(Sort);
                if (res.IsSuccess)
                {
                    IPlanCopyReviewCollection planCopyReviewCollection = (IPlanCopyReviewCollection)CompList.GetByID(m_PlanCopyReviewCollection);
                    if (planCopyReviewCollection != null)
                    {
                        // The same operative collection is reused, so it is cleared first;
                        // otherwise the copy filter would be sent together with the review filter.
                        Sort.Clear();
                        Sort.Add(new IDOperativeByCommonID(strClientBizAssembly, strSortReview, ComparisonOperator.Equal, ApKey));
                        res = planCopyReviewCollection.Load(Sort);
                        if (res.IsSuccess)
                        {
                            // Grid states are found by a fragment of their name. A missing grid is
                            // skipped, which leaves the data loaded but that view not refreshed.
                            GridState gridStateAssignmentGrid = (GridState)GetControlValueContaining("gAssignment");
                            if (gridStateAssignmentGrid != null)
                            {
                                res += gridStateAssignmentGrid.Refresh(true);
                            }

                            GridState gridStatePlanCopy = (GridState)GetControlValueContaining("gPlanCopy");
                            if (gridStatePlanCopy != null)
                            {
                                res += gridStatePlanCopy.Refresh(true);
                                // The selection is cleared after the refresh, and OnSelectGrid
                                // runs only if the refreshes succeeded, so the command links are
                                // recomputed for the reloaded rows.
                                gridStatePlanCopy.ClearSelections();
                                if (res.IsSuccess)
                                {
                                    res = OnSelectGrid();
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
            return res;
        }

        /// <summary>
        /// Set the access of the user control
        /// </summary>
        /// <returns>result object</returns>
        private Result SetAccess()
        {
            // Every access decision comes from two facts: the application type name and the status
            // code, both read from the family application loaded by CDRKey. The results set grid
            // visibility now and are stored as flags that OnSelectGrid reads on later requests.
            Result res = Result.Success;

            string strModuleName = "";
            string strApplicationTypeName = "";
            string strApplicationMoniker = "";
            string strViewApplicationMoniker = "";
            string strBaseStatus = "";
            string strApplicationType = "";
            // Each family case loads its own business object by CDRKey. Only the interface, its
            // key property and the status property read differ between the cases.
            switch (ProductFamily)
            {
                case CDRProductFamily.Building:
                    strModuleName = "Building";
                    strApplicationTypeName = "Application Types";
                    strApplicationMoniker = m_Application;
                    strViewApplicationMoniker = "View Application";
                    
                    IBuildingApplication buildingApplicationBiz = NewComponent<IBuildingApplication>();
                    if (buildingApplicationBiz != null)
                    {
                        buildingApplicationBiz.BuildingApplicationKey = CDRKey;
                        res = buildingApplicationBiz.LoadByKey();
                        // A missing record shows a message and leaves the type and status empty. A
                        // failed load leaves res unsuccessful, so the whole access block below is
                        // skipped.
                        if (res.IsSuccess && !res.IsNoDataFound)
                        {
                            strApplicationType = buildingApplicationBiz.ApplicationType.ApplicationType;
                            strBaseStatus = buildingApplicationBiz.BuildingApplicationStatus.Code;
                        }
                        else if (res.IsNoDataFound)
                        {
                            OpenMessageBox("Cannot load application by specified application key");
                        }
                    }
                    else
                    {
                        OpenMessageBox("Cannot create BuildingApplication business object");
                    }
                    break;
                case CDRProductFamily.Project:
                    strModuleName = "Project";
                    strApplicationTypeName = "Application Types";
                    strApplicationMoniker = m_Application;
                    strViewApplicationMoniker = "View Application";
                    
                    IProjectApplication projectApplicationBiz = NewComponent<IProjectApplication>();
                    if (projectApplicationBiz != null)
                    {
                        projectApplicationBiz.ProjectApplicationKey = CDRKey;
                        res = projectApplicationBiz.LoadByKey();
                        if (res.IsSuccess && !res.IsNoDataFound)
                        {
                            strApplicationType = projectApplicationBiz.ApplicationType.ApplicationType;
                            strBaseStatus = projectApplicationBiz.ProjectApplicationStatus.Code;
                        }
                        else if (res.IsNoDataFound)
                        {
                            OpenMessageBox("Cannot load application by specified application key");
                        }
                    }
                    else
                    {
                        OpenMessageBox("Cannot create ProjectApplication business object");
                    }
                    break;
                case CDRProductFamily.Planning:
                    strModuleName = "Planning";
                    strApplicationTypeName = "Application Types";
                    strApplicationMoniker = m_Application;
                    strViewApplicationMoniker = "View Application";
                    
                    IPlanningApplication planningApplicationBiz = NewComponent<IPlanningApplication>();
                    if (planningApplicationBiz != null)
                    {
                        planningApplicationBiz.PlanningApplicationKey = CDRKey;
                        res = planningApplicationBiz.LoadByKey();
                        if (res.IsSuccess && !res.IsNoDataFound)
                        {
                            strApplicationType = planningApplicationBiz.ApplicationType.ApplicationType;
                            strBaseStatus = planningApplicationBiz.PlanApplicationStatus.Code;
                        }
                        else if (res.IsNoDataFound)
                        {
                            OpenMessageBox("Cannot load application by specified application key");
                        }
                    }
                    else
                    {
                        OpenMessageBox("Cannot create PlanningApplication business object");
                    }
                    break;
                case CDRProductFamily.Use:
                    strModuleName = "Use";
                    strApplicationTypeName = "Application Types";
                    strApplicationMoniker = m_Application;
                    strViewApplicationMoniker = "View Application";
                    
                    IUseApplication useApplicationBiz = NewComponent<IUseApplication>();
                    if (useApplicationBiz != null)
                    {
                        useApplicationBiz.UseApplicationKey = CDRKey;
                        res = useApplicationBiz.LoadByKey();
                        if (res.IsSuccess && !res.IsNoDataFound)
                        {
                            strApplicationType = useApplicationBiz.ApplicationType.ApplicationType;
                            strBaseStatus = useApplicationBiz.UseApplicationStatus.Code;
                        }
                        else if (res.IsNoDataFound)
                        {
                            OpenMessageBox("Cannot load application by specified application key");
                        }
                    }
                    else
                    {
                        OpenMessageBox("Cannot create UseApplication business object");
                    }
                    break;
                // A family with no case leaves the type and status empty, so both grids end up
                // hidden below.
                default:
                    break;
            }

            // NoDataFound still counts as success here, so a missing record reaches this block
            // with empty strings and ends with both grids hidden.
            if (res.IsSuccess)
            {
                // All grid permissions start false and are raised only inside the type and status
                // check, so any missing piece hides the grids.
                bool bPlanCopyMain = false;
                bool bAssignment = false;

                bool bPlanCopyMainAdd = false;
                bool bPlanCopyMainDelete = false;
                bool bPlanCopyMainLogHistory = false;
                
                bool bAssignmentAdd = false;
                bool bAssignmentDelete = false;
                bool bAssignmentUpdate = false;

                // Both values must be non-blank. Otherwise none of the Has...Access flags below is
                // rewritten, and each keeps whatever state already holds.
                if (strApplicationType.Trim() != "" && strBaseStatus.Trim() != "")
                {                    
                    // Each right needs two grants: one on the type path and one on the status
                    // path, where the status path ends in Status and the code. For example, a user
                    // granted Plan Copy for type T but not for status S sees no plan copy grid
                    // while the application is in status S.
                    bPlanCopyMain = CurrentUser.HasAccess("CDR", strModuleName, strApplicationTypeName, strApplicationType, strApplicationMoniker, strViewApplicationMoniker, "View Plan Copy", "Plan Copy", "Plan Copy")                        
                                   && CurrentUser.HasAccess("CDR", strModuleName, "Status Codes", strApplicationMoniker, strViewApplicationMoniker, "View Plan Copy", "Plan Copy", "View", "Status", strBaseStatus);
                    
                    bAssignment = CurrentUser.HasAccess("CDR", strModuleName, strApplicationTypeName, strApplicationType, strApplicationMoniker, strViewApplicationMoniker, "View Plan Copy", "Assigned Reviews", "Assigned Reviews")
                                   && CurrentUser.HasAccess("CDR", strModuleName, "Status Codes", strApplicationMoniker, strViewApplicationMoniker, "View Plan Copy", "Assigned Reviews", "View", "Status", strBaseStatus);

                    // Add, delete and log rights are checked only when viewing is allowed; without
                    // view rights they stay false.
                    if (bPlanCopyMain)
                    {
                        bPlanCopyMainAdd = CurrentUser.HasAccess("CDR", strModuleName, strApplicationTypeName, strApplicationType, strApplicationMoniker, strViewApplicationMoniker, "View Plan Copy", "Plan Copy", "Add")
                                            && CurrentUser.HasAccess("CDR", strModuleName, "Status Codes", strApplicationMoniker, strViewApplicationMoniker, "View Plan Copy", "Plan Copy", "Add", "Status", strBaseStatus);
                        bPlanCopyMainDelete = CurrentUser.HasAccess("CDR", strModuleName, strApplicationTypeName, strApplicationType, strApplicationMoniker, strViewApplicationMoniker, "View Plan Copy", "Plan Copy", "Delete")
                                              && CurrentUser.HasAccess("CDR", strModuleName, "Status Codes", strApplicationMoniker, strViewApplicationMoniker, "View Plan Copy", "Plan Copy", "Delete", "Status", strBaseStatus);
                        // The log right sits one level deeper, under Plan Copy Log, on both the
                        // type path and the status path.
                        bPlanCopyMainLogHistory = CurrentUser.HasAccess("CDR", strModuleName, strApplicationTypeName, strApplicationType, strApplicationMoniker, strViewApplicationMoniker, "View Plan Copy", "Plan Copy", "Plan Copy Log", "Plan Copy Log")
                                                  && CurrentUser.HasAccess("CDR", strModuleName, "Status Codes", strApplicationMoniker, strViewApplicationMoniker, "View Plan Copy", "Plan Copy", "Plan Copy Log", "View", "Status", strBaseStatus);
                    }

                    if (bAssignment)
                    {
                        bAssignmentAdd = CurrentUser.HasAccess("CDR", strModuleName, strApplicationTypeName, strApplicationType, strApplicationMoniker, strViewApplicationMoniker, "View Plan Copy", "Assigned Reviews", "Add")
                                        && CurrentUser.HasAccess("CDR", strModuleName, "Status Codes", strApplicationMoniker, strViewApplicationMoniker, "View Plan Copy", "Assigned Reviews", "Add", "Status", strBaseStatus);
                        bAssignmentDelete = CurrentUser.HasAccess("CDR", strModuleName, strApplicationTypeName, strApplicationType, strApplicationMoniker, strViewApplicationMoniker, "View Plan Copy", "Assigned Reviews", "Delete")
                                            && CurrentUser.HasAccess("CDR", strModuleName, "Status Codes", strApplicationMoniker, strViewApplicationMoniker, "View Plan Copy", "Assigned Reviews", "Delete", "Status", strBaseStatus);
                        bAssignmentUpdate = CurrentUser.HasAccess("CDR", strModuleName, strApplicationTypeName, strApplicationType, strApplicationMoniker, strViewApplicationMoniker, "View Plan Copy", "Assigned Reviews", "Update")
                                            && CurrentUser.HasAccess("CDR", strModuleName, "Status Codes", strApplicationMoniker, strViewApplicationMoniker, "View Plan Copy", "Assigned Reviews", "Update", "Status", strBaseStatus);
                    }
                    // The action flags are computed whether or not the grids are visible. Their
                    // status paths go straight from the feature name to Status and the code, with
                    // no action segment between them.
                    HasEditCopyAccess = CurrentUser.HasAccess("CDR", strModuleName, strApplicationTypeName, strApplicationType, strApplicationMoniker, strViewApplicationMoniker, "View Plan Copy", "Change Copy Information", "Change Copy Information")
                                        && CurrentUser.HasAccess("CDR", strModuleName, "Status Codes", strApplicationMoniker, strViewApplicationMoniker, "View Plan Copy", "Change Copy Information", "Status", strBaseStatus);

                    HasApplicantInAccess = CurrentUser.HasAccess("CDR", strModuleName, strApplicationTypeName, strApplicationType, strApplicationMoniker, strViewApplicationMoniker, "View Plan Copy", "Applicant Check In", "Applicant Check In")
                                            && CurrentUser.HasAccess("CDR", strModuleName, "Status Codes", strApplicationMoniker, strViewApplicationMoniker, "View Plan Copy", "Applicant Check In", "Status", strBaseStatus);
                    HasApplicantOutAccess = CurrentUser.HasAccess("CDR", strModuleName, strApplicationTypeName, strApplicationType, strApplicationMoniker, strViewApplicationMoniker, "View Plan Copy", "Applicant Check Out", "Applicant Check Out")
                                            && CurrentUser.HasAccess("CDR", strModuleName, "Status Codes", strApplicationMoniker, strViewApplicationMoniker, "View Plan Copy", "Applicant Check Out", "Status", strBaseStatus);
                    HasApplicantChangeAccess = CurrentUser.HasAccess("CDR", strModuleName, strApplicationTypeName, strApplicationType, strApplicationMoniker, strViewApplicationMoniker, "View Plan Copy", "Applicant Change", "Applicant Change")
                                            && CurrentUser.HasAccess("CDR", strModuleName, "Status Codes", strApplicationMoniker, strViewApplicationMoniker, "View Plan Copy", "Applicant Change", "Status", strBaseStatus);
                    HasOutsourceInAccess = CurrentUser.HasAccess("CDR", strModuleName, strApplicationTypeName, strApplicationType, strApplicationMoniker, strViewApplicationMoniker, "View Plan Copy", "Outsource Check In", "Outsource Check In")
                                            && CurrentUser.HasAccess("CDR", strModuleName, "Status Codes", strApplicationMoniker, strViewApplicationMoniker, "View Plan Copy", "Outsource Check In", "Status", strBaseStatus);
                    HasOutsourceOutAccess = CurrentUser.HasAccess("CDR", strModuleName, strApplicationTypeName, strApplicationType, strApplicationMoniker, strViewApplicationMoniker, "View Plan Copy", "Outsource Check Out", "Outsource Check Out")
                                            && CurrentUser.HasAccess("CDR", strModuleName, "Status Codes", strApplicationMoniker, strViewApplicationMoniker, "View Plan Copy", "Outsource Check Out", "Status", strBaseStatus);
                    HasOutsourceChangeAccess = CurrentUser.HasAccess("CDR", strModuleName, strApplicationTypeName, strApplicationType, strApplicationMoniker, strViewApplicationMoniker, "View Plan Copy", "Outsource Change", "Outsource Change")
                                            && CurrentUser.HasAccess("CDR", strModuleName, "Status Codes", strApplicationMoniker, strViewApplicationMoniker, "View Plan Copy", "Outsource Change", "Status", strBaseStatus);
                    HasReviewerInAccess = CurrentUser.HasAccess("CDR", strModuleName, strApplicationTypeName, strApplicationType, strApplicationMoniker, strViewApplicationMoniker, "View Plan Copy", "Reviewer Check In", "Reviewer Check In")
                                            && CurrentUser.HasAccess("CDR", strModuleName, "Status Codes", strApplicationMoniker, strViewApplicationMoniker, "View Plan Copy", "Reviewer Check In", "Status", strBaseStatus);
                    HasReviewerOutAccess = CurrentUser.HasAccess("CDR", strModuleName, strApplicationTypeName, strApplicationType, strApplicationMoniker, strViewApplicationMoniker, "View Plan Copy", "Reviewer Check Out", "Reviewer Check Out")
                                            && CurrentUser.HasAccess("CDR", strModuleName, "Status Codes", strApplicationMoniker, strViewApplicationMoniker, "View Plan Copy", "Reviewer Check Out", "Status", strBaseStatus);
                    HasReviewerChangeAccess = CurrentUser.HasAccess("CDR", strModuleName, strApplicationTypeName, strApplicationType, strApplicationMoniker, strViewApplicationMoniker, "View Plan Copy", "Reviewer Change", "Reviewer Change")
                                            && CurrentUser.HasAccess("CDR", strModuleName, "Status Codes", strApplicationMoniker, strViewApplicationMoniker, "View Plan Copy", "Reviewer Change", "Status", strBaseStatus);                
                }
                    
                // Controls are found by decorated name, and a control that is not found is skipped
                // without an error.
                Grid gMain = FindControl(GetDecoratedName("gPlanCopy")) as Grid;
                if (gMain != null)
                {
                    gMain.Visible = bPlanCopyMain;
                    if (bPlanCopyMain)
                    {
                        gMain.CanAdd = bPlanCopyMainAdd;
                        gMain.CanDelete = bPlanCopyMainDelete;
                        // Plan copy rows are not edited inline here; their details change through
                        // PlanCopyEditApplet, which OnEditCopies opens.
                        gMain.CanEdit = false;
                        
                        // Without the log right, the column's zoom rule is left as it was before
                        // this call.
                        if (bPlanCopyMainLogHistory)
                        {
                            GridColumn gc = FindControl(GetDecoratedName("gcLogHistory")) as GridColumn;
                            if (gc != null)
                            {
                                // Names OnLogHistory as the zoom handler of the log column, and
                                // OnLogHistory opens the history applet for the zoomed key.
                                gc.ZoomRule = "OnLogHistory";
                            }
                        }
                    }
                }

                Grid gAssignment = FindControl(GetDecoratedName("gAssignment")) as Grid;
                if (gAssignment != null)
                {
                    // The assignment grid is shown only with its own view right. Its add, delete
                    // and inline edit rights come from the Assigned Reviews checks.
                    gAssignment.Visible = bAssignment;
                    if (bAssignment)
                    {
                        gAssignment.CanAdd = bAssignmentAdd;
                        gAssignment.CanDelete = bAssignmentDelete;
                        gAssignment.CanEdit = bAssignmentUpdate;
                    }
                }
                    
                GroupBox gbPlanTracking = FindControl(GetDecoratedName("gPlanTracking")) as GroupBox;
                if (gbPlanTracking != null)
                {
                    // The plan tracking group box follows the same view right as the plan copy
                    // grid.
                    gbPlanTracking.Visible = bPlanCopyMain;
                }

                GridColumn ddlAssignmentReviewer = FindControl(GetDecoratedName("gcAssignReviewer")) as GridColumn;
                if (ddlAssignmentReviewer != null)
                {
                    ddlAssignmentReviewer.Moniker = "Welririx.CDR.PlanCopyReview";
                }

                // The no-access control replaces the page only when a container id is known and
                // the plan copy view is denied. CurrentPage becomes NoAccess first, so InitialLoad
                // does no further grid setup for the swapped control.
                if (!string.IsNullOrEmpty(ParentUCCId) && !bPlanCopyMain)
                {
                    CurrentPage = CurrentPageURL.NoAccess;
                    res += SwapView(ParentUCCId, PagePath + "/PlanTrackingNoAccess.ascx");
                }
            }
            return res;
        }

        /// <summary>
        /// Set the binding and populate the values for the AssignmentReview Grid
        /// </summary>
        /// <returns></returns>
        private Result SetAssignmentReviewGridBinding()
        {
            // Writes the family's review name into the binding of four assignment columns, so the
            // same grid shows the reviews of whichever family the application belongs to.
            Result res = Result.Success;
            string strModuleBizName = "";
            switch (ProductFamily)
            {
                case CDRProductFamily.Building:
                    strModuleBizName = "BuildingReview";
                    break;
                case CDRProductFamily.Planning:
                    strModuleBizName = "PlanningReview";
                    break;
                case CDRProductFamily.Project:
                    strModuleBizName = "ProjectReview";
                    break;
                case CDRProductFamily.Use:
                    strModuleBizName = "UseReview";
                    break;
            }
            if (!String.IsNullOrEmpty(strModuleBizName))
            {
                // These are the columns whose Bind holds the {0} placeholder for the family review
                // name.
                string[] arrgcAssignReviewKey = new string[] { "gcAssignReviewKey", "gcAssignReviewType", "gcAssignReviewer", "gcReviewerFullName" };
                foreach (string s in arrgcAssignReviewKey)
                {
                    // The direct cast lets a missing control through as null, and the check below
                    // then skips it.
                    GridColumn gc = (GridColumn)FindControl(GetDecoratedName(s));
                    if (gc != null)
                    {
                        // Bind is used as a format string. For example, a Bind of
                        // PlanCopyReview.{0}.ReviewKey becomes
                        // PlanCopyReview.BuildingReview.ReviewKey for a building application.
                        // After the first call no {0} remains, so a repeat call leaves Bind
                        // unchanged.
                        gc.Bind = String.Format(gc.Bind, new object[] { strModuleBizName });
                    }
                }
            }
            else
            {
                // Only a message is shown; the method still returns Success.
                OpenMessageBox("Invalid Product Family");
            }
            return res;
        }
        
        /// <summary>
        /// Creates one link between a plan copy and a review after checking that the pair does not
        /// exist yet. PlanCopyKey and ReviewKey are database keys, not the copy number typed in the
        /// grid, and EmpID is the optional assignee.
        /// </summary>
        private Result AddAssignment(int PlanCopyKey, int ReviewKey, string EmpID)
        {
            Result res = Result.Success;
            switch (ProductFamily)
            {
                case CDRProductFamily.Building:
                    // Get the assignReview collection 
                    IPlanCopyReviewCollection assignReviewCollection = NewComponent<IPlanCopyReviewCollection>();
                    if (assignReviewCollection != null)
                    {
                        // The lookup filters on both keys, so it returns rows only when this exact
                        // copy is already linked to this review.
                        DBOperativeCollection Sort = new DBOperativeCollection();
                        Sort.Add((new IDOperativeByCommonID("CDR", "PlanCopyReview.BuildingReview.ReviewKey", ComparisonOperator.Equal, ReviewKey)));
                        Sort.Add((new IDOperativeByCommonID("CDR", "PlanCopyReview.PlanCopy.PlanCopyKey", ComparisonOperator.Equal, PlanCopyKey)));
                        res = assignReviewCollection.Load(Sort);
                        // No rows means no duplicate, so a new link may be created.
                        if (res.IsSuccess && res.IsNoDataFound)
                        {

                            // Create a new PlanCopyReview Object
                            IPlanCopyReview planCopyReviewHolder = NewComponent<IPlanCopyReview>();
                            if (planCopyReviewHolder != null)
                            {
                                // Set the process collection recursively so that the 
                                // child object will be process from the top object
                                planCopyReviewHolder.ProcessCollectionsRecursively = true;

                                // Set the values for all of the key that relate to the 
                                // link with other business object
                                planCopyReviewHolder.PlanCopy.PlanCopyKey = PlanCopyKey;

                                // The review is set through the family's own review property,
                                // which for a building application is BuildingReview.
                                planCopyReviewHolder.BuildingReview.ReviewKey = ReviewKey;

                                // A blank or whitespace employee id leaves the assignee unset.
                                // EmpID must not be null, because Trim is called on it.
                                if (EmpID.Trim() != "")
                                {
                                    planCopyReviewHolder.BuildingReview.AssignedTo.EmployeeID = EmpID;
                                }

                                // Save the review copy that you have created
                                res = planCopyReviewHolder.Add();
                            }
                            else
                            {
                                OpenMessageBox("Cannot create PlanCopyReview Object");
                                res += new Result(0, ResultSeverity.Error, "Cannot create PlanCopyReview Object");
                            }
                        }
                        else if (!res.IsNoDataFound)
                        {
                            // An existing link is reported on the copy number cell of the
                            // assignment grid. The appended Error result makes the Severity check
                            // in AddGridRows stop before AcceptEdits.
                            res = this.SetValidationMessage(GetDecoratedName("gAssignment") + "!gcRevCopyNo", "Assignment already exist");
                            res += new Result(0, ResultSeverity.Error, "Assignment already exist");
                        }

                    }
                    else
                    {
                        OpenMessageBox("Cannot create PlanCopyReview Object");
                        // The message box is paired with an Error result, so callers that test
                        // Severity treat the missing collection as a failure.
                        res += new Result(0, ResultSeverity.Error, "Cannot create PlanCopyReview Object");
                    }
                    break;
                // Same flow as the building case with PlanningReview. It reuses the
                // assignReviewCollection variable declared there, because a local declared in one
                // switch section is in scope for the whole switch block.
                case CDRProductFamily.Planning:
                    // Get the assignReview collection 
                    assignReviewCollection = NewComponent<IPlanCopyReviewCollection>();
                    if (assignReviewCollection != null)
                    {
                        DBOperativeCollection Sort = new DBOperativeCollection();
                        Sort.Add((new IDOperativeByCommonID("CDR", "PlanCopyReview.PlanningReview.ReviewKey", ComparisonOperator.Equal, ReviewKey)));
                        Sort.Add((new IDOperativeByCommonID("CDR", "PlanCopyReview.PlanCopy.PlanCopyKey", ComparisonOperator.Equal, PlanCopyKey)));
                        res = assignReviewCollection.Load(Sort);
                        if (res.IsSuccess && res.IsNoDataFound)
                        {

                            // Create a new PlanCopyReview Object
                            IPlanCopyReview planCopyReviewHolder = NewComponent<IPlanCopyReview>();
                            if (planCopyReviewHolder != null)
                            {
                                // Set the process collection recursively so that the 
                                // child object will be process from the top object
                                planCopyReviewHolder.ProcessCollectionsRecursively = true;

                                // Set the values for all of the key that relate to the 
                                // link with other business object
                                planCopyReviewHolder.PlanCopy.PlanCopyKey = PlanCopyKey;

                                planCopyReviewHolder.PlanningReview.ReviewKey = ReviewKey;

                                if (EmpID.Trim() != "")
                                {
                                    planCopyReviewHolder.PlanningReview.AssignedTo.EmployeeID = EmpID;
                                }

                                // Save the review copy that you have created
                                res = planCopyReviewHolder.Add();
                            }
                            else
                            {
                                OpenMessageBox("Cannot create PlanCopyReview Object");
                                res += new Result(0, ResultSeverity.Error, "Cannot create PlanCopyReview Object");
                            }
                        }
                        else if (!res.IsNoDataFound)
                        {
                            res = this.SetValidationMessage(GetDecoratedName("gAssignment") + "!gcRevCopyNo", "Assignment already exist");
                            res += new Result(0, ResultSeverity.Error, "Assignment already exist");
                        }

                    }
                    else
                    {
                        OpenMessageBox("Cannot create PlanCopyReview Object");
                        res += new Result(0, ResultSeverity.Error, "Cannot create PlanCopyReview Object");
                    }
                    break;

                // Same flow as the building case with ProjectReview in the filter path and on the
                // new link.
                case CDRProductFamily.Project:
                    // Get the assignReview collection 
                    assignReviewCollection = NewComponent<IPlanCopyReviewCollection>();
                    if (assignReviewCollection != null)
                    {
                        DBOperativeCollection Sort = new DBOperativeCollection();
                        Sort.Add(new IDOperativeByCommonID("CDR", "PlanCopyReview.ProjectReview.ReviewKey", ComparisonOperator.Equal, ReviewKey));
                        Sort.Add(new IDOperativeByCommonID("CDR", "PlanCopyReview.PlanCopy.PlanCopyKey", ComparisonOperator.Equal, PlanCopyKey));
                        res = assignReviewCollection.Load(Sort);
                        if (res.IsSuccess && res.IsNoDataFound)
                        {

                            // Create a new PlanCopyReview Object
                            IPlanCopyReview planCopyReviewHolder = NewComponent<IPlanCopyReview>();

                            if (planCopyReviewHolder != null)
                            {
                                // Set the process collection recursively so that the 
                                // child object will be process from the top object
                                planCopyReviewHolder.ProcessCollectionsRecursively = true;

                                // Set the values for all of the key that relate to the 
                                // link with other business object
                                planCopyReviewHolder.PlanCopy.PlanCopyKey = PlanCopyKey;

                                planCopyReviewHolder.ProjectReview.ReviewKey = ReviewKey;

                                if (EmpID.Trim() != "")
                                {
                                    planCopyReviewHolder.ProjectReview.AssignedTo.EmployeeID = EmpID;
                                }

                                // Save the review copy that you have created
                                res = planCopyReviewHolder.Add();
                            }
                            else
                            {
                                OpenMessageBox("Cannot create PlanCopyReview Object");
                                res += new Result(0, ResultSeverity.Error, "Cannot create PlanCopyReview Object");
                            }
                        }
                        else if (!res.IsNoDataFound)
                        {
                            res = this.SetValidationMessage(GetDecoratedName("gAssignment") + "!gcRevCopyNo", "Assignment already exist");
                            res += new Result(0, ResultSeverity.Error, "Assignment already exist");
                        }

                    }
                    else
                    {
                        OpenMessageBox("Cannot create PlanCopyReview Object");
                        res += new Result(0, ResultSeverity.Error, "Cannot create PlanCopyReview Object");
                    }
                    break;

                // Same flow as the building case with UseReview in the filter path and on the new
                // link.
                case CDRProductFamily.Use:
                    // Get the assignReview collection 
                    assignReviewCollection = NewComponent<IPlanCopyReviewCollection>();
                    if (assignReviewCollection != null)
                    {
                        DBOperativeCollection Sort = new DBOperativeCollection();
                        Sort.Add(new IDOperativeByCommonID("CDR", "PlanCopyReview.UseReview.ReviewKey", ComparisonOperator.Equal, ReviewKey));
                        Sort.Add(new IDOperativeByCommonID("CDR", "PlanCopyReview.PlanCopy.PlanCopyKey", ComparisonOperator.Equal, PlanCopyKey));
                        res = assignReviewCollection.Load(Sort);
                        if (res.IsSuccess && res.IsNoDataFound)
                        {
                            // Create a new PlanCopyReview Object
                            IPlanCopyReview planCopyReviewHolder = NewComponent<IPlanCopyReview>();
                            if (planCopyReviewHolder != null)
                            {
                                // Set the process collection recursively so that the 
                                // child object will be process from the top object
                                planCopyReviewHolder.ProcessCollectionsRecursively = true;

                                // Set the values for all of the key that relate to the 
                                // link with other business object
                                planCopyReviewHolder.PlanCopy.PlanCopyKey = PlanCopyKey;

                                planCopyReviewHolder.UseReview.ReviewKey = ReviewKey;

                                if (EmpID.Trim() != "")
                                {
                                    planCopyReviewHolder.UseReview.AssignedTo.EmployeeID = EmpID;
                                }

                                // Save the review copy that you have created
                                res = planCopyReviewHolder.Add();
                            }
                            else
                            {
                                OpenMessageBox("Cannot create PlanCopyReview Object");
                                res += new Result(0, ResultSeverity.Error, "Cannot create PlanCopyReview Object");
                            }
                        }
                        else if (!res.IsNoDataFound)
                        {
                            res = this.SetValidationMessage(GetDecoratedName("gAssignment") + "!gcRevCopyNo", "Assignment already exist");
                            res += new Result(0, ResultSeverity.Error, "Assignment already exist");
                        }

                    }
                    else
                    {
                        OpenMessageBox("Cannot create PlanCopyReview Object");
                        res += new Result(0, ResultSeverity.Error, "Cannot create PlanCopyReview Object");
                    }
                    break;
            }
            return res;
        }
        
        /// <summary>
        /// Rewrites an existing link, identified by PlanCopyReviewKey, to point at the given copy,
        /// review and assignee. It applies the same duplicate rule as AddAssignment, but lets the
        /// link keep its own pair.
        /// </summary>
        private Result UpdateAssignment(int PlanCopyReviewKey, int PlanCopyKey, int ReviewKey, string EmpID)
        {
            Result res = Result.Success;

            switch (ProductFamily)
            {
                case CDRProductFamily.Building:
                    // Create a new PlanCopyReview Object and
                    // set the key of that it's trying to get
                    IPlanCopyReview accessPlanCopyReview = NewComponent<IPlanCopyReview>();
                    if (accessPlanCopyReview != null)
                    {
                        accessPlanCopyReview.PlanCopyReviewKey = PlanCopyReviewKey;
                        // The link is loaded first so that its current copy and review keys are
                        // known for the duplicate test.
                        res = accessPlanCopyReview.LoadByKey();
                        if (res.IsSuccess)
                        {
                            if (!res.IsNoDataFound)
                            {
                                // Get the assignReview collection 
                                IPlanCopyReviewCollection assignReviewCollection = NewComponent<IPlanCopyReviewCollection>();
                                if (assignReviewCollection != null)
                                {
                                    DBOperativeCollection Sort = new DBOperativeCollection();
                                    Sort.Add(new IDOperativeByCommonID("CDR", "PlanCopyReview.BuildingReview.ReviewKey", ComparisonOperator.Equal, ReviewKey));
                                    Sort.Add(new IDOperativeByCommonID("CDR", "PlanCopyReview.PlanCopy.PlanCopyKey", ComparisonOperator.Equal, PlanCopyKey));
                                    res = assignReviewCollection.Load(Sort);
                                    // The change is allowed when no link has the new pair, or when
                                    // the new pair equals the loaded link's own pair. Example:
                                    // link 10 joins copy 5 and review 7. Changing only the
                                    // assignee finds link 10 itself, and the second clause lets it
                                    // through. Moving it to review 8 while copy 5 is already
                                    // linked to review 8 is refused.
                                    if ((res.IsSuccess && res.IsNoDataFound) ||
                                        (res.IsSuccess && PlanCopyKey == accessPlanCopyReview.PlanCopy.PlanCopyKey && ReviewKey == accessPlanCopyReview.BuildingReview.ReviewKey))
                                    {

                                        // Do the updating seen as there is no matching record in the database
                                        accessPlanCopyReview.PlanCopy.PlanCopyKey = PlanCopyKey;
                                        accessPlanCopyReview.BuildingReview.ReviewKey = ReviewKey;
                                        if (EmpID.Trim() != "")
                                        {
                                            accessPlanCopyReview.BuildingReview.AssignedTo.EmployeeID = EmpID;
                                        }
                                        res = accessPlanCopyReview.Update();
                                    }
                                    else if (!res.IsNoDataFound)
                                    {
                                        // A conflicting pair is reported on the copy number cell,
                                        // and the appended Error result stops UpdateGridRows
                                        // before AcceptEdits.
                                        res = this.SetValidationMessage(GetDecoratedName("gAssignment") + "!gcRevCopyNo", "Assignment already exist");
                                        res += new Result(0, ResultSeverity.Error, "Assignment already exist");
                                    }

                                }
                                else
                                {
                                    OpenMessageBox("Cannot create PlanCopyReview Object");
                                    res += new Result(0, ResultSeverity.Error, "Cannot create PlanCopyReview Object");
                                }
                            }
                            else
                            {
                                // A key that loads no record is reported both as a message and as
                                // an Error result.
                                OpenMessageBox("Invalid PlanCopyReview Key");
                                res += new Result(0, ResultSeverity.Error, "Invalid PlanCopyReview Key");
                            }
                        }
                    }
                    else
                    {
                        OpenMessageBox("Cannot create PlanCopyReview Object");
                        res += new Result(0, ResultSeverity.Error, "Cannot create PlanCopyReview Object");
                    }
                    break;

                // Same as the building case with PlanningReview. accessPlanCopyReview is the
                // variable declared in the building section.
                case CDRProductFamily.Planning:
                    // Create a new PlanCopyReview Object and
                    // set the key of that it's trying to get
                    accessPlanCopyReview = NewComponent<IPlanCopyReview>();
                    if (accessPlanCopyReview != null)
                    {
                        accessPlanCopyReview.PlanCopyReviewKey = PlanCopyReviewKey;
                        res = accessPlanCopyReview.LoadByKey();
                        if (res.IsSuccess)
                        {
                            if (!res.IsNoDataFound)
                            {
                                // Get the assignReview collection 
                                IPlanCopyReviewCollection assignReviewCollection = NewComponent<IPlanCopyReviewCollection>();
                                if (assignReviewCollection != null)
                                {
                                    DBOperativeCollection Sort = new DBOperativeCollection();
                                    Sort.Add(new IDOperativeByCommonID("CDR", "PlanCopyReview.PlanningReview.ReviewKey", ComparisonOperator.Equal, ReviewKey));
                                    Sort.Add(new IDOperativeByCommonID("CDR", "PlanCopyReview.PlanCopy.PlanCopyKey", ComparisonOperator.Equal, PlanCopyKey));
                                    res = assignReviewCollection.Load(Sort);
                                    if ((res.IsSuccess && res.IsNoDataFound) ||
                                        (res.IsSuccess && PlanCopyKey == accessPlanCopyReview.PlanCopy.PlanCopyKey && ReviewKey == accessPlanCopyReview.PlanningReview.ReviewKey))
                                    {

                                        // Do the updating seen as there is no matching record in the database
                                        accessPlanCopyReview.PlanCopy.PlanCopyKey = PlanCopyKey;
                                        accessPlanCopyReview.PlanningReview.ReviewKey = ReviewKey;
                                        if (EmpID.Trim() != "")
                                        {
                                            accessPlanCopyReview.PlanningReview.AssignedTo.EmployeeID = EmpID;
                                        }
                                        res = accessPlanCopyReview.Update();
                                    }
                                    else if (!res.IsNoDataFound)
                                    {
                                        res = this.SetValidationMessage(GetDecoratedName("gAssignment") + "!gcRevCopyNo", "Assignment already exist");
                                        res += new Result(0, ResultSeverity.Error, "Assignment already exist");
                                    }

                                }
                                else
                                {
                                    OpenMessageBox("Cannot create PlanCopyReview Object");
                                    res += new Result(0, ResultSeverity.Error, "Cannot create PlanCopyReview Object");
                                }
                            }
                            else
                            {
                                OpenMessageBox("Invalid PlanCopyReview Key");
                                res += new Result(0, ResultSeverity.Error, "Invalid PlanCopyReview Key");
                            }
                        }
                    }
                    else
                    {
                        OpenMessageBox("Cannot create PlanCopyReview Object");
                        res += new Result(0, ResultSeverity.Error, "Cannot create PlanCopyReview Object");
                    }
                    break;

                // Same as the building case with ProjectReview on the filter path and on the
                // loaded link.
                case CDRProductFamily.Project:
                    // Create a new PlanCopyReview Object and
                    // set the key of that it's trying to get
                    accessPlanCopyReview = NewComponent<IPlanCopyReview>();
                    if (accessPlanCopyReview != null)
                    {
                        accessPlanCopyReview.PlanCopyReviewKey = PlanCopyReviewKey;
                        res = accessPlanCopyReview.LoadByKey();
                        if (res.IsSuccess)
                        {
                            if (!res.IsNoDataFound)
                            {
                                // Get the assignReview collection 
                                IPlanCopyReviewCollection assignReviewCollection = NewComponent<IPlanCopyReviewCollection>();
                                if (assignReviewCollection != null)
                                {
                                    DBOperativeCollection Sort = new DBOperativeCollection();
                                    Sort.Add(new IDOperativeByCommonID("CDR", "PlanCopyReview.ProjectReview.ReviewKey", ComparisonOperator.Equal, ReviewKey));
                                    Sort.Add(new IDOperativeByCommonID("CDR", "PlanCopyReview.PlanCopy.PlanCopyKey", ComparisonOperator.Equal, PlanCopyKey));
                                    res = assignReviewCollection.Load(Sort);
                                    if ((res.IsSuccess && res.IsNoDataFound) ||
                                        (res.IsSuccess && PlanCopyKey == accessPlanCopyReview.PlanCopy.PlanCopyKey && ReviewKey == accessPlanCopyReview.ProjectReview.ReviewKey))
                                    {

                                        // Do the updating seen as there is no matching record in the database
                                        accessPlanCopyReview.PlanCopy.PlanCopyKey = PlanCopyKey;
                                        accessPlanCopyReview.ProjectReview.ReviewKey = ReviewKey;
                                        if (EmpID.Trim() != "")
                                        {
                                            accessPlanCopyReview.ProjectReview.AssignedTo.EmployeeID = EmpID;
                                        }
                                        res = accessPlanCopyReview.Update();
                                    }
                                    else if (!res.IsNoDataFound)
                                    {
                                        res = this.SetValidationMessage(GetDecoratedName("gAssignment") + "!gcRevCopyNo", "Assignment already exist");
                                        res += new Result(0, ResultSeverity.Error, "Assignment already exist");
                                    }

                                }
                                else
                                {
                                    OpenMessageBox("Cannot create PlanCopyReview Object");
                                    res += new Result(0, ResultSeverity.Error, "Cannot create PlanCopyReview Object");
                                }
                            }
                            else
                            {
                                OpenMessageBox("Invalid PlanCopyReview Key");
                                res += new Result(0, ResultSeverity.Error, "Invalid PlanCopyReview Key");
                            }
                        }
                    }
                    else
                    {
                        OpenMessageBox("Cannot create PlanCopyReview Object");
                        res += new Result(0, ResultSeverity.Error, "Cannot create PlanCopyReview Object");
                    }
                    break;

                // Same as the building case with UseReview on the filter path and on the loaded
                // link.
                case CDRProductFamily.Use:
                    // Create a new PlanCopyReview Object and
                    // set the key of that it's trying to get
                    accessPlanCopyReview = NewComponent<IPlanCopyReview>();
                    if (accessPlanCopyReview != null)
                    {
                        accessPlanCopyReview.PlanCopyReviewKey = PlanCopyReviewKey;
                        res = accessPlanCopyReview.LoadByKey();
                        if (res.IsSuccess)
                        {
                            if (!res.IsNoDataFound)
                            {
                                // Get the assignReview collection 
                                IPlanCopyReviewCollection assignReviewCollection = NewComponent<IPlanCopyReviewCollection>();
                                if (assignReviewCollection != null)
                                {
                                    DBOperativeCollection Sort = new DBOperativeCollection();
                                    Sort.Add(new IDOperativeByCommonID("CDR", "PlanCopyReview.UseReview.ReviewKey", ComparisonOperator.Equal, ReviewKey));
                                    Sort.Add(new IDOperativeByCommonID("CDR", "PlanCopyReview.PlanCopy.PlanCopyKey", ComparisonOperator.Equal, PlanCopyKey));
                                    res = assignReviewCollection.Load(Sort);
                                    if ((res.IsSuccess && res.IsNoDataFound) ||
                                        (res.IsSuccess && PlanCopyKey == accessPlanCopyReview.PlanCopy.PlanCopyKey && ReviewKey == accessPlanCopyReview.UseReview.ReviewKey))
                                    {

                                        // Do the updating seen as there is no matching record in the database
                                        accessPlanCopyReview.PlanCopy.PlanCopyKey = PlanCopyKey;
                                        accessPlanCopyReview.UseReview.ReviewKey = ReviewKey;
                                        if (EmpID.Trim() != "")
                                        {
                                            accessPlanCopyReview.UseReview.AssignedTo.EmployeeID = EmpID;
                                        }
                                        res = accessPlanCopyReview.Update();
                                    }
                                    else if (!res.IsNoDataFound)
                                    {
                                        res = this.SetValidationMessage(GetDecoratedName("gAssignment") + "!gcRevCopyNo", "Assignment already exist");
                                        res += new Result(0, ResultSeverity.Error, "Assignment already exist");
                                    }

                                }
                                else
                                {
                                    OpenMessageBox("Cannot create PlanCopyReview Object");
                                    res += new Result(0, ResultSeverity.Error, "Cannot create PlanCopyReview Object");
                                }
                            }
                            else
                            {
                                OpenMessageBox("Invalid PlanCopyReview Key");
                                res += new Result(0, ResultSeverity.Error, "Invalid PlanCopyReview Key");
                            }
                        }
                    }
                    else
                    {
                        OpenMessageBox("Cannot create PlanCopyReview Object");
                        res += new Result(0, ResultSeverity.Error, "Cannot create PlanCopyReview Object");
                    }
                    break;
            }
            return res;
        }
        
        /// <summary>
        /// Returns one more than the highest CopyNumber among the loaded copies. For example,
        /// copies numbered 1, 3 and 2 give 4, and an empty or unregistered collection gives 1. It
        /// reads the in-memory collection, so copies added since the last ReloadPlanTracking are
        /// not counted.
        /// </summary>
        private int GetNextCopyNumber()
        {
            int iRet = 0;
            IPlanCopyCollection moResult = (IPlanCopyCollection)CompList.GetByID(m_PlanCopyCollection);
            if (moResult != null)
            {
                foreach (IPlanCopy result in moResult)
                {
                    int iCopyNumber = result.CommonPlanCopy.CopyNumber;
                    if (iRet <= iCopyNumber)
                    {
                        iRet = iCopyNumber;
                    }

                }

            }
            iRet = iRet + 1;
            return iRet;
        }
        
        private Result OpenPlanCopyInOutChangeApplet(PlanCopyInOutChangeType changeType)
        {
            // Check if a plan copy is selected
            Result res = Result.Success;
            // With no grid, or with nothing selected, the method returns Success and opens
            // nothing.
            int[] arrPlanCopyKey = new int[0];

            GridState gs = GetControlValContaining<GridState>("gPlanCopy");
            if (gs != null && gs.SelectedRows.Count > 0)
            {
                //  Check if it is Reviewer or Outsource change that is selected 
                if ((changeType == PlanCopyInOutChangeType.ReviewerChange) ||
                   (changeType == PlanCopyInOutChangeType.ReviewerCheckOut) ||
                   (changeType == PlanCopyInOutChangeType.OutsourceChange) ||
                   (changeType == PlanCopyInOutChangeType.ApplicantChange) )
                {
                     // Reviewer change, reviewer check-out, outsource change and applicant change
                     // each act on exactly one copy. Selecting two or more sets a message on the
                     // plan copy grid and returns before the applet opens.
                     if (gs.SelectedRows.Count > 1)
                     {
                         if (changeType == PlanCopyInOutChangeType.ReviewerChange)                                                                                        
                             res = this.SetValidationMessage(GetDecoratedName("gPlanCopy"), "Only allow single selection for Reviewer Change");                       
                         else if (changeType == PlanCopyInOutChangeType.ReviewerCheckOut)                                                                                        
                             res = this.SetValidationMessage(GetDecoratedName("gPlanCopy"), "Only allow single selection for Reviewer Check Out");                       
                         else if (changeType == PlanCopyInOutChangeType.OutsourceChange)                                                                                        
                             res = this.SetValidationMessage(GetDecoratedName("gPlanCopy"), "Only allow single selection for Outsource Change");
                         else if (changeType == PlanCopyInOutChangeType.ApplicantChange)
                             res = this.SetValidationMessage(GetDecoratedName("gPlanCopy"), "Only allow single selection for Applicant Change");
                         
                         return res;
                     }
                }

                int nIndex = 0;
                arrPlanCopyKey = new int[gs.SelectedRows.Count];
                foreach (GridState.GridRow row in gs.SelectedRows)
                {
                    // Each key comes from the row's gcPlanCopyKey cell. The array has one slot per
                    // selected row, in selection order.
                    arrPlanCopyKey[nIndex] = Converter.CastToInt(row.Cells["gcPlanCopyKey"].Value);
                    nIndex++;
                }

                if (arrPlanCopyKey.Length > 0)
                {
                    // The applet receives ApKey, the copy keys and the action. When it closes,
                    // OnCheckInChangeClosed reloads both grids.
                    res = CallChildApplet("Welririx.CDR.PlanCopyInOutChangeApplet", new EventDelegate(this.OnCheckInChangeClosed), ApKey, arrPlanCopyKey, changeType);
                }
                else
                {
                    res = OpenMessageBox("Select a plan copy");
                }
            }
            return res;
        }
        
        /// <summary>
        /// Open the popup when the zoom icon is click
        /// </summary>
        /// <returns></returns>
        public Result OnZoomReview(params Object[] info)
        {
            Result res = Result.Success;
            // info[0] must be a boxed int review key; any other value shows a message about the
            // zoom column.
            if (info.Length > 0 && info[0] is int)
            {
                int nReviewKey = Converter.CastToInt(info[0]); //Convert the param to int and store the value
                // Review keys of 1 or less are rejected with a message.
                if (nReviewKey > 1)
                {
                    // Each family has its own review viewer applet, and closing it reloads the
                    // page through OnCloseToRefresh.
                    switch (this.ProductFamily)
                    {
                        case CDRProductFamily.Building:
                            res = CallChildApplet("Welririx.CDR.Building.BldgReviewViewerApplet", new EventDelegate(this.OnCloseToRefresh), nReviewKey);
                            break;

                        case CDRProductFamily.Planning:
                            res = CallChildApplet("Welririx.CDR.Planning.PlanReviewViewerApplet", new EventDelegate(this.OnCloseToRefresh), nReviewKey);
                            break;

                        case CDRProductFamily.Project:
                            res = CallChildApplet("Welririx.CDR.Project.ProjReviewViewerApplet", new EventDelegate(this.OnCloseToRefresh), nReviewKey);
                            break;

                        case CDRProductFamily.Use:
                            res = CallChildApplet("Welririx.CDR.Use.UseReviewViewerApplet", new EventDelegate(this.OnCloseToRefresh), nReviewKey);
                            break;

                        default:
                            res = OpenMessageBox("Invalid Product Family");
                            break;
                    }
                }
                else
                {
                    res = OpenMessageBox("Invalid Review Key");
                }
            }        
            else
            {
                res = OpenMessageBox("Invalid value returned from the zoom column");
            }
        
            return res;
        }
        
        /// <summary>
        /// Refresh the Grid when the user closes the popup
        /// </summary>
        /// <returns></returns>
        public Result OnCloseToRefresh(params Object[] info) // It has to return type Result and have a parameter of params object[]
        {
            // Close callback that reloads both collections, so changes made in the child applet
            // appear in the grids.
            return ReloadPlanTracking();
        }
        
        /// <summary>
        /// Delete the selected plan copy unless it is assigned to a review
        /// </summary>
        protected override Result DeleteGridRows(GridState gs)
        {
            Result res = Result.Success;
            bool bAssigned = false;
            
            // Only the plan copy grid is handled here; other grids go to the base implementation.
            if (gs.ID.Contains("gPlanCopy"))
            {
                // Only the first entry of DeletedKeys is acted on.
                int nPlanCopyKey = Converter.CastToInt(gs.DeletedKeys[0]);
                // The assignment scan runs only for keys above 1. It reads the review collection
                // as loaded by the last ReloadPlanTracking.
                if (nPlanCopyKey > 1)
                {
                    IPlanCopyReviewCollection planCopyReviewCollection = (IPlanCopyReviewCollection)CompList.GetByID(m_PlanCopyReviewCollection);
                    if (planCopyReviewCollection != null)
                    {
                        foreach (IPlanCopyReview planCopyReview in planCopyReviewCollection)
                        {
                            // A single review referencing the copy is enough to block the
                            // deletion.
                            if (planCopyReview.PlanCopy.PlanCopyKey == nPlanCopyKey)
                            {
                                bAssigned = true;
                                break;
                            }
                        }
                    }
                }

                if (res.IsSuccess && !bAssigned)
                {
                    IPlanCopy planCopy = NewComponent<IPlanCopy>();
                    if (planCopy != null)
                    {
                        planCopy.PlanCopyKey = nPlanCopyKey;
                        res = planCopy.LoadByKey();
                        // The copy is loaded by key before it is deleted, and a key that finds no
                        // record leads to no delete call.
                        if (res.IsSuccess && !res.IsNoDataFound)
                        {
                            res = planCopy.Delete();
                        }
                    }
                }
                else if (bAssigned)
                {
                    res += OpenMessageBox("Plan Copy is Assigned");
                }

                if (res.IsSuccess)
                {
                    // After a successful delete, the selection is emptied and the links recomputed
                    // before the reload, so no link stays enabled for the removed row.
                    gs.SelectedRows.Clear();
                    res += OnSelectGrid();
                    res += gs.ClearSelections();
                    res += this.ReloadPlanTracking();
                }
            }
            else
            {
                res = base.DeleteGridRows(gs);
            }
            return res;
        }
        
        /// <summary>
        /// Call this method after Delete button to get the latest changed data on the database
        /// </summary>
        /// <returns></returns>
        public Result OnPlanCopyClearClicked()
        {
            // Recomputes the command links. ResetPlanTracking calls it last, so the links use the
            // flags that SetAccess has just stored.
            return OnSelectGrid();
        }
        
        public Result OnReviewPopup()
        {
            Result res = Result.Success;
            // Remembers which control raised the popup, under a per-instance key, so
            // OnReviewPopupClose can write the chosen review back into that same control.
            VContext.Session[this.SessionPopupSource] = VContext.SourceID;
            res = CallChildApplet("Welririx.CDR.PlanCopyReviewPopupApplet", new EventDelegate(this.OnReviewPopupClose), ApKey);
            return res;
        }
        
        public Result OnReviewPopupClose(params object[] info)
        {
            Result res = Result.Success;
            if (info != null && info.Length > 0)
            {
                // The entry is read and removed before the type check, so it is cleared even when
                // the popup returns something other than a GridState. When no info arrives at all,
                // it stays until CleanUpStateSettings.
                string strSourceID = (string)VContext.Session[this.SessionPopupSource];
                VContext.Session.Remove(this.SessionPopupSource);
                if (info[0] is GridState)
                {
                    GridState gridstate = info[0] as GridState;
                    if (gridstate != null)
                    {
                        int returnValue = Converter.CastToInt(gridstate.SelectedKey);
                        // The popup grid's selected key is converted to an int and written into
                        // the control whose id was saved.
                        res = this.SetControlValueContaining(strSourceID, Converter.CastToInt(gridstate.SelectedKey));
                    }
                }
            }
            return res;
        }
        
        public Result OnApplicantCheckIn()
        {
            // Each handler below only picks the change type. The selection checks and the child
            // applet call live in OpenPlanCopyInOutChangeApplet.
            return OpenPlanCopyInOutChangeApplet(PlanCopyInOutChangeType.ApplicantCheckIn);
        }

        public Result OnApplicantChange()
        {
            // Applicant change needs exactly one selected copy.
            return OpenPlanCopyInOutChangeApplet(PlanCopyInOutChangeType.ApplicantChange);
        }

        public Result OnApplicantCheckOut()
        {
            // Applicant check-out accepts several selected copies at once.
            return OpenPlanCopyInOutChangeApplet(PlanCopyInOutChangeType.ApplicantCheckOut);
        }

        public Result OnOutsourceCheckIn()
        {
            return OpenPlanCopyInOutChangeApplet(PlanCopyInOutChangeType.OutsourceCheckIn);
        }

        public Result OnOutsourceChange()
        {
            // Outsource change needs exactly one selected copy.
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
            // Reviewer change needs exactly one selected copy.
            return OpenPlanCopyInOutChangeApplet(PlanCopyInOutChangeType.ReviewerChange);
        }

        public Result OnReviewerCheckOut()
        {
            // Reviewer check-out needs exactly one selected copy, unlike the other check-outs.
            return OpenPlanCopyInOutChangeApplet(PlanCopyInOutChangeType.ReviewerCheckOut);
        }

        /// <summary>
        /// Call this method after Edit, Add, Delete and Update in the grid
        /// to refresh the client result 
        /// </summary>
        /// <returns></returns>
        public Result OnCheckInChangeClosed(params object[] info)
        {
            // Close callback shared by the change, add and edit applets. It reloads the
            // collections and the grids.
            return ReloadPlanTracking();
        }

        protected bool ValidatePageControls()
        {            
            // The base required-field checks run first. The location date rule is then checked
            // whatever their outcome, so its message can appear alongside theirs.
            bool bRet = base.ValidatePageControls(); // Check Required file
            Result res = Result.Success;
            bool locationDate = true;
            // When the location box is ticked, the common plan copy must carry a location date.
            // The default value from NullDefault marks a date as unset.
            if (GetControlValContaining("cbLocation") != null && (Boolean)GetControlValue("cbLocation"))
            {
                ICommonPlanCopy commonPlanCopy = (ICommonPlanCopy)CompList.GetByID(m_CommonPlanCopy);
                if (commonPlanCopy != null)
                {
                    if (commonPlanCopy.CurrentLocationDateTime == NullDefault.DateTimeDefault)
                    {
                        this.SetValidationMessage(GetDecoratedName("ebLocationDttm"), "Required Field");
                        locationDate = false;
                    }
                }
                else
                {
                    OpenMessageBox("Cannot retrieve PlanCopy Object");
                }
            }
            if (bRet)
            {
                // The method returns true only when both the base checks and the location date
                // pass.
                return locationDate; //Controls are validated successfully           
            }
            else
            {
                return false;
            }
        }   

        public Result OnEditCopies()
        {
            
            Result res = Result.Success;
            IList<int> result = new List<int>();
            // Collects gcCommonPlanCopyKey, the common plan copy key, of each selected row rather
            // than gcPlanCopyKey.
            GridState gs = GetControlValueContaining<GridState>("gPlanCopy");

            if (gs != null)
            {
                foreach (GridState.GridRow row in gs.SelectedRows)
                {
                    result.Add(Converter.CastToInt(row.Cells["gcCommonPlanCopyKey"].Value));
                }
                if(result.Count > 0)
                {
                    // Several copies can be edited at once, and the page reloads when the edit
                    // applet closes.
                    res = CallChildApplet("Welririx.CDR.PlanCopyEditApplet", new EventDelegate(this.OnCheckInChangeClosed), ApKey, result);                    
                }
                else
                {
                    // With nothing selected, only a validation message is set and Success is
                    // returned.
                    this.SetValidationMessage(GetDecoratedName("gPlanCopy"), "Select a plan copy");
                }
            }
            else
            {
                res = OpenMessageBox("Cannot find PlanCopy grid");
            }
            return res;
        }

        public Result OnAddCopy()
        {
            Result result = Result.Success;
            // The proposed copy number comes from GetNextCopyNumber, so it reflects the copies
            // loaded at the last reload.
            result = CallChildApplet("Welririx.CDR.PlanCopyAddApplet", new EventDelegate(this.OnCheckInChangeClosed), ApKey, this.GetNextCopyNumber());            
            return result;
        }

        public Result OnLogHistory(Object key)
        {
            Result res = Result.Success;
            // The key from the log column zoom is passed on together with CDRKey and
            // ProductFamily, and the page reloads when the history applet closes.
            res = CallChildApplet("Welririx.CDR.PlanCopyHistoryApplet", new EventDelegate(this.OnCloseToRefresh), key, CDRKey, ProductFamily);
            return res;
        }

        /// <summary>
        /// Call this method to enable and disable the command button based on 
        /// the grid rows users have selected
        /// </summary>
        public Result OnSelectGrid()
        {
            Result res = Result.Success;
            // Sets InfoViewerEnable on ten command links from the status of the selected plan
            // copies and the flags stored by SetAccess. The statuses handled are CheckedIn,
            // Applicant, Reviewer and Outsource.
            GridState gs = GetControlValueContaining<GridState>("gPlanCopy");
            if (gs != null) 
            {
                if (gs.SelectedRows.Count == 1)
                {
                    // A null status, or a status outside the four handled values, sends no
                    // commands, so each link keeps its previous state.
                    if (gs.SelectedRows[0].Cells["gcStatus"].Value != null)
                    {
                        string strStatus = gs.SelectedRows[0].Cells["gcStatus"].Value.ToString();
                        // A checked-in copy can be checked out to an applicant, an outsource or a
                        // reviewer, or edited. Every check-in and change link is off.
                        if (strStatus == "CheckedIn")
                        {
                            res += this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lEditCopies"), "InfoViewerEnable", this.HasEditCopyAccess));
                            res += this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lApplicantIn"), "InfoViewerEnable", false));
                            res += this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lApplicantOut"), "InfoViewerEnable", this.HasApplicantOutAccess));
                            res += this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lApplicantChange"), "InfoViewerEnable", false));
                            res += this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lOutsourceCheckIn"), "InfoViewerEnable", false));
                            res += this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lOutsourceCheckOut"), "InfoViewerEnable", this.HasOutsourceOutAccess));
                            res += this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lOutsourceChange"), "InfoViewerEnable", false));
                            res += this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lReviewerCheckIn"), "InfoViewerEnable", false));
                            res += this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lReviewerCheckOut"), "InfoViewerEnable", this.HasReviewerOutAccess));
                            res += this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lReviewerChange"), "InfoViewerEnable", false));
                        }
                        else if ((strStatus == "Applicant") || (strStatus == "Reviewer") || (strStatus == "Outsource"))
                        {
                            res += this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lEditCopies"), "InfoViewerEnable", this.HasEditCopyAccess));
                            res += this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lApplicantIn"), "InfoViewerEnable", (strStatus == "Applicant" && this.HasApplicantInAccess)));
                            res += this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lApplicantOut"), "InfoViewerEnable", false));
                            res += this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lApplicantChange"), "InfoViewerEnable", (strStatus == "Applicant" && this.HasApplicantChangeAccess)));
                            res += this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lOutsourceCheckIn"), "InfoViewerEnable", (strStatus == "Outsource" && this.HasOutsourceInAccess)));
                            res += this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lOutsourceCheckOut"), "InfoViewerEnable", false));
                            res += this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lOutsourceChange"), "InfoViewerEnable", (strStatus == "Outsource" && this.HasOutsourceChangeAccess)));
                            res += this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lReviewerCheckIn"), "InfoViewerEnable", (strStatus == "Reviewer" && this.HasReviewerInAccess)));
                            res += this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lReviewerCheckOut"), "InfoViewerEnable", false));
                            res += this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lReviewerChange"), "InfoViewerEnable", (strStatus == "Reviewer" && this.HasReviewerChangeAccess)));
                        }                        
                    }                    
                }
                else if (gs.SelectedRows.Count > 1)
                {
                    // With several rows, four flags record which statuses occur, so a uniform
                    // selection can be told apart from a mixed one. Rows with an empty or unknown
                    // status set no flag.
                    bool anyCheckedIn = false;
                    bool anyApplicant = false;
                    bool anyOutsource = false;
                    bool anyReviewer = false;
                    foreach (GridState.GridRow row in gs.SelectedRows)
                    {
                        // A null status cell reads as empty and sets no flag.
                        switch (Converter.CastToString(row.Cells["gcStatus"].Value))
						{ 
                            case "CheckedIn":
                                {
                                    anyCheckedIn = true;                                    
                                    break;
                                }
                            case "Applicant":
                                {
                                    anyApplicant = true;
                                    break;
                                }
                            case "Reviewer":
                                {
                                    anyReviewer = true;
                                    break;
                                }
                            case "Outsource":
                                {
                                    anyOutsource = true;
                                    break;
                                }
                        
                        }
                        
                    }
                    // Every recognised status is CheckedIn. Applicant and outsource check-out may
                    // run on all the rows, while reviewer check-out stays off because it takes a
                    // single copy.
                    if (anyCheckedIn && !anyApplicant && !anyOutsource && !anyReviewer)
                    {
                        res += this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lEditCopies"), "InfoViewerEnable", this.HasEditCopyAccess));
                        res += this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lApplicantIn"), "InfoViewerEnable", false));
                        res += this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lApplicantOut"), "InfoViewerEnable", this.HasApplicantOutAccess));
                        res += this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lApplicantChange"), "InfoViewerEnable", false));
                        res += this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lOutsourceCheckIn"), "InfoViewerEnable", false));
                        res += this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lOutsourceCheckOut"), "InfoViewerEnable", this.HasOutsourceOutAccess));
                        res += this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lOutsourceChange"), "InfoViewerEnable", false));
                        res += this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lReviewerCheckIn"), "InfoViewerEnable", false));
                        res += this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lReviewerCheckOut"), "InfoViewerEnable", false));
                        res += this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lReviewerChange"), "InfoViewerEnable", false));
                    }
                    else if ((!anyCheckedIn && anyApplicant && !anyOutsource && !anyReviewer) || 
                             (!anyCheckedIn && !anyApplicant && anyOutsource && !anyReviewer) ||
                             (!anyCheckedIn && !anyApplicant && !anyOutsource && anyReviewer))
                    {
                        // Every selected row with a status shares it, so the first row stands for
                        // all; an empty first status enables no check-in.
                        // Change buttons stay off because they need exactly one copy.
                        string strStatus = Converter.CastToString(gs.SelectedRows[0].Cells["gcStatus"].Value);
                        // For example, two Outsource rows enable lOutsourceCheckIn when
                        // HasOutsourceInAccess is true, plus edit, and nothing else.
                        res += this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lEditCopies"), "InfoViewerEnable", this.HasEditCopyAccess));
                        res += this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lApplicantIn"), "InfoViewerEnable", (strStatus == "Applicant" && this.HasApplicantInAccess)));
                        res += this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lApplicantOut"), "InfoViewerEnable", false));
                        res += this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lApplicantChange"), "InfoViewerEnable", false));
                        res += this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lOutsourceCheckIn"), "InfoViewerEnable", (strStatus == "Outsource" && this.HasOutsourceInAccess)));
                        res += this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lOutsourceCheckOut"), "InfoViewerEnable", false));
                        res += this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lOutsourceChange"), "InfoViewerEnable", false));
                        res += this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lReviewerCheckIn"), "InfoViewerEnable", (strStatus == "Reviewer" && this.HasReviewerInAccess)));
                        res += this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lReviewerCheckOut"), "InfoViewerEnable", false));
                        res += this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lReviewerChange"), "InfoViewerEnable", false));
                    }
                    else
                    {
                        // A mixed selection, such as one CheckedIn and one Reviewer copy, or rows
                        // with no recognised status, leaves only the edit link following its
                        // access flag.
                        res += this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lEditCopies"), "InfoViewerEnable", this.HasEditCopyAccess));
                        res += this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lApplicantIn"), "InfoViewerEnable", false));
                        res += this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lApplicantOut"), "InfoViewerEnable", false));
                        res += this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lApplicantChange"), "InfoViewerEnable", false));
                        res += this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lOutsourceCheckIn"), "InfoViewerEnable", false));
                        res += this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lOutsourceCheckOut"), "InfoViewerEnable", false));
                        res += this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lOutsourceChange"), "InfoViewerEnable", false));
                        res += this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lReviewerCheckIn"), "InfoViewerEnable", false));
                        res += this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lReviewerCheckOut"), "InfoViewerEnable", false));
                        res += this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lReviewerChange"), "InfoViewerEnable", false));
                    }
                }
                else
                {
                    // With nothing selected, every link is off, including edit.
                    res += this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lEditCopies"), "InfoViewerEnable", false));
                    res += this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lApplicantIn"), "InfoViewerEnable", false));
                    res += this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lApplicantOut"), "InfoViewerEnable", false));
                    res += this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lApplicantChange"), "InfoViewerEnable", false));
                    res += this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lOutsourceCheckIn"), "InfoViewerEnable", false));
                    res += this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lOutsourceCheckOut"), "InfoViewerEnable", false));
                    res += this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lOutsourceChange"), "InfoViewerEnable", false));
                    res += this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lReviewerCheckIn"), "InfoViewerEnable", false));
                    res += this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lReviewerCheckOut"), "InfoViewerEnable", false));
                    res += this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("lReviewerChange"), "InfoViewerEnable", false));
                }
            }
            return res;
        }

        /// <summary>
        /// To manually add the PlanCopy review in Add button 
        /// </summary>
        /// <param name="grid">GridState</param>
        /// <returns></returns>
        protected override Result AddGridRows(GridState grid)
        {
            Result res = Result.Success;
            // Saves new assignment rows. Each row's copy number is turned into a plan copy key,
            // the review must belong to this application, and AddAssignment writes the link. Other
            // grids go to the base implementation.
            if (grid.ID.Contains("gAssignment"))
            {
                int copyNumber = 0;
                int reviewKeyNumber = 0;
                string employeeID = "";
                IPlanCopyReviewCollection planCopyReviewCollection = (IPlanCopyReviewCollection)CompList.GetByID(m_PlanCopyReviewCollection);
                IPlanCopyCollection planCopyCollection = (IPlanCopyCollection)CompList.GetByID(m_PlanCopyCollection);
                if (planCopyReviewCollection != null)
                {
                    if (grid != null)
                    {
           
                        // 2. Foreach row in gridstate's AddedRows
                        foreach (GridState.GridRow row in grid.AddedRows)
                        {
                            // The values are reset per row, so a missing cell cannot reuse the
                            // previous row's value.
                            copyNumber = 0;
                            reviewKeyNumber = 0;
                            employeeID = "";
             
                            // 3. Foreach col in gridstate's TableColumns
                            foreach (GridState.GridCell cell in row.Cells)
                            {                              
                                if (cell.Column.ID == "gcRevCopyNo") 
                                {
                                    // The grid shows copy numbers, so the loaded collection is
                                    // scanned for the copy with that number and its PlanCopyKey is
                                    // kept. For example, if the typed number is 3 and the copy
                                    // numbered 3 has key 57, copyNumber becomes 57. No match
                                    // leaves 0, and the row fails validation.
                                    int nCopyNumber = Converter.CastToInt(cell.Value);
                                    foreach (IPlanCopy planCopy in planCopyCollection)
                                    {
                                        int nPlanCopyNumber = planCopy.CommonPlanCopy.CopyNumber;
                                        if (nPlanCopyNumber == nCopyNumber)
                                        {
                                            copyNumber = planCopy.PlanCopyKey;
                                            break;
                                        }
                                    }
                                }
                                else if (cell.Column.ID == "gcAssignReviewKey")
                                {
                                    reviewKeyNumber = Converter.CastToInt(cell.Value);
                                }
                                else if (cell.Column.ID == "gcAssignReviewer")
                                {
                                    employeeID = Converter.CastToString(cell.Value);
                                }
                            }
                            // Both keys must exceed 1. A bad copy is reported before a bad review.
                            if (copyNumber > 1 && reviewKeyNumber > 1)
                            {                                
                                string strModuleBizName = "";
                                string strModuleMoniker = "";
                                string strApplicationKey = "";
                                string strReviewKey = "Review.ReviewKey";
                                DBOperativeCollection key = new DBOperativeCollection();
                                // The family decides which review collection component and key
                                // path are used to check the review.
                                switch (ProductFamily)
                                {
                                    case CDRProductFamily.Building:
                                        strModuleBizName = "Welririx.CDR.Building.ReviewCollection";
                                        strModuleMoniker = "CDR.Building";
                                        strApplicationKey = "Review.BuildingApplication.BuildingApplicationKey";
                                        break;

                                    case CDRProductFamily.Planning:
                                        strModuleBizName = "Welririx.CDR.Planning.ReviewCollection";
                                        strModuleMoniker = "CDR.Planning";
                                        strApplicationKey = "Review.PlanningApplication.PlanningApplicationKey";
                                        break;

                                    case CDRProductFamily.Project:
                                        strModuleBizName = "Welririx.CDR.Project.ReviewCollection";
                                        strModuleMoniker = "CDR.Project";
                                        strApplicationKey = "Review.ProjectApplication.ProjectApplicationKey";
                                        break;

                                    case CDRProductFamily.Use:
                                        strModuleBizName = "Welririx.CDR.Use.ReviewCollection";
                                        strModuleMoniker = "CDR.Use";
                                        strApplicationKey = "Review.UseApplication.UseApplicationKey";
                                        break;
                                }
                                IComponentCollection reviewCollection = NewComponent(strModuleBizName) as IComponentCollection;
                                // The review must belong to this family application (CDRKey) and
                                // have the typed key. A review of another application finds no
                                // data and is reported as an invalid review number.
                                key.Add((new IDOperativeByCommonID(strModuleMoniker, strApplicationKey, ComparisonOperator.Equal, CDRKey)));
                                key.Add((new IDOperativeByCommonID(strModuleMoniker, strReviewKey, ComparisonOperator.Equal, reviewKeyNumber)));

                                res = reviewCollection.Load(key);
                                if (res.IsSuccess)
                                {
                                    if (!res.IsNoDataFound)
                                    {
                                        res = AddAssignment(copyNumber, reviewKeyNumber, employeeID);
                                        // Severity is checked as well as IsSuccess, because
                                        // AddAssignment appends Error results for duplicates and
                                        // missing objects.
                                        if (res.IsSuccess && res.Severity != ResultSeverity.Error)
                                        {
                                            // Edits are accepted and the page reloaded after each
                                            // saved row.
                                            res = grid.AcceptEdits();
                                            if (res.IsSuccess)
                                            {
                                                res = ReloadPlanTracking();
                                            }
                                        }
                                    }
                                    else
                                    {
                                        res = this.SetValidationMessage(GetDecoratedName("gAssignment") + "!gcAssignReviewKey", "Invalid Review Number");
                                    }
                                }
                            }
                            else if (copyNumber <= 1)
                            {
                                res = this.SetValidationMessage(GetDecoratedName("gAssignment") + "!gcRevCopyNo", "Invalid Plan Copy Number");
                            }
                            else
                            {
                                res = this.SetValidationMessage(GetDecoratedName("gAssignment") + "!gcAssignReviewKey", "Invalid Review Number");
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
                res = base.AddGridRows(grid);
            }
            return res;
        }
        
        /// <summary>
        /// To manually Update the PlanCopy review in Add button 
        /// </summary>
        /// <param name="GridState">GridState</param>
        /// <returns></returns>
        protected override Result UpdateGridRows(GridState grid)
        {
            Result res = Result.Success;
            // Same flow as AddGridRows for changed assignment rows. It also reads the link's own
            // key from gcPlanRev and delegates to UpdateAssignment.
            if (grid.ID.Contains("gAssignment"))
            {
                int nPlanCopyKey = 0;
                int nPlanCopyNumber = 0;
                int nReviewKeyNumber = 0;
                int nPlanCopyReview = 0;
                string strEmployeeID = "";
                IPlanCopyReviewCollection planCopyReviewCollection = (IPlanCopyReviewCollection)CompList.GetByID(m_PlanCopyReviewCollection);
                IPlanCopyCollection planCopyCollection = (IPlanCopyCollection)CompList.GetByID(m_PlanCopyCollection);                
                if (planCopyReviewCollection != null)
                {
                    if (grid != null)
                    {
                        // 2. Foreach row in gridstate's UpdatedRows
                        foreach (GridState.GridRow row in grid.UpdatedRows)
                        {                            
                            nPlanCopyKey = 0;
                            // 3. Foreach col in gridstate's TableColumns                            
                            foreach (GridState.GridCell cell in row.Cells)
                            {
                                // gcPlanRev holds the PlanCopyReviewKey that identifies the link
                                // being changed.
                                if (cell.Column.ID == "gcPlanRev") 
                                {
                                    nPlanCopyReview = Converter.CastToInt(cell.Value);
                                }
                                if (cell.Column.ID == "gcRevCopyNo")
                                {
                                    // The typed copy number is mapped to a PlanCopyKey by scanning
                                    // the loaded copies, as in AddGridRows; no match leaves
                                    // nPlanCopyKey at 0.
                                    int nCopyNumber = Converter.CastToInt(cell.Value);
                                    foreach (IPlanCopy planCopy in planCopyCollection)
                                    {
                                        nPlanCopyNumber = planCopy.CommonPlanCopy.CopyNumber;
                                        if (nPlanCopyNumber == nCopyNumber)
                                        {
                                            nPlanCopyKey = planCopy.PlanCopyKey;
                                            break;
                                        }
                                    }
                                }
                                else if (cell.Column.ID == "gcAssignReviewKey")
                                { 
                                    nReviewKeyNumber = Converter.CastToInt(cell.Value);
                                }
                                else if (cell.Column.ID == "gcAssignReviewer")
                                {
                                    strEmployeeID = Converter.CastToString(cell.Value);
                                }
                            }
                            // All three keys must exceed 1. Failures are reported in the order
                            // copy, then review, then link key, and a bad link key gets only a
                            // message box.
                            if (nPlanCopyReview > 1 && nPlanCopyKey > 1 && nReviewKeyNumber > 1)
                            {                                
                                string strModuleBizName = "";
                                string strModuleMoniker = "";
                                string strApplicationKey = "";
                                string strReviewKey = "Review.ReviewKey";
                                DBOperativeCollection Sort = new DBOperativeCollection();
                                switch (ProductFamily)
                                {
                                    case CDRProductFamily.Building:
                                        strModuleBizName = "Welririx.CDR.Building.ReviewCollection";
                                        strModuleMoniker = "CDR.Building";
                                        strApplicationKey = "Review.BuildingApplication.BuildingApplicationKey";
                                        break;

                                    case CDRProductFamily.Planning:
                                        strModuleBizName = "Welririx.CDR.Planning.ReviewCollection";
                                        strModuleMoniker = "CDR.Planning";
                                        strApplicationKey = "Review.PlanningApplication.PlanningApplicationKey";
                                        break;

                                    case CDRProductFamily.Project:
                                        strModuleBizName = "Welririx.CDR.Project.ReviewCollection";
                                        strModuleMoniker = "CDR.Project";
                                        strApplicationKey = "Review.ProjectApplication.ProjectApplicationKey";
                                        break;

                                    case CDRProductFamily.Use:
                                        strModuleBizName = "Welririx.CDR.Use.ReviewCollection";
                                        strModuleMoniker = "CDR.Use";
                                        strApplicationKey = "Review.UseApplication.UseApplicationKey";
                                        break;
                                }
                                IComponentCollection reviewCollection = NewComponent(strModuleBizName) as IComponentCollection;
                                Sort.Add((new IDOperativeByCommonID(strModuleMoniker, strApplicationKey, ComparisonOperator.Equal, CDRKey)));
                                Sort.Add((new IDOperativeByCommonID(strModuleMoniker, strReviewKey, ComparisonOperator.Equal, nReviewKeyNumber)));
                                // The new review must belong to this family application; otherwise
                                // the row is reported as having an invalid review number.
                                res = reviewCollection.Load(Sort);
                                if (res.IsSuccess)
                                {
                                    if (!res.IsNoDataFound)
                                    {
                                        res = UpdateAssignment(nPlanCopyReview, nPlanCopyKey, nReviewKeyNumber, strEmployeeID);
                                        // Severity is checked because UpdateAssignment appends
                                        // Error results for conflicts, unknown links and missing
                                        // objects.
                                        if (res.IsSuccess && res.Severity != ResultSeverity.Error)
                                        {
                                            // Edits are accepted and the page reloaded after each
                                            // saved row.
                                            res = grid.AcceptEdits();
                                            if (res.IsSuccess)
                                            {
                                                res = ReloadPlanTracking();
                                            }
                                        }
                                    }
                                    else
                                    {
                                        res = this.SetValidationMessage(GetDecoratedName("gAssignment") + "!gcAssignReviewKey", "Invalid Review Number");
                                    }
                                }
                            }
                            else if (nPlanCopyKey <= 1)
                            {
                                res = this.SetValidationMessage(GetDecoratedName("gAssignment") + "!gcRevCopyNo", "Invalid Plan Copy Number");
                            }
                            else if (nReviewKeyNumber <= 1)
                            {
                                res = this.SetValidationMessage(GetDecoratedName("gAssignment") + "!gcAssignReviewKey", "Invalid Review Number");
                            }
                            else
                            {
                                OpenMessageBox("Cannot retrieve PlanCopyReviewKey");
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
                res = base.UpdateGridRows(grid);
            }
            return res;
        }
    }
}        
