/*
 * Looks up one application of a chosen product family by its number and shows it as the root of a
 * tree of related applications, work orders and service requests. LoadTree and PopupClosed go
 * through LoadNode, which fetches the product from IProjectHierarchyService and adds it under
 * Root. Expanding a node runs LoadChildNodes, which adds related products and leaf extension
 * nodes. Node ids join the family, the number and a tick count with seperator, and
 * ShowProductDetails splits them again to load the record into CompList. GetDetailInfo then swaps
 * in a detail page and picks a primary-site page, which InitialLoad(string) shows afterwards.
 */
#region Using directives
using System;
using Welririx.CDR.Building;
using Welririx.CRM;
using Welririx.Core;
using Welririx.Core.Configuration;
using Welririx.Core.Data;
using Welririx.Core.Security;
using Welririx.Core.Utilities;
using Welririx.Core.Reflection;
using Welririx.Security.Authentication;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Data;
using Welririx.UI.Web.Events;
using Welririx.WorkManagement;
using System.Collections.Generic;
using Welririx.CDR.Planning;
using Welririx.CDR.Project;
using Welririx.CDR.CodeEnforcement;
using Welririx.CDR.BusinessLicense;
  
using Welririx.CDR.TradeLicense;
using Welririx.CDR.Use;
using System.Data;

using System.Linq;
using System.Linq.Expressions;
#endregion Using directives

namespace Welririx.CDR
{
    /// <summary>
    /// Applet behind the project hierarchy browser page. Besides its fields it keeps three session
    /// values. Relations holds the parent and child node pairs already added to the tree.
    /// CDRProduct holds the family of the record last shown in the detail pane. SessionPopupSource
    /// names the control that receives the key chosen in a search popup. Tree nodes route their
    /// context command to OpenInfoViewerRule by name, so that method name must stay as it is.
    /// </summary>
    public class ProjectHierarchyMainBrowserApplet : VisualApplet
    {
        #region Constructors
        public ProjectHierarchyMainBrowserApplet()
        {

        }
        #endregion Constructors

        #region Constants

        #region Page controls
        /// <summary>
        /// Id of the container that GetDetailInfo fills with a detail page. InitialLoad(string)
        /// looks for this text in a loaded id to know when the detail page is there and its
        /// primary-site browser can be filled.
        /// </summary>
        private const string cs_MainContainer = "informationContainer";
        #endregion  Page controls
      
        #region Node Constants
        /// <summary>
        /// Id of the tree's top node. LoadNode resets the tree to this node and adds the looked-up
        /// product directly under it. The id holds no seperator, so ShowProductDetails does nothing
        /// for it.
        /// </summary>
        private const string IDS_NODE_ROOT = "Root";
        /// <summary>
        /// Control id of the hierarchy tree. GetControlValue reads it as a TreeSelectionState, and
        /// every tree command this class queues names it.
        /// </summary>
        private const string IDC_CDR_TREE = "InfoTree";

        #endregion Node Constants

        #region No Detail
        /// <summary>
        /// Placeholder pane. LoadNode shows it after a fresh tree load, and GetDetailInfo shows it
        /// when the acted-on node sets no other detailPage. Like the other detail pages it gets
        /// PagePath in front of it before the swap.
        /// </summary>
        private const string NoDetailPage = "/ProjectHierarchyBrowser/CDRProjectNoInfo.ascx";
        #endregion  No Detail
      
        #region Building

        #region Images
        /// <summary>
        /// Icon names for tree nodes. SetImagePath maps each product family to one of these, and
        /// AddExtensionNode uses the work order and service request icons directly.
        /// </summary>
        private const string IDS_TREE_ICON_BUILDING = "cdrbuilding";
        #endregion Images

        #region BuildingApplicationBinding
        /// <summary>
        /// This Constant represents the alias name of the BuildingApplication component
        /// inside Prompt.xml to find and load the object
        /// </summary>
        private const string cs_BuildingBind = "BuildingApplication";
        #endregion WorkorderBinding
 
        #region Building moniker
        /// <summary>
        /// This Constant represents the moniker of the component BuildingApplication
        /// inside Server.xml
        /// </summary>
        private const string cs_BuildingMoniker = "Welririx.CDR.Building.BuildingApplication";
        #endregion Workorder moniker

        #region Building Details
        /// <summary>
        /// Detail pane for a building application. SetBuildingDetails assigns it to detailPage and
        /// GetDetailInfo swaps it into the main container.
        /// </summary>
        private const string cs_BuildingDetailPage = "/ProjectHierarchyBrowser/ProjectHierarchyDetail_Building.ascx";
        #endregion Building Details
     
        #region Building Primary Site
        /// <summary>
        /// Folder of the building applet's browser controls. The four paths below are joined to it
        /// at compile time, which gives, for example,
        /// CDR/BuildingApplicationApplet/BldgAssetBrowser.ascx.
        /// </summary>
        private const string cs_CDRBuildingPath = "CDR/BuildingApplicationApplet";

        /// <summary>
        /// Primary-site browsers. SetBuildingDetails picks one of these into PrimarySitePage, and
        /// InitialLoad(string) swaps it into uccPrimarySiteBrowser. Unlike the detail pages these
        /// paths have no leading slash and get no PagePath in front.
        /// </summary>
        private const string cs_BuildingAddressPage = cs_CDRBuildingPath + "/BldgApplicationViewerAddressBrowser.ascx";
        private const string cs_BuildingParcel = cs_CDRBuildingPath + "/BldgApplicationViewerParcelBrowser.ascx";
        private const string cs_BuildingAsset = cs_CDRBuildingPath + "/BldgAssetBrowser.ascx";
        private const string cs_BuildingProperty = cs_CDRBuildingPath + "/BldgApplicationViewerPropertyBrowser.ascx";
        #endregion Building Primary Site
        #endregion Building

        #region Planning

        #region Images
        /// <summary>
        /// Icon given to planning nodes by SetImagePath.
        /// </summary>
        private const string IDS_TREE_ICON_PLANNING = "cdrplanning";

        #endregion Images

        #region PlanningApplicationBinding
        /// <summary>
        /// This Constant represents the alias name of the Planning component
        /// inside Prompt.xml to find and load the object
        /// </summary>
        private const string cs_PlanningBind = "PlanningApplication";
        #endregion PlanningBinding
 
        #region Planning moniker
        /// <summary>
        /// This Constant represents the moniker of the component Planning
        /// inside Server.xml
        /// </summary>
        private const string cs_PlanningMoniker = "Welririx.CDR.Planning.PlanningApplication";
        #endregion Planning moniker

        #region Planning Details
        /// <summary>
        /// Detail pane that SetPlanningDetails assigns for a planning application.
        /// </summary>
        private const string cs_PlanningDetailPage = "/ProjectHierarchyBrowser/ProjectHierarchyDetail_Planning.ascx";
        #endregion  Planning Details
      
        #region Planning Primary Site
        private const string cs_CDRPlanningPath = "CDR/PlanningApplicationApplet";

        /// <summary>
        /// Planning browsers, chosen by SetPlanningDetails in the same parcel, property, asset,
        /// address order as the building ones.
        /// </summary>
        private const string cs_PlanningAddressPage = cs_CDRPlanningPath + "/PlanApplicationViewerAddressBrowser.ascx";
        private const string cs_PlanningParcel = cs_CDRPlanningPath + "/PlanApplicationViewerParcelBrowser.ascx";
        private const string cs_PlanningAsset = cs_CDRPlanningPath + "/PlanAssetBrowser.ascx";
        private const string cs_PlanningProperty = cs_CDRPlanningPath + "/PlanApplicationViewerPropertyBrowser.ascx";
        #endregion Planning Primary Site

        #endregion Planning

        #region Project

        #region Images
        /// <summary>
        /// Icon given to project nodes by SetImagePath.
        /// </summary>
        private const string IDS_TREE_ICON_PROJECT = "cdrproject";

        #endregion Images

        #region project binding
        /// <summary>
        /// This Constant represents the alias name of the project component
        /// inside Prompt.xml to find and load the object
        /// </summary>
        private const string cs_ProjectBind = "ProjectApplication";
        #endregion project binding
 
        #region project moniker
        /// <summary>
        /// This Constant represents the moniker of the component project
        /// inside Server.xml
        /// </summary>
        private const string cs_ProjectMoniker = "Welririx.CDR.Project.ProjectApplication";
        #endregion project moniker

        #region Project Details
        /// <summary>
        /// Detail pane that SetProjectDetails assigns for a project application.
        /// </summary>
        private const string cs_ProjectDetailPage = "/ProjectHierarchyBrowser/ProjectHierarchyDetail_Project.ascx";
        #endregion Project Details
      
        #region Project Primary Site
        private const string cs_CDRProjectPath = "CDR/ProjectApplicationApplet";

        /// <summary>
        /// Project browsers, chosen by SetProjectDetails in the same parcel, property, asset,
        /// address order.
        /// </summary>
        private const string cs_ProjectAddressPage = cs_CDRProjectPath + "/ProjApplicationViewerAddressBrowser.ascx";
        private const string cs_ProjectParcel = cs_CDRProjectPath + "/ProjApplicationViewerParcelBrowser.ascx";
        private const string cs_ProjectAsset = cs_CDRProjectPath + "/ProjAssetBrowser.ascx";
        private const string cs_ProjectProperty = cs_CDRProjectPath + "/ProjApplicationViewerPropertyBrowser.ascx";
        #endregion Project Primary Site

        #endregion Project

        #region Code

        #region Images
        /// <summary>
        /// Icon given to code enforcement case nodes by SetImagePath.
        /// </summary>
        private const string IDS_TREE_ICON_CODE = "cdrcode";
        #endregion Images

        #region CaseBinding
        /// <summary>
        /// CompList id. ShowProductDetails registers the code enforcement case under it, and the
        /// case viewer methods read the case back through it.
        /// </summary>
        private const string cs_CaseBind = "Case";
        #endregion CaseBinding

        #region Case moniker
        /// <summary>
        /// This Constant represents the moniker of the component Case
        /// inside Server.xml
        /// </summary>
        private const string cs_CaseMoniker = "Welririx.CDR.CodeEnforcement.Case";
        #endregion Case moniker
        
        #region Case Details
        /// <summary>
        /// Detail pane that SetCaseDetails assigns for a code enforcement case.
        /// </summary>
        private const string cs_CaseDetailPage = "/ProjectHierarchyBrowser/ProjectHierarchyDetail_CodeEnforcement.ascx";
        #endregion Case Details

        #region Case Primary Site
        private const string cs_CDRCasePath = "CDR/CodeEnforcementCaseApplet";

        /// <summary>
        /// Case browsers, chosen by SetCaseDetails in the parcel, property, asset, address order.
        /// </summary>
        private const string cs_CaseAddressPage = cs_CDRCasePath + "/CaseViewerAddressBrowser.ascx";
        private const string cs_CaseParcel = cs_CDRCasePath + "/CaseViewerParcelBrowser.ascx";
        private const string cs_CaseAsset = cs_CDRCasePath + "/CaseAssetBrowser.ascx";
        private const string cs_CaseProperty = cs_CDRCasePath + "/CaseViewerPropertyBrowser.ascx";
        #endregion Case Primary Site
        #endregion Code

        #region Business License
        #region Images
        /// <summary>
        /// Icon given to business licence nodes by SetImagePath.
        /// </summary>
        private const string IDS_TREE_ICON_BUSINESS = "cdrlicense";
        #endregion Images

        #region Business License Binding
        /// <summary>
        /// CompList id under which the business licence component is registered and later read
        /// back.
        /// </summary>
        private const string cs_BusinessLicenseBind = "LicenseApplication";
        #endregion Business License Binding

        #region LicenseApplicationMoniker
        /// <summary>
        /// This Constant represents the moniker of the component LicenseApplication
        /// inside Server.xml
        /// </summary>
        private const string cs_BusinessLicenseMoniker = "Welririx.CDR.BusinessLicense.LicenseApplication";
        #endregion LicenseApplication moniker

        #region Business License Details
        /// <summary>
        /// Detail pane that SetBusinessDetails assigns for a business licence.
        /// </summary>
        private const string cs_BusinessLicenseDetailPage = "/ProjectHierarchyBrowser/ProjectHierarchyDetail_BusinessLicense.ascx";
        #endregion Business License Details

        #region Business License Primary Site
        private const string cs_CDRBusinessPath = "CDR/BusinessLicenseApplet";

        /// <summary>
        /// Business licences have only these two primary-site browsers. SetBusinessDetails uses the
        /// asset browser when allowed and the address browser otherwise.
        /// </summary>
        private const string cs_BusinessAddressPage = cs_CDRBusinessPath + "/LicenseApplicationViewerAddressBrowser.ascx";
        private const string cs_BusinessAsset = cs_CDRBusinessPath + "/LicenseAssetBrowser.ascx";        
        #endregion  Business License Primary Site
        #endregion Business License

        #region Trade License
        #region Images
        /// <summary>
        /// Icon given to trade licence nodes by SetImagePath.
        /// </summary>
        private const string IDS_TREE_ICON_TRADE = "cdrtrade";
        #endregion Images

        #region Trade License Binding
        /// <summary>
        /// CompList id under which the trade licence component is registered and later read back.
        /// </summary>
        private const string cs_TradeLicenseBind = "TradeLicense";
        #endregion Trade License Binding

        #region TradeLicense moniker
        /// <summary>
        /// This Constant represents the moniker of the component TradeLicense
        /// inside Server.xml
        /// </summary>
        private const string cs_TradeLicenseMoniker = "Welririx.CDR.TradeLicense.TradeLicense";
        #endregion TradeLicense moniker

        #region Trade License Details
        /// <summary>
        /// Trade licences have a detail page but no primary-site browser constants, so
        /// SetTradeDetails sets no PrimarySitePage.
        /// </summary>
        private const string cs_TradeLicenseDetailPage = "/ProjectHierarchyBrowser/ProjectHierarchyDetail_TradeLicense.ascx";
        #endregion Trade License Details
     
        #endregion Trade License

        #region Use

        #region Images
        /// <summary>
        /// Icon given to use application nodes by SetImagePath.
        /// </summary>
        private const string IDS_TREE_ICON_USE = "cdruse";
        #endregion Images

        #region UseApplicationBinding
        /// <summary>
        /// This Constant represents the alias name of the UseApplication component
        /// inside Prompt.xml to find and load the object
        /// </summary>
        private const string cs_UseBind = "UseApplication";
        #endregion UseApplicationBinding
     
        #region UseApplication moniker
        /// <summary>
        /// This Constant represents the moniker of the component UseApplication
        /// inside Server.xml
        /// </summary>
        private const string cs_UseMoniker = "Welririx.CDR.Use.UseApplication";
        #endregion UseApplication moniker

        #region Use Details
        /// <summary>
        /// Detail pane that SetUseDetails assigns for a use application.
        /// </summary>
        private const string cs_UseDetailPage = "/ProjectHierarchyBrowser/ProjectHierarchyDetail_UsePermits.ascx";
        #endregion Use Details

        #region Use Primary Site
        private const string cs_CDRUsePath = "CDR/UseApplicationApplet";

        /// <summary>
        /// Use browsers, chosen by SetUseDetails in the parcel, property, asset, address order.
        /// </summary>
        private const string cs_UseAddressPage = cs_CDRUsePath + "/UseApplicationViewerAddressBrowser.ascx";
        private const string cs_UseParcel = cs_CDRUsePath + "/UseApplicationViewerParcelBrowser.ascx";
        private const string cs_UseAsset = cs_CDRUsePath + "/UseAssetBrowser.ascx";
        private const string cs_UseProperty = cs_CDRUsePath + "/UseApplicationViewerPropertyBrowser.ascx";
        #endregion Use Primary Site
        #endregion Use

        #region Worker

        #region Images
        /// <summary>
        /// Work orders and service requests are not product families. They appear only as extension
        /// nodes, so they have icons, CompList ids, monikers and detail pages but no primary-site
        /// browsers.
        /// </summary>
        private const string IDS_TREE_ICON_WORKER = "workorder";
        #endregion Images

        #region WorkorderBinding
        /// <summary>
        /// This Constant represents the alias name of the WorkOrder component
        /// inside Prompt.xml to find and load the object
        /// </summary>
        private const string cs_WorkBind = "WorkOrder";
        #endregion WorkorderBinding

        #region Workorder moniker
        /// <summary>
        /// This Constant represents the moniker of the component WorkOrder
        /// inside Server.xml
        /// </summary>
        private const string cs_WorkMoniker = "Welririx.WorkManagement.WorkOrder";
        #endregion Workorder moniker

        #region Work Details
        /// <summary>
        /// Detail pane that SetWorkOrderDetails assigns for a work order node.
        /// </summary>
        private const string cs_WorkDetailPage = "/ProjectHierarchyBrowser/ProjectHierarchyDetail_WorkOrder.ascx";
        #endregion Work Details
  
        #endregion Worker

        #region Service

        #region Images
        /// <summary>
        /// Icon that AddExtensionNode uses for every extension that is not a work order.
        /// </summary>
        private const string IDS_TREE_ICON_SERVICE = "servicerequest";
        #endregion Images

        #region ServiceRequestBinding

        /// <summary>
        /// CompList id shared by the service request viewer methods and ShowProductDetails.
        /// </summary>
        private const string cs_ServiceBind = "ServiceRequest";
        #endregion ServiceRequestBinding

        #region Service moniker
        /// <summary>
        /// This Constant represents the moniker of the component Service
        /// inside Server.xml
        /// </summary>
        private const string cs_ServiceMoniker = "Welririx.CRM.ServiceRequest";
        #endregion Service moniker

        #region Service Details
        /// <summary>
        /// Detail pane that SetServiceRequestDetails assigns for a service request node.
        /// </summary>
        private const string cs_ServiceDetailPage = "/ProjectHierarchyBrowser/ProjectHierarchyDetail_ServiceRequest.ascx";
        #endregion

        #endregion Service

        #endregion

        #region Members

        #region Page members


        #endregion Page members

        #region Business members

        /// <summary>
        /// Family of the record being handled. LoadNode, ShowProductDetails and LoadChildNodes
        /// overwrite it, and CreateNode does too as a side effect, so read it only right after one
        /// of them has set it.
        /// </summary>
        private CDRProductFamily ProductFamily;
        /// <summary>
        /// Backing field for the ProjectService property. It stays null until the first access
        /// resolves it.
        /// </summary>
        private IProjectHierarchyService _projectService;
        /// <summary>
        /// Joins the parts of a tree node id. Product ids are family, application number and ticks.
        /// Extension ids are 0, extension code, number and ticks. Split with
        /// StringSplitOptions.None gets the parts back by position.
        /// </summary>
        public const string seperator = "$$|.";
        #region Non-public members
        /// <summary>
        /// Application number of the current lookup or node. LoadNode sets it from the number box,
        /// and ShowProductDetails and LoadChildNodes set it from node ids. The filter lambdas in
        /// ShowProductDetails read it.
        /// </summary>
        string ApplicationNo = "";
        /// <summary>
        /// Swap command returned by GetDetailInfo. InitialLoad(string) fills the primary-site
        /// browser only while this is non-null.
        /// </summary>
        CmdSwapView cmd;
        /// <summary>
        /// Detail page chosen for the node, relative to PagePath. GetDetailInfo resets it to
        /// NoDetailPage, and then one of the Set...Details methods sets it.
        /// </summary>
        string detailPage = "";
        /// <summary>
        /// Primary-site browser path chosen by the building, planning, project, use, case and
        /// business licence setters and read by InitialLoad(string).
        /// </summary>
        string PrimarySitePage = "";
        /// <summary>
        /// Resource keys that LoadLocalString turns into the messages shown when no valid family is
        /// chosen, no number is entered, or the lookup finds nothing.
        /// </summary>
        string STRING_NOT_VALID_FAMILY = "NotValidCDRFamily";
        string STRING_APP_NUMBER_REQUIRED = "ApplicationRequired";
        string STRING_NO_RECORD_FOUND = "NoRecordFound";
        /// <summary>
        /// Pairs of parent and child node ids already in the tree. LoadChildNodes reloads it from
        /// the Relations session value, and AddTreeNode appends to it and saves it back, so repeats
        /// can be filtered across requests.
        /// </summary>
        List<ProjectHierarchyRelation> lstRelation = new List<ProjectHierarchyRelation>();
        #endregion Non-public members
        #endregion Business members
        #endregion  Members
     
        #region Methods
        #region Welririx Generated Methods

        #region Initialization
        /// <summary>
        /// Points the view at the hierarchy browser page below PagePath.
        /// </summary>
        public override Result InitView()
        {
            // Return the Result.Success or Result.Fail and the page specified in the Result.Data field
            return SetViewPage(PagePath+ "/ProjectHierarchyBrowser/ProjectHierarchyMainBrowser.aspx");
        }

        /// <summary>
        /// Replaces the base page URL with the browser page under PagePath.
        /// </summary>
        protected override string PageUrl
        {
            get
            {
                return PagePath + "//ProjectHierarchyMainBrowser.aspx";
            }
        }
        #endregion Initialization

        #region Generic Events

        /// <summary>
        /// First load of the page. After the base load succeeds, fills the product family drop-down
        /// with one item for each family the current user holds a licence for. Items go in the
        /// order Building, Planning, Project, Use, Code Enforcement, Licensing, Trade Licensing.
        /// Each later item is selected only while SelectedValue is still empty, so the first
        /// licensed family becomes the default. For example, a user licensed only for Planning and
        /// Use gets those two items, with Planning selected.
        /// </summary>
        protected override Result InitialLoad()
        {
            Result r = Result.Success;
            try
            {
                // Nothing is added when the base load fails, and its result is returned unchanged.
                r = base.InitialLoad();
                
                #region User specific code
                #region Other User specific code
                if (r.IsSuccess)
                {
                    // If the drop-down is not found, the list stays empty and the load still
                    // succeeds.
                    DropDownBox _ddbox = (DropDownBox)FindControl(GetDecoratedName("ddbProductFamily"));
                    // Supplies the configured display text for each CDRProductFamily value. The
                    // item value is the family's integer as text, which OnApplicationPopup and
                    // LoadNode read back with Int32.Parse.
                    EnumerationUtil enumUtil = ServerApplication.EnumerationsConfig.GetEnumerationUtil(typeof(CDRProductFamily));

                    if (_ddbox != null)
                    {
                        // Building is checked first and selected outright, so a licensed user
                        // always starts on Building.
                        if (CurrentUser.HasLicense("CDR Building Permits"))
                        {
                            DropDownItem _item = new DropDownItem();
                            _item.ID = "ddiBuilding";
                            _item.Value = ((int)CDRProductFamily.Bld).ToString();
                            _item.Text = enumUtil.GetDisplayText(CDRProductFamily.Bld);
                            _ddbox.Items.Add(_item);
                            _ddbox.SelectedValue = _item.Value;
                        }
                        if (CurrentUser.HasLicense("CDR Planning"))
                        {
                            DropDownItem _item = new DropDownItem();
                            _item.ID = "ddiPlanning";
                            _item.Value = ((int)CDRProductFamily.Plan).ToString();
                            _item.Text = enumUtil.GetDisplayText(CDRProductFamily.Plan);
                            _ddbox.Items.Add(_item);
                            // Selects this family only if no earlier licensed family was selected.
                            if (string.IsNullOrEmpty(_ddbox.SelectedValue))
                            {
                                _ddbox.SelectedValue = _item.Value;
                            }
                        }
                        if (CurrentUser.HasLicense("CDR Project"))
                        {
                            DropDownItem _item = new DropDownItem();
                            _item.ID = "ddiProject";
                            _item.Value = ((int)CDRProductFamily.Proj).ToString();
                            _item.Text = enumUtil.GetDisplayText(CDRProductFamily.Proj);
                            _ddbox.Items.Add(_item);
                            if (string.IsNullOrEmpty(_ddbox.SelectedValue))
                            {
                                _ddbox.SelectedValue = _item.Value;
                            }
                        }
                        if (CurrentUser.HasLicense("CDR Use"))
                        {
                            DropDownItem _item = new DropDownItem();
                            _item.ID = "ddiUse";
                            _item.Value = ((int)CDRProductFamily.Use).ToString();
                            _item.Text = enumUtil.GetDisplayText(CDRProductFamily.Use);
                            _ddbox.Items.Add(_item);
                            if (string.IsNullOrEmpty(_ddbox.SelectedValue))
                            {
                                _ddbox.SelectedValue = _item.Value;
                            }
                        }
                        if (CurrentUser.HasLicense("CDR Code Enforcement"))
                        {
                            DropDownItem _item = new DropDownItem();
                            _item.ID = "ddiCode";
                            _item.Value = ((int)CDRProductFamily.Code).ToString();
                            _item.Text = enumUtil.GetDisplayText(CDRProductFamily.Code);
                            _ddbox.Items.Add(_item);
                            if (string.IsNullOrEmpty(_ddbox.SelectedValue))
                            {
                                _ddbox.SelectedValue = _item.Value;
                            }
                        }
                        if (CurrentUser.HasLicense("CDR Licensing"))
                        {
                            DropDownItem _item = new DropDownItem();
                            _item.ID = "ddiBusinessLicense";
                            _item.Value = ((int)CDRProductFamily.BL).ToString();
                            _item.Text = enumUtil.GetDisplayText(CDRProductFamily.BL);
                            _ddbox.Items.Add(_item);
                            if (string.IsNullOrEmpty(_ddbox.SelectedValue))
                            {
                                _ddbox.SelectedValue = _item.Value;
                            }
                        }
                        if (CurrentUser.HasLicense("CDR Trade Licensing"))
                        {
                            DropDownItem _item = new DropDownItem();
                            _item.ID = "ddiTradeLicense";
                            _item.Value = ((int)CDRProductFamily.TL).ToString();
                            _item.Text = enumUtil.GetDisplayText(CDRProductFamily.TL);
                            _ddbox.Items.Add(_item);
                            if (string.IsNullOrEmpty(_ddbox.SelectedValue))
                            {
                                _ddbox.SelectedValue = _item.Value;
                            }
                        }
                    }

                }        
                #endregion Other User specific code
                #endregion User specific code
            }
            catch (Exception e)
            {
                // Any failure while building the list is shown in an error box, and r keeps
                // whatever the base load returned.
                OpenErrorBox(e);
            }
            return r;
        }
        /// <summary>
        /// When the loaded id contains the main container's name, and only after GetDetailInfo has
        /// set cmd, PrimarySitePage is swapped into the uccPrimarySiteBrowser control. The detail
        /// pane is therefore filled before its primary-site browser.
        /// </summary>
        protected override Result InitialLoad(string id)
        {
            Result result = Result.Success;
            result = base.InitialLoad(id);
            #region User specific code
            if (result.IsSuccess)
            {
                if (id != null && cmd != null && id.IndexOf(cs_MainContainer) != -1
                    && GetDecoratedName("uccPrimarySiteBrowser") != null)
                {
                    result = SwapView(GetDecoratedName("uccPrimarySiteBrowser"), PrimarySitePage);

                }
            }
            #endregion User specific code
            return result;
        }
        /// <summary>
        /// Context menu action on a tree node. Loads the node's record into CompList and, because
        /// infoViewer is true, opens the matching viewer applet instead of changing the detail
        /// pane. An empty or null ActionNodeId leaves the result at Success and opens nothing.
        /// </summary>
        public Result OpenInfoViewerRule()
        {
            Result result = Result.Success;
            #region User specific code
            // The tree state's ActionNodeId is the node whose context menu was used.
            TreeSelectionState treeState = GetControlValue(IDC_CDR_TREE) as TreeSelectionState;
            string sNodeId = treeState.ActionNodeId;
            if (sNodeId != null && sNodeId.Length > 0)
            {
                // Show the current record object in the children applet grid.
                // Get the associated detail page according to the object type
                result = ShowProductDetails(sNodeId,true);
            }
            #endregion User specific code
            return result;
        }
        /// <summary>
        /// This methods navigates back to home page
        /// </summary>
        public void BackToHome()
        {
            // Drops the stored relation pairs and both session values, so a later visit starts
            // with an empty tree and no old family.
            htDeleteNodeIds();
            ClearStateValue("SessionPopupSource");
            ClearStateValue("CDRProduct");
            ReturnToHomePage();
        }
        #endregion Initialization

        #endregion Welririx Generated Methods
    
        #region User Defined Methods
        /// <summary>
        /// This methods opens the application search popup for the selected product family
        /// </summary>
        public Result OnApplicationPopup()
        {
            Result result = Result.Success;

            #region User specific code
            // Two fixed arguments passed as they are to whichever popup applet is chosen below.
            object[] arrArgs = new object[2];
    
            string sApplet = "";
            // The family comes from the drop-down. An empty value shows the invalid-family message
            // and opens nothing.
            string value = GetControlValue<string>("ddbProductFamily");
            if (value == string.Empty)
            {
                OpenMessageBox(LoadLocalString(STRING_NOT_VALID_FAMILY, typeof(ProjectHierarchyMainBrowserApplet)));
            }
            else
            {
                // Each family has its own search popup applet. A family with no case here leaves
                // sApplet empty.
                CDRProductFamily family = (CDRProductFamily)Int32.Parse(value);
                switch (family)
                {
                    #region Building
                    case CDRProductFamily.Bld:
                        sApplet = "Welririx.CDR.Building.BldgApplicationsPopupApplet";
                        break;
                    #endregion Building
                    #region Planning
                    case CDRProductFamily.Plan:
                        sApplet = "Welririx.CDR.Planning.PlanApplicationsPopupApplet";
                        break;
                    #endregion Planning
                    #region Project
                    case CDRProductFamily.Proj:
                        sApplet = "Welririx.CDR.Project.ProjApplicationsPopupApplet";
                        break;
                    #endregion Project
                    #region Use
                    case CDRProductFamily.Use:
                        sApplet = "Welririx.CDR.Use.UseApplicationsPopupApplet";
                        break;
                    #endregion Use
                    #region BL
                    case CDRProductFamily.BL:
                        sApplet = "Welririx.CDR.BusinessLicense.LicensesPopupApplet";
                        break;
                    #endregion BL
                    #region TL
                    case CDRProductFamily.TL:
                        sApplet = "Welririx.CDR.TradeLicense.TradeLicensesPopupApplet";
                        break;
                    #endregion TL
                    #region Code
                    case CDRProductFamily.Code:
                        sApplet = "Welririx.CDR.CodeEnforcement.CodeEnforcementPopupApplet";
                        break;
                    #endregion Code
                }
                arrArgs[0] = true;
                arrArgs[1] = false;
                // Remembers which control opened the popup, so PopupClosed can write the chosen
                // key back into it.
                SaveStateValue("SessionPopupSource", VContext.SourceID);
    
     
                // PopupClosed is registered as the callback that runs when the popup closes.
                result = CallChildApplet(sApplet,
                        new EventDelegate(PopupClosed), arrArgs);

            }
            #endregion User specific code
            return result;
        }
        /// <summary>
        /// Opens the work order viewer for the work order that ShowProductDetails loaded into
        /// CompList. A missing component, or a number of 1 or lower, opens nothing and leaves
        /// Success. The same above-1 test guards every viewer method below.
        /// </summary>
        public Result OnWorkOrderInfoViewer()
        {
            Result result = Result.Success;

            #region User specific code

            IWorkOrder workOrder = (IWorkOrder)CompList.GetByID(cs_WorkBind);
            if (workOrder != null && workOrder.WorkOrderNumber > 1)
            {
                result = CallChildApplet("Welririx.WorkManagement.WorkOrderViewerApplet",
                     null, workOrder.WorkOrderNumber,true);
            }

            #endregion User specific code

            return result;
        }
        /// <summary>
        /// Opens the parcel viewer for the parcel on the loaded service request, using the same
        /// above-1 key test.
        /// </summary>
        public Result OnSRParcelInfoViewer()
        {
            Result result = Result.Success;

            #region User specific code

            IServiceRequest sr = (IServiceRequest)CompList.GetByID(cs_ServiceBind);
            if (sr != null && sr.Parcel.ParcelKey > 1)
            {
                result = CallChildApplet("Welririx.Property.ParcelViewerApplet",
                     null, sr.Parcel.ParcelKey,true);
            }

            #endregion User specific code

            return result;
        }
         
        /// <summary>
        /// Opens the property viewer for the loaded service request's property key.
        /// </summary>
        public Result OnSRPropertyInfoViewer()
        {
            Result result = Result.Success;

            #region User specific code

            IServiceRequest sr = (IServiceRequest)CompList.GetByID(cs_ServiceBind);
            if (sr != null && sr.PropertyKey.PropertyKey > 1)
            {
                result = CallChildApplet("Welririx.Property.PropertyViewerApplet",
                     null, sr.PropertyKey.PropertyKey,true);
            }

            #endregion User specific code

            return result;
        }
       
        /// <summary>
        /// Opens the building application viewer for the record that ShowProductDetails registered
        /// under cs_BuildingBind.
        /// </summary>
        public Result OnBuildingInfoViewer()
        {
            Result result = Result.Success;

            #region User specific code

            IBuildingApplication building = (IBuildingApplication)CompList.GetByID(cs_BuildingBind);
            if (building != null && building.BuildingApplicationKey > 1)
            {
                result = CallChildApplet("Welririx.CDR.Building.BldgApplicationViewerApplet",
                     null, building.BuildingApplicationKey, true);
            }

            #endregion User specific code

            return result;
        }
        /// <summary>
        /// Chooses the address viewer by the family that a Set...Details method saved under
        /// CDRProduct, so it acts on the record last shown in the detail pane. Trade licences have
        /// no case here, so nothing opens for them.
        /// </summary>
        public Result OnAddressInfoViewer()
        {
            Result result = Result.Success;

            #region User specific code

            CDRProductFamily family = (CDRProductFamily)GetStateValue("CDRProduct");
            switch (family)
            {
                #region Building
                case CDRProductFamily.Bld:
                    result = OnBuildingAddressInfoViewer();
                    break;
                #endregion Building
                #region Planning
                case CDRProductFamily.Plan:
                    result = OnPlanningAddressInfoViewer();
                    break;
                #endregion Planning
                #region Project
                case CDRProductFamily.Proj:
                    result = OnProjectAddressInfoViewer();
                    break;
                #endregion Project

                #region Code
                case CDRProductFamily.Code:
                    result = OnCaseAddressInfoViewer();
                    break;
                #endregion Code
                #region BusinessLicense
                case CDRProductFamily.BL:
                    result = OnBusinessAddressInfoViewer();
                    break;
                #endregion BusinessLicense
                #region Use
                case CDRProductFamily.Use:
                    result = OnUseAddressInfoViewer();
                    break;
                #endregion Use
            }
            #endregion User specific code

            return result;
        }

        /// <summary>
        /// Same dispatch for the asset viewer. Trade licences fall to the default and open nothing.
        /// </summary>
        public Result OnAssetInfoViewer()
        {
            Result result = Result.Success;

            #region User specific code

            CDRProductFamily family = (CDRProductFamily)GetStateValue("CDRProduct");
            switch (family)
            {
                #region Building
                case CDRProductFamily.Bld:
                    result = OnBuildingAssetInfoViewer();
                    break;
                #endregion Building
                #region Planning
                case CDRProductFamily.Plan:
                    result = OnPlanningAssetInfoViewer();
                    break;
                #endregion Planning
                #region Project
                case CDRProductFamily.Proj:
                    result = OnProjectAssetInfoViewer();
                    break;
                #endregion Project

                #region Code
                case CDRProductFamily.Code:
                    result = OnCaseAssetInfoViewer();
                    break;
                #endregion Code
                #region BusinessLicense
                case CDRProductFamily.BL:
                    result = OnBusinessAssetInfoViewer();
                    break;
                #endregion BusinessLicense

                #region Use
                case CDRProductFamily.Use:
                    result = OnUseAssetInfoViewer();
                    break;
                #endregion Use

                default:

                    break;
            }
            #endregion User specific code
            return result;
        }

        /// <summary>
        /// Property viewer dispatch. Business and trade licences have no case here, which matches
        /// business licences having no property browser.
        /// </summary>
        public Result OnPropertyInfoViewer()
        {
            Result result = Result.Success;

            #region User specific code

            CDRProductFamily family = (CDRProductFamily)GetStateValue("CDRProduct");
            switch (family)
            {
                #region Building
                case CDRProductFamily.Bld:
                    result = OnBuildingPropertyInfoViewer();
                    break;
                #endregion Building
                #region Planning
                case CDRProductFamily.Plan:
                    result = OnPlanningPropertyInfoViewer();
                    break;
                #endregion Planning
                #region Project
                case CDRProductFamily.Proj:
                    result = OnProjectPropertyInfoViewer();
                    break;
                #endregion Project

                #region Code
                case CDRProductFamily.Code:
                    result = OnCasePropertyInfoViewer();
                    break;
                #endregion Code
                #region Use
                case CDRProductFamily.Use:
                    result = OnUsePropertyInfoViewer();
                    break;
                #endregion Use
                default:

                    break;
            }
            #endregion User specific code

            return result;
        }

        /// <summary>
        /// Parcel viewer dispatch. As with properties, business and trade licences open nothing.
        /// </summary>
        public Result OnParcelInfoViewer()
        {
            Result result = Result.Success;

            #region User specific code

            CDRProductFamily family = (CDRProductFamily)GetStateValue("CDRProduct");
            switch (family)
            {
                #region Building
                case CDRProductFamily.Bld:
                    result = OnBuildingParcelInfoViewer();
                    break;
                #endregion Building
                #region Planning
                case CDRProductFamily.Plan:
                    result = OnPlanningParcelInfoViewer();
                    break;
                #endregion Planning
                #region Project
                case CDRProductFamily.Proj:
                    result = OnProjectParcelInfoViewer();
                    break;
                #endregion Project

                #region Code
                case CDRProductFamily.Code:
                    result = OnCaseParcelInfoViewer();
                    break;
                #endregion Code
                #region Use
                case CDRProductFamily.Use:
                    result = OnUseParcelInfoViewer();
                    break;
                #endregion Use
                default:

                    break;
            }
            #endregion User specific code

            return result;
        }
        
        /// <summary>
        /// Opens the project viewer for the project registered under cs_ProjectBind.
        /// </summary>
        public Result OnProjectInfoViewer()
        {
            Result result = Result.Success;

            #region User specific code

            IProjectApplication project = (IProjectApplication)CompList.GetByID(cs_ProjectBind);
            if (project != null && project.ProjectApplicationKey > 1)
            {
                result = CallChildApplet("Welririx.CDR.Project.ProjApplicationViewerApplet",
                     null, project.ProjectApplicationKey, true);
            }

            #endregion User specific code

            return result;
        }
        /// <summary>
        /// Opens the planning viewer for the application registered under cs_PlanningBind.
        /// </summary>
        public Result OnPlanInfoViewer()
        {
            Result result = Result.Success;

            #region User specific code

            IPlanningApplication plan = (IPlanningApplication)CompList.GetByID(cs_PlanningBind);
            if (plan != null && plan.PlanningApplicationKey > 1)
            {
                result = CallChildApplet("Welririx.CDR.Planning.PlanApplicationViewerApplet",
                     null, plan.PlanningApplicationKey, true);    
            }

            #endregion User specific code

            return result;
        }
        /// <summary>
        /// Opens the trade licence viewer by TradeLicenseKey.
        /// </summary>
        public Result OnTradeInfoViewer()
        {
            Result result = Result.Success;

            #region User specific code

            ITradeLicense trade = (ITradeLicense)CompList.GetByID(cs_TradeLicenseBind);
            if (trade != null && trade.TradeLicenseKey > 1)
            {
                result = CallChildApplet("Welririx.CDR.TradeLicense.TradeLicenseViewerApplet",
                     null, trade.TradeLicenseKey,true);
            }

            #endregion User specific code

            return result;
        }


        /// <summary>
        /// Opens the business licence viewer by LicenseKey.
        /// </summary>
        public Result OnBusinessInfoViewer()
        {
            Result result = Result.Success;

            #region User specific code

            ILicenseApplication license = (ILicenseApplication)CompList.GetByID(cs_BusinessLicenseBind);
            if (license != null && license.LicenseKey > 1)
            {
                result = CallChildApplet("Welririx.CDR.BusinessLicense.LicApplicationViewerApplet",
                     null, license.LicenseKey,true);
            }

            #endregion User specific code

            return result;
        }
        /// <summary>
        /// Service requests are opened by their request number, not by a separate key.
        /// </summary>
        public Result OnServiceInfoViewer()
        {
            Result result = Result.Success;

            #region User specific code

            IServiceRequest sr = (IServiceRequest)CompList.GetByID(cs_ServiceBind);
            if (sr != null && sr.ServiceRequestNumber > 1)
            {
                result = CallChildApplet("Welririx.CRM.SRInfoViewerChildApplet",
                     null, sr.ServiceRequestNumber,true);
            }

            #endregion User specific code

            return result;
        }

        /// <summary>
        /// Opens the case viewer by CaseKey.
        /// </summary>
        public Result OnCaseInfoViewer()
        {
            Result result = Result.Success;

            #region User specific code

            ICase caseApplication = (ICase)CompList.GetByID(cs_CaseBind);
            if (caseApplication != null && caseApplication.CaseKey > 1)
            {
                result = CallChildApplet("Welririx.CDR.CodeEnforcement.CaseViewerApplet",
                     null, caseApplication.CaseKey, true);
            }

            #endregion User specific code

            return result;
        }

        /// <summary>
        /// Opens the use application viewer by UseApplicationKey.
        /// </summary>
        public Result OnUseInfoViewer()
        {
            Result result = Result.Success;

            #region User specific code

            IUseApplication use = (IUseApplication)CompList.GetByID(cs_UseBind);
            if (use != null && use.UseApplicationKey > 1)
            {
                result = CallChildApplet("Welririx.CDR.Use.UseApplicationViewerApplet",
                     null, use.UseApplicationKey,true);
            }


            #endregion User specific code

            return result;
        }
        /// <summary>
        /// Callback for the search popup opened by OnApplicationPopup. When the first argument is a
        /// GridState, its selected key is written into the control saved under SessionPopupSource.
        /// LoadNode(false) then checks the number box and family, looks the application up and
        /// fills the name box, without touching the tree. Any other argument, or none, is ignored.
        /// </summary>
        public Result PopupClosed(params object[] info)
        {
            Result result = Result.Success;

            #region User specific code

            if (info != null && info.Length > 0)
            {
                if (info[0] is GridState)
                {
                    string source = (string)GetStateValue("SessionPopupSource");
                    // Cleared at once, so a later popup cannot reuse this source.
                    ClearStateValue("SessionPopupSource");

                    GridState state = info[0] as GridState;
                    if (state != null)
                    {
                        // The key is converted to text before being put into the source control.
                        result = SetControlValue(source, Converter.CastToString(state.SelectedKey));
                        result = LoadNode(false);
                    }
                }
            }
            #endregion User specific code

            return result;
        }
        #region Find
        /// <summary>
        /// Empties the application name box and then runs the page's default clear.
        /// </summary>
        public Result ClearRule()
        {
            Result result = Result.Success;

            #region User specific code
            result = SetControlValue("ebApplicationName", "");
            result = DefaultClearRule();
            #endregion User specific code

            return result;
        }

        /// <summary>
        /// must Clear any session variables.
        /// </summary>
        protected override void CleanUpStateSettings()
        {
            // Besides the base cleanup, drops the popup source and the saved family.
            // htDeleteNodeIds clears the Relations list on its own.
            base.CleanUpStateSettings();
            ClearStateValue("SessionPopupSource");
            ClearStateValue("CDRProduct");
        }
        #endregion Find

        #region On Select of the product family dropdown menu
        /// <summary>
        /// When the family changes, empties the number and name boxes so a number typed for one
        /// family is not searched under another.
        /// </summary>
        public Result OnSelectProdFamRule()
        {
            Result result = Result.Success;

            #region User specific code
            result = SetControlValueContaining("ebApplicationNo", "");
            result = SetControlValueContaining("ebApplicationName", "");
            #endregion User specific code
            return result;
        }
        #endregion On Select of the product family dropdown menu

        #region Load Tree Rule

        /// <summary>
        /// Search action. LoadNode(true) checks the input, rebuilds the tree from Root and shows
        /// the placeholder detail pane.
        /// </summary>
        public Result LoadTree()
        {
            Result result = Result.Success;
            result = LoadNode(true);

            return result;
        }
        #endregion Load Tree Rule

        #region Load Child Rule

        /// <summary>
        /// Errors while expanding a node are caught. A localized message is loaded and shown, and
        /// the method returns Success so the page is not interrupted.
        /// </summary>
        public Result LoadChildrenRule()
        {
            Result result = Result.Success;

            try
            {
                // ActionNodeId is the node being expanded. A missing tree state leaves Success and
                // adds nothing.
                TreeSelectionState treeState = GetControlValue(IDC_CDR_TREE) as TreeSelectionState;
                if (treeState != null)
                {
                    result = LoadChildNodes(treeState.ActionNodeId);
                }
            }
            catch (Exception)
            {
                string sMsg = "";
                // The message text is the localized string named LoadChildNodes for this class.
                ServerApplication.Strings.LoadLocalString(ref sMsg,this,"LoadChildNodes");
                OpenMessageBox(sMsg);
 
            }
        
            return result;
        }
        #endregion Load Child Rule

        #region Get Detail Information
        /// <summary>
        /// Node click. Resets cmd and detailPage, lets ShowProductDetails load the record and
        /// choose the pages, then swaps the detail page into the main container. The returned
        /// command goes into cmd, which InitialLoad(string) needs before it fills the primary-site
        /// browser. A node whose id leads to no handled family keeps NoDetailPage.
        /// </summary>
        public Result GetDetailInfo()
        {
            Result result = Result.Success;
            // Reset before each swap. SwapView sets it again through its out parameter.
            cmd = null;
            TreeSelectionState treeState = GetControlValue(IDC_CDR_TREE) as TreeSelectionState;
            string sNodeId = treeState.ActionNodeId;
            // Set before ShowProductDetails runs, so a node that picks no page shows the
            // placeholder.
            detailPage = NoDetailPage;
            if (sNodeId != null && sNodeId.Length > 0)
            {
                // Show the current record object in the children applet grid.
                // Get the associated detail page according to the object type

                result = ShowProductDetails(sNodeId,false);
            }
 
            // PagePath is put in front here, which is why the detail page constants start with a
            // slash.
            result = SwapView(cs_MainContainer, PagePath + detailPage, out cmd);

            return result;
        }
        #endregion Get Detail Information

        #region private methods

        #region Show Info Viewers

        #region Building
        /// <summary>
        /// Opens the asset behind a building application. When LinearFromFeet and LinearToFeet are
        /// both zero or less, the plain asset viewer opens. Otherwise the roadway viewer opens with
        /// the from and to distances: from 0 and to 150, for example, fails the both-zero test and
        /// opens the roadway viewer. The project, planning, case, business licence and use versions
        /// below follow the same rule.
        /// </summary>
        private Result OnBuildingAssetInfoViewer()
        {
            Result result = Result.Success;

            #region User specific code

            IBuildingApplication building = (IBuildingApplication)CompList.GetByID(cs_BuildingBind);
            if (building != null && building.Asset.AssetKey > 1)
            {
                // Both distances must be zero or below for the plain asset viewer.
                if (building.LinearFromFeet <= 0 && building.LinearToFeet <= 0)
                {
                    result = CallChildApplet("Welririx.AssetManagement.AssetInfoViewerApplet",
                        null, building.Asset.AssetKey);
                }
                else
                {
                    result = CallChildApplet("Welririx.AssetManagement.Roadway.RoadwayInfoViewerApplet",
                      null, building.Asset.AssetKey, building.LinearFromFeet
                      , building.LinearToFeet, true);
                }
            }

            #endregion User specific code

            return result;
        }

        /// <summary>
        /// Project version of the asset rule: plain viewer when both linear distances are zero or
        /// less, roadway viewer otherwise.
        /// </summary>
        private Result OnProjectAssetInfoViewer()
        {
            Result result = Result.Success;

            #region User specific code

            IProjectApplication project = (IProjectApplication)CompList.GetByID(cs_ProjectBind);
            if (project != null && project.Asset.AssetKey > 1)
            {
                if (project.LinearFromFeet <= 0 && project.LinearToFeet <= 0)
                {
                    result = CallChildApplet("Welririx.AssetManagement.AssetInfoViewerApplet",
                        null, project.Asset.AssetKey);
                }
                else
                {
                    result = CallChildApplet("Welririx.AssetManagement.Roadway.RoadwayInfoViewerApplet",
                      null, project.Asset.AssetKey, project.LinearFromFeet, project.LinearToFeet, true);
                }
            }

            #endregion User specific code

            return result;
        }
  
        /// <summary>
        /// Planning version of the same asset rule.
        /// </summary>
        private Result OnPlanningAssetInfoViewer()
        {
            Result result = Result.Success;

            #region User specific code

            IPlanningApplication plan = (IPlanningApplication)CompList.GetByID(cs_PlanningBind);
            if (plan != null && plan.Asset.AssetKey > 1)
            {
                if (plan.LinearFromFeet <= 0 && plan.LinearToFeet <= 0)
                {
                    result = CallChildApplet("Welririx.AssetManagement.AssetInfoViewerApplet",
                        null, plan.Asset.AssetKey);
                }
                else
                {
                    result = CallChildApplet("Welririx.AssetManagement.Roadway.RoadwayInfoViewerApplet",
                      null, plan.Asset.AssetKey, plan.LinearFromFeet, plan.LinearToFeet, true);
                }
            }

            #endregion User specific code

            return result;
        }

        /// <summary>
        /// Case version of the same asset rule.
        /// </summary>
        private Result OnCaseAssetInfoViewer()
        {
            Result result = Result.Success;

            #region User specific code

            ICase cs = (ICase)CompList.GetByID(cs_CaseBind);
            if (cs != null && cs.Asset.AssetKey > 1)
            {
                if (cs.LinearFromFeet <= 0 && cs.LinearToFeet <= 0)
                {
                    result = CallChildApplet("Welririx.AssetManagement.AssetInfoViewerApplet",
                        null, cs.Asset.AssetKey);
                }
                else
                {
                    result = CallChildApplet("Welririx.AssetManagement.Roadway.RoadwayInfoViewerApplet",
                      null, cs.Asset.AssetKey, cs.LinearFromFeet, cs.LinearToFeet, true);
                }
            }

            #endregion User specific code

            return result;
        }

        /// <summary>
        /// Business licence version of the same asset rule.
        /// </summary>
        private Result OnBusinessAssetInfoViewer()
        {
            Result result = Result.Success;

            #region User specific code

            ILicenseApplication license = (ILicenseApplication)CompList.GetByID(cs_BusinessLicenseBind);
            if (license != null && license.Asset.AssetKey > 1)
            {
                if (license.LinearFromFeet <= 0 && license.LinearToFeet <= 0)
                {
                    result = CallChildApplet("Welririx.AssetManagement.AssetInfoViewerApplet",
                        null, license.Asset.AssetKey);
                }
                else
                {
                    result = CallChildApplet("Welririx.AssetManagement.Roadway.RoadwayInfoViewerApplet",
                      null, license.Asset.AssetKey, license.LinearFromFeet, license.LinearToFeet, true);
                }
            }

            #endregion User specific code

            return result;
        }
        /// <summary>
        /// Use application version of the same asset rule.
        /// </summary>
        private Result OnUseAssetInfoViewer()
        {
            Result result = Result.Success;

            #region User specific code

            IUseApplication use = (IUseApplication)CompList.GetByID(cs_UseBind);
            if (use != null && use.Asset.AssetKey > 1)
            {
                if (use.LinearFromFeet <= 0 && use.LinearToFeet <= 0)
                {
                    result = CallChildApplet("Welririx.AssetManagement.AssetInfoViewerApplet",
                        null, use.Asset.AssetKey);
                }
                else
                {
                    result = CallChildApplet("Welririx.AssetManagement.Roadway.RoadwayInfoViewerApplet",
                      null, use.Asset.AssetKey, use.LinearFromFeet, use.LinearToFeet, true);
                }
            }

            #endregion User specific code

            return result;
        }
        #endregion Asset

        #region Property

        /// <summary>
        /// The property viewers read the property key of the record loaded into CompList for their
        /// family and, like the other viewers, need a key above 1.
        /// </summary>
        private Result OnBuildingPropertyInfoViewer()
        {
            Result result = Result.Success;

            #region User specific code

            IBuildingApplication building = (IBuildingApplication)CompList.GetByID(cs_BuildingBind);
            if (building != null && building.Property.PropertyKey > 1)
            {
                result = CallChildApplet("Welririx.Property.PropertyViewerApplet",
                     null, building.Property.PropertyKey);
            }

            #endregion User specific code

            return result;
        }
        /// <summary>
        /// Project property viewer.
        /// </summary>
        private Result OnProjectPropertyInfoViewer()
        {
            Result result = Result.Success;

            #region User specific code

            IProjectApplication project = (IProjectApplication)CompList.GetByID(cs_ProjectBind);
            if (project != null && project.Property.PropertyKey > 1)
            {
                result = CallChildApplet("Welririx.Property.PropertyViewerApplet",
                     null, project.Property.PropertyKey);
            }

            #endregion User specific code

            return result;
        }
        /// <summary>
        /// Planning property viewer.
        /// </summary>
        private Result OnPlanningPropertyInfoViewer()
        {
            Result result = Result.Success;

            #region User specific code

            IPlanningApplication plan = (IPlanningApplication)CompList.GetByID(cs_PlanningBind);
            if (plan != null && plan.Property.PropertyKey > 1)
            {
                result = CallChildApplet("Welririx.Property.PropertyViewerApplet",
                     null, plan.Property.PropertyKey);
            }

            #endregion User specific code

            return result;
        }
        /// <summary>
        /// Case property viewer.
        /// </summary>
        private Result OnCasePropertyInfoViewer()
        {
            Result result = Result.Success;

            #region User specific code

            ICase cs = (ICase)CompList.GetByID(cs_CaseBind);
            if (cs != null && cs.Property.PropertyKey > 1)
            {
                result = CallChildApplet("Welririx.Property.PropertyViewerApplet",
                     null, cs.Property.PropertyKey);
            }

            #endregion User specific code

            return result;
        }
        /// <summary>
        /// Use application property viewer.
        /// </summary>
        private Result OnUsePropertyInfoViewer()
        {
            Result result = Result.Success;

            #region User specfic code

            IUseApplication use = (IUseApplication)CompList.GetByID(cs_UseBind);
            if (use != null && use.Property.PropertyKey > 1)
            {
                result = CallChildApplet("Welririx.Property.PropertyViewerApplet",
                     null, use.Property.PropertyKey);
            }

            #endregion User specific code

            return result;
        }

        #endregion Property

        #region Parcel

        /// <summary>
        /// The parcel viewers open ParcelViewerApplet with the parcel key of the record loaded for
        /// their family.
        /// </summary>
        private Result OnBuildingParcelInfoViewer()
        {
            Result result = Result.Success;

            #region User specific code

            IBuildingApplication building = (IBuildingApplication)CompList.GetByID(cs_BuildingBind);
            if (building != null && building.Parcel.ParcelKey > 1)
            {
                result = CallChildApplet("Welririx.Property.ParcelViewerApplet",
                     null, building.Parcel.ParcelKey);
            }

            #endregion User specific code

            return result;
        }

        /// <summary>
        /// Project parcel viewer.
        /// </summary>
        private Result OnProjectParcelInfoViewer()
        {
            Result result = Result.Success;

            #region User specific code

            IProjectApplication project = (IProjectApplication)CompList.GetByID(cs_ProjectBind);
            if (project != null && project.Parcel.ParcelKey > 1)
            {
                result = CallChildApplet("Welririx.Property.ParcelViewerApplet",
                     null, project.Parcel.ParcelKey);
            }

            #endregion User specific code

            return result;
        }

        /// <summary>
        /// Planning parcel viewer.
        /// </summary>
        private Result OnPlanningParcelInfoViewer()
        {
            Result result = Result.Success;

            #region User specific code

            IPlanningApplication plan = (IPlanningApplication)CompList.GetByID(cs_PlanningBind);
            if (plan != null && plan.Parcel.ParcelKey > 1)
            {
                result = CallChildApplet("Welririx.Property.ParcelViewerApplet",
                     null, plan.Parcel.ParcelKey);
            }

            #endregion User specific code

            return result;
        }
        /// <summary>
        /// Case parcel viewer.
        /// </summary>
        private Result OnCaseParcelInfoViewer()
        {
            Result result = Result.Success;

            #region User specific code

            ICase cs = (ICase)CompList.GetByID(cs_CaseBind);
            if (cs != null && cs.Parcel.ParcelKey > 1)
            {
                result = CallChildApplet("Welririx.Property.ParcelViewerApplet",
                     null, cs.Parcel.ParcelKey);
            }

            #endregion User specific code

            return result;
        }
        /// <summary>
        /// Use application parcel viewer.
        /// </summary>
        private Result OnUseParcelInfoViewer()
        {
            Result result = Result.Success;

            #region User specific code

            IUseApplication use = (IUseApplication)CompList.GetByID(cs_UseBind);
            if (use != null && use.Parcel.ParcelKey > 1)
            {
                result = CallChildApplet("Welririx.Property.ParcelViewerApplet",
                     null, use.Parcel.ParcelKey);
            }

            #endregion User specific code

            return result;
        }
        #endregion Parcel

        #region Address
       
        /// <summary>
        /// The address viewers pass a trailing true, as the record viewers do. The asset, property
        /// and parcel viewers pass only their key, or the roadway distances.
        /// </summary>
        private Result OnUseAddressInfoViewer()
        {
            Result result = Result.Success;

            #region User specific code

            IUseApplication use = (IUseApplication)CompList.GetByID(cs_UseBind);
            if (use != null && use.Address.AddressKey > 1)
            {
                result = CallChildApplet("Welririx.Property.AddressViewerApplet",
                     null, use.Address.AddressKey,true);
            }

            #endregion User specific code

            return result;
        }
     
        /// <summary>
        /// Planning address viewer.
        /// </summary>
        private Result OnPlanningAddressInfoViewer()
        {
            Result result = Result.Success;

            #region User specific code

            IPlanningApplication plan = (IPlanningApplication)CompList.GetByID(cs_PlanningBind);
            if (plan != null && plan.Address.AddressKey > 1)
            {
                result = CallChildApplet("Welririx.Property.AddressViewerApplet",
                     null, plan.Address.AddressKey,true);
            }

            #endregion User specific code

            return result;
        }
        /// <summary>
        /// Project address viewer.
        /// </summary>
        private Result OnProjectAddressInfoViewer()
        {
            Result result = Result.Success;

            #region User specific code

            IProjectApplication project = (IProjectApplication)CompList.GetByID(cs_ProjectBind);
            if (project != null && project.Address.AddressKey > 1)
            {
                result = CallChildApplet("Welririx.Property.AddressViewerApplet",
                     null, project.Address.AddressKey,true);
            }

            #endregion User specific code

            return result;
        }
        /// <summary>
        /// Building address viewer.
        /// </summary>
        private Result OnBuildingAddressInfoViewer()
        {
            Result result = Result.Success;

            #region User specific code

            IBuildingApplication building = (IBuildingApplication)CompList.GetByID(cs_BuildingBind);
            if (building != null && building.Address.AddressKey > 1)
            {
                result = CallChildApplet("Welririx.Property.AddressViewerApplet",
                     null, building.Address.AddressKey,true);
            }

            #endregion User specific code

            return result;
        }
        /// <summary>
        /// Case address viewer.
        /// </summary>
        private Result OnCaseAddressInfoViewer()
        {
            Result result = Result.Success;

            #region User specific code

            ICase cs = (ICase)CompList.GetByID(cs_CaseBind);
            if (cs != null && cs.Address.AddressKey > 1)
            {
                result = CallChildApplet("Welririx.Property.AddressViewerApplet",
                     null, cs.Address.AddressKey,true);
            }

            #endregion User specific code

            return result;
        }
        /// <summary>
        /// Business licence address viewer.
        /// </summary>
        private Result OnBusinessAddressInfoViewer()
        {
            Result result = Result.Success;

            #region User specific code

            ILicenseApplication license = (ILicenseApplication)CompList.GetByID(cs_BusinessLicenseBind);
            if (license != null && license.Address.AddressKey > 1)
            {
                result = CallChildApplet("Welririx.Property.AddressViewerApplet",
                     null, license.Address.AddressKey,true);
            }

            #endregion User specific code

            return result;
        }
        #endregion Address
        #endregion Show Info Viewers
      


        #region Load Tree vviewer
        /// <summary>
        /// Looks up the application typed in ebApplicationNo for the chosen family. Checks run in
        /// order: an empty number, then an empty family, then the NoData family, and each ends with
        /// a message. On a hit, bAddNode true clears stored relations, resets the tree to Root,
        /// adds the product and shows the placeholder pane. With false, as from PopupClosed, the
        /// tree is left alone. The product's name is written to ebApplicationName, and a miss shows
        /// the no-record message.
        /// </summary>
        private Result LoadNode(bool bAddNode)
        {
            Result result = Result.Success;
            #region User specific code
            // The number is also kept in the ApplicationNo field for the lookup below.
            ApplicationNo = GetControlValueContaining("ebApplicationNo").ToString();
            string value = GetControlValue<string>("ddbProductFamily");
            if (ApplicationNo == string.Empty )
            {
                OpenMessageBox(LoadLocalString(STRING_APP_NUMBER_REQUIRED, typeof(ProjectHierarchyMainBrowserApplet)));
            }
            else  if (value == string.Empty)
            {
                OpenMessageBox(LoadLocalString(STRING_NOT_VALID_FAMILY, typeof(ProjectHierarchyMainBrowserApplet)));
            }
            else
            {
                ICDRProduct prod = null;
                // The drop-down value is the family's integer as text, as set up in InitialLoad.
                ProductFamily = (CDRProductFamily)Int32.Parse(value);

                if (ProductFamily == CDRProductFamily.NoData)
                {
                    OpenMessageBox(LoadLocalString(STRING_NOT_VALID_FAMILY, typeof(ProjectHierarchyMainBrowserApplet)));
                }
                else
                {


                    // prod is filled by reference. A success with no data, or a null product,
                    // counts as not found.
                    result = ProjectService.LoadNode(ProductFamily, ApplicationNo, ref prod);
                
                    if (result.IsSuccess && !result.IsNoDataFound && prod != null)
                    {

                        if (bAddNode)
                        {
                            // Drops the relation pairs of the previous tree before the tree is
                            // reset.
                            htDeleteNodeIds();
                            // Queued as a page command. The product node is added only if the
                            // reset command was accepted.
                            result = Page.AddCommand(new CmdResetNode(IDC_CDR_TREE, IDS_NODE_ROOT));
                            if (result.IsSuccess && !result.IsNoDataFound)
                            {
                                // Adds the product under Root using the field list, which
                                // AddTreeNode saves as the new Relations value.
                                result = AddNode(prod, IDS_NODE_ROOT, lstRelation);
                                // The detail pane goes back to the placeholder, so it does not
                                // keep showing a record from the previous tree.
                                result = SwapView(cs_MainContainer, PagePath + NoDetailPage);
                            }

                        }
                        if (ProductFamily != CDRProductFamily.TL
                            || ProductFamily != CDRProductFamily.Plan)
                        {
                            result = SetControlValue("ebApplicationName", prod.ApplicationName);


                        }
                    }
                    else
                    {
                        // Shown for a failed lookup as well as for an empty one.
                        OpenMessageBox(LoadLocalString(STRING_NO_RECORD_FOUND, typeof(ProjectHierarchyMainBrowserApplet)));
                    }
                }
            }
            #endregion User specific code
            return result;
        }
        #endregion Load Tree vviewer

        #region Set product details

        /// <summary>
        /// Each Set...Details method has two modes. With infoViewer true it only opens the viewer
        /// applet for the record just loaded. Otherwise it sets detailPage, and the product family
        /// setters also pick PrimarySitePage where the family has browsers and save the family
        /// under CDRProduct.
        /// </summary>
        private Result SetWorkOrderDetails(bool infoViewer)
        {
            Result result = Result.Success;
            if (infoViewer)
            {
                result = OnWorkOrderInfoViewer();
            }
            else
            {
                detailPage = cs_WorkDetailPage ;
            }
            
            return result;
        }

        /// <summary>
        /// Service request setter. Like the work order one, it saves no CDRProduct and picks no
        /// primary site.
        /// </summary>
        private Result SetServiceRequestDetails(bool infoViewer)
        {
            Result result = Result.Success;
            if (infoViewer)
            {
                result = OnServiceInfoViewer();
            }
            else
            {
                detailPage = cs_ServiceDetailPage;

            }

            return result;
        }
        /// <summary>
        /// The primary site is picked in priority order: parcel, then property, then asset (only
        /// with the purchased Asset Management server licence), else address. A building with
        /// parcel key 0, property key 57 and asset key 12 gets the property browser.
        /// </summary>
        private Result SetBuildingDetails(bool infoViewer, IBuildingApplication building)
        {
            Result result = Result.Success;
            if (infoViewer)
            {
                result = OnBuildingInfoViewer();
            }
            else
            {
                detailPage = cs_BuildingDetailPage;
                if (building.Parcel.ParcelKey > 1)
                {
                    PrimarySitePage = cs_BuildingParcel;
                }
                else if (building.Property.PropertyKey > 1)
                {
                    PrimarySitePage = cs_BuildingProperty;
                }
                else if (building.Asset.AssetKey > 1
                    && CurrentUser.HasPurchasedServerLicense("Asset Management"))
                {
                    // Reached only when there is no parcel or property above 1 and the Asset
                    // Management server licence has been purchased.
                    PrimarySitePage = cs_BuildingAsset;
                }
                else
                {
                    PrimarySitePage = cs_BuildingAddressPage;
                }
              

                // Saved so the address, asset, property and parcel viewer dispatchers know which
                // CompList record to open.
                SaveStateValue("CDRProduct", CDRProductFamily.Bld);
            }
            return result;
        }

        /// <summary>
        /// Project setter, with the same parcel, property, asset, address priority as buildings.
        /// </summary>
        private Result SetProjectDetails(bool infoViewer, IProjectApplication project)
        {
            Result result = Result.Success;
            if (infoViewer)
            {
                result = OnProjectInfoViewer();
            }
            else
            {
                detailPage = cs_ProjectDetailPage;
                if (project.Parcel.ParcelKey > 1)
                {
                    PrimarySitePage = cs_ProjectParcel;
                }
                else if (project.Property.PropertyKey > 1)
                {
                    PrimarySitePage = cs_ProjectProperty;
                }
                else if (project.Asset.AssetKey > 1
                    && CurrentUser.HasPurchasedServerLicense("Asset Management"))
                {
                    PrimarySitePage = cs_ProjectAsset;
                }
                else
                {
                    PrimarySitePage = cs_ProjectAddressPage;
                }

                SaveStateValue("CDRProduct", CDRProductFamily.Proj);
            }
            return result;
        }
        /// <summary>
        /// Planning setter, with the same priority order.
        /// </summary>
        private Result SetPlanningDetails(bool infoViewer, IPlanningApplication plan)
        {
            Result result = Result.Success;
            if (infoViewer)
            {
                result = OnPlanInfoViewer();
            }
            else
            {
                detailPage = cs_PlanningDetailPage;
                if (plan.Parcel.ParcelKey > 1)
                {
                    PrimarySitePage = cs_PlanningParcel;
                }
                else if (plan.Property.PropertyKey > 1)
                {
                    PrimarySitePage = cs_PlanningProperty;
                }
                else if (plan.Asset.AssetKey > 1
                    && CurrentUser.HasPurchasedServerLicense("Asset Management"))
                {
                    PrimarySitePage = cs_PlanningAsset;
                }
                else
                {
                    PrimarySitePage = cs_PlanningAddressPage;
                }

                SaveStateValue("CDRProduct", CDRProductFamily.Plan);
            }
            return result;
        }
        /// <summary>
        /// Trade licences get a detail page and a saved family but leave PrimarySitePage unchanged.
        /// </summary>
        private Result SetTradeDetails(bool infoViewer)
        {
            Result result = Result.Success;
            if (infoViewer)
            {
                result = OnTradeInfoViewer();
            }
            else
            {
                detailPage = cs_TradeLicenseDetailPage;
                SaveStateValue("CDRProduct", CDRProductFamily.TL);
            }
            return result;
        }
        /// <summary>
        /// Business licences skip the parcel and property checks: the asset browser with the Asset
        /// Management licence, else the address browser.
        /// </summary>
        private Result SetBusinessDetails(bool infoViewer, ILicenseApplication license)
        {
            Result result = Result.Success;
            if (infoViewer)
            {
                result = OnBusinessInfoViewer();
            }
            else
            {
                detailPage = cs_BusinessLicenseDetailPage;
                if (license.Asset.AssetKey > 1
                      && CurrentUser.HasPurchasedServerLicense("Asset Management"))
                {
                    PrimarySitePage = cs_BusinessAsset;
                }
                else
                {
                    PrimarySitePage = cs_BusinessAddressPage;
                }
                SaveStateValue("CDRProduct", CDRProductFamily.BL);
            }
            return result;
        }
        /// <summary>
        /// Use application setter, with the parcel, property, asset, address priority.
        /// </summary>
        private Result SetUseDetails(bool infoViewer, IUseApplication use)
        {
            Result result = Result.Success;
            if (infoViewer)
            {
                result = OnUseInfoViewer();
            }
            else
            {
                detailPage = cs_UseDetailPage;
                if (use.Parcel.ParcelKey > 1)
                {
                    PrimarySitePage = cs_UseParcel;
                }
                else if (use.Property.PropertyKey > 1)
                {
                    PrimarySitePage = cs_UseProperty;
                }
                else if (use.Asset.AssetKey > 1
                      && CurrentUser.HasPurchasedServerLicense("Asset Management"))
                {
                    PrimarySitePage = cs_UseAsset;
                }
                else
                {
                    PrimarySitePage = cs_UseAddressPage;
                }
                SaveStateValue("CDRProduct", CDRProductFamily.Use);
            }
            return result;
        }
        /// <summary>
        /// Case setter, with the same priority and the Code family saved.
        /// </summary>
        private Result SetCaseDetails(bool infoViewer, ICase caseApp)
        {
            Result result = Result.Success;
            if (infoViewer)
            {
                result = OnCaseInfoViewer();
            }
            else
            {
                detailPage = cs_CaseDetailPage;
                if (caseApp.Parcel.ParcelKey > 1)
                {
                    PrimarySitePage = cs_CaseParcel;
                }
                else if (caseApp.Property.PropertyKey > 1)
                {
                    PrimarySitePage = cs_CaseProperty;
                }
                else if (caseApp.Asset.AssetKey > 1
                      && CurrentUser.HasPurchasedServerLicense("Asset Management"))
                {
                    PrimarySitePage = cs_CaseAsset;
                }
                else
                {
                    PrimarySitePage = cs_CaseAddressPage;
                }
                SaveStateValue("CDRProduct", CDRProductFamily.Code);
            }
            return result;
        }
        #endregion Set product details

        #region Node pane
        /// <summary>
        /// Decodes a node id and loads its record into the component registered in CompList for
        /// that type, then hands off to the matching setter. An existing component is cleared and
        /// reused; otherwise a new one is created and registered. With infoViewer false the setter
        /// chooses pages for GetDetailInfo, and with true it opens a viewer. Ids with no seperator
        /// after position 0, such as Root, do nothing.
        /// </summary>
        private Result ShowProductDetails(string node,bool infoViewer)
        {
            Result result = Result.Success;
            // IndexOf must be above 0, so an id that begins with seperator is skipped as well.
            if (node.IndexOf(seperator) > 0)
            {
                // The first part is the family integer. For example, an id of 2, seperator, A100,
                // seperator and a tick count gives family value 2 and application number A100.
                ProductFamily = (CDRProductFamily)Int32.Parse(node.Split(new string[] { seperator }, StringSplitOptions.None)[0]);
                // Holds the single filter added below, which is then passed to the component's
                // Load.
                DBOperativeCollection opColl = new DBOperativeCollection();
                opColl.Clear();

                // This branch reads ids laid out as AddExtensionNode builds them: index 1 is the
                // ProjectExtension code and index 2 the number.
                if (ProductFamily == CDRProductFamily.NoData)
                {
                    //workorder , SR
                    ApplicationNo = (node.Split(new string[] { seperator }, StringSplitOptions.None)[2]);
                    ProjectExtension extn = (ProjectExtension) Int32.Parse( node.Split(new string[] { seperator }, StringSplitOptions.None)[1]);
                    // Any extension other than WO is treated as a service request.
                    if (extn == ProjectExtension.WO)
                    {
                        IWorkOrder workOrder = (IWorkOrder)CompList.GetByID(cs_WorkBind);
                        if (workOrder != null)
                        {   // Make the entity empty as it is not required
                            // Reusing the registered component keeps the CompList id the same, so
                            // the work order viewer finds the newly loaded record under
                            // cs_WorkBind.
                            workOrder.Clear();

                        }
                        else
                        {   // Create a new entity
                            workOrder = (IWorkOrder)NewComponent(cs_WorkMoniker);

                            CompList.Add(workOrder, cs_WorkBind);
                        }

                        // Work order numbers are compared as integers, so ApplicationNo is parsed
                        // inside the filter.
                        opColl.Add<IWorkOrder>(application => application.WorkOrderNumber == Int32.Parse(ApplicationNo));

                        // Fills the component from the filter on the work order number.
                        workOrder.Load(opColl);

                        result = SetWorkOrderDetails(infoViewer);
                    }
                    else
                    {
                        // Service requests use the same pattern: clear or create, register, filter
                        // on the request number, load.
                        IServiceRequest sr = (IServiceRequest)CompList.GetByID(cs_ServiceBind);
                        if (sr != null)
                        {   // Make the entity empty as it is not required
                            sr.Clear();

                        }
                        else
                        {   // Create a new entity
                            sr = (IServiceRequest)NewComponent(cs_ServiceMoniker);

                            CompList.Add(sr, cs_ServiceBind);
                        }

                        opColl.Add<IServiceRequest>(application => application.ServiceRequestNumber == Int32.Parse(ApplicationNo));

                        sr.Load(opColl);

                        result = SetServiceRequestDetails(infoViewer);
                    }
                }
                else
                {
                    // Product ids hold the number at index 1; the tick count after it is not
                    // needed here.
                    ApplicationNo = node.Split(new string[] { seperator }, StringSplitOptions.None)[1] ;

                    // Each family branch below clears or creates its component, filters on the
                    // number, loads it, then calls its setter.
                    if (ProductFamily == CDRProductFamily.Bld)
                    {
                        IBuildingApplication building = (IBuildingApplication)CompList.GetByID(cs_BuildingBind);
                        if (building != null)
                        {   // Make the entity empty as it is not required
                            building.Clear();

                        }
                        else
                        {   // Create a new entity
                            building = (IBuildingApplication)NewComponent(cs_BuildingMoniker);

                            CompList.Add(building, cs_BuildingBind);
                        }

                        // Building, planning, project and use applications match on
                        // ApplicationNumber. Cases match on CaseNumber, and both licence types on
                        // LicenseNumber.
                        opColl.Add<IBuildingApplication>(application => application.ApplicationNumber == ApplicationNo);

                        building.Load(opColl);

                        // The loaded building is passed on so its parcel, property and asset keys
                        // can choose the primary site.
                        result = SetBuildingDetails(infoViewer,building);
                    }
                    else if (ProductFamily == CDRProductFamily.Plan)
                    {
                        IPlanningApplication plan = (IPlanningApplication)CompList.GetByID(cs_PlanningBind);
                        if (plan != null)
                        {   // Make the entity empty as it is not required
                            plan.Clear();

                        }
                        else
                        {   // Create a new entity
                            plan = (IPlanningApplication)NewComponent(cs_PlanningMoniker);

                            CompList.Add(plan, cs_PlanningBind);
                        }

                        opColl.Add<IPlanningApplication>(application => application.ApplicationNumber == ApplicationNo);

                        plan.Load(opColl);

                        result = SetPlanningDetails(infoViewer, plan);

                    }
                    else if (ProductFamily == CDRProductFamily.Proj)
                    {
                        IProjectApplication project = (IProjectApplication)CompList.GetByID(cs_ProjectBind);
                        if (project != null)
                        {   // Make the entity empty as it is not required
                            project.Clear();

                        }
                        else
                        {   // Create a new entity
                            project = (IProjectApplication)NewComponent(cs_ProjectMoniker);

                            CompList.Add(project, cs_ProjectBind);
                        }

                        opColl.Add<IProjectApplication>(application => application.ApplicationNumber == ApplicationNo);

                        project.Load(opColl);

                        result = SetProjectDetails(infoViewer, project);
                    }
                    else if (ProductFamily == CDRProductFamily.Code)
                    {
                        ICase caseApp = (ICase)CompList.GetByID(cs_CaseBind);
                        if (caseApp != null)
                        {   // Make the entity empty as it is not required
                            caseApp.Clear();

                        }
                        else
                        {   // Create a new entity
                            caseApp = (ICase)NewComponent(cs_CaseMoniker);

                            CompList.Add(caseApp, cs_CaseBind);
                        }

                        // Cases are filtered on CaseNumber rather than ApplicationNumber.
                        opColl.Add<ICase>(application => application.CaseNumber == ApplicationNo);

                        caseApp.Load(opColl);

                        result = SetCaseDetails(infoViewer, caseApp);
                    }
                    else if (ProductFamily == CDRProductFamily.BL)
                    {
                        ILicenseApplication license = (ILicenseApplication)CompList.GetByID(cs_BusinessLicenseBind);
                        if (license != null)
                        {   // Make the entity empty as it is not required
                            license.Clear();

                        }
                        else
                        {   // Create a new entity
                            license = (ILicenseApplication)NewComponent(cs_BusinessLicenseMoniker);

                            CompList.Add(license, cs_BusinessLicenseBind);
                        }

                        // Business licences are filtered on LicenseNumber.
                        opColl.Add<ILicenseApplication>(application => application.LicenseNumber == ApplicationNo);

                        license.Load(opColl);

                        result = SetBusinessDetails(infoViewer, license);
                    }
                    else if (ProductFamily == CDRProductFamily.TL)
                    {
                        ITradeLicense trade = (ITradeLicense)CompList.GetByID(cs_TradeLicenseBind);
                        if (trade != null)
                        {   // Make the entity empty as it is not required
                            trade.Clear();

                        }
                        else
                        {   // Create a new entity
                            trade = (ITradeLicense)NewComponent(cs_TradeLicenseMoniker);

                            CompList.Add(trade, cs_TradeLicenseBind);
                        }

                        // Trade licences are also filtered on LicenseNumber. The setter gets no
                        // component because it chooses no primary site.
                        opColl.Add<ITradeLicense>(application => application.LicenseNumber == ApplicationNo);
                        trade.Load(opColl);
                        result = SetTradeDetails(infoViewer);
                    }
                    else if (ProductFamily == CDRProductFamily.Use)
                    {
                        IUseApplication use = (IUseApplication)CompList.GetByID(cs_UseBind);
                        if (use != null)
                        {   // Make the entity empty as it is not required
                            use.Clear();

                        }
                        else
                        {   // Create a new entity
                            use = (IUseApplication)NewComponent(cs_UseMoniker);

                            CompList.Add(use, cs_UseBind);
                        }

                        opColl.Add<IUseApplication>(application => application.ApplicationNumber == ApplicationNo);
                        use.Load(opColl);
                        result = SetUseDetails(infoViewer, use);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Expands a product node. Parses the family and number from its id, asks the service for
        /// related products and extensions, and adds them under the node. A product child is added
        /// only if no saved relation pairs this node with the same application. When nothing is
        /// returned, or every product is skipped, the node is marked with CmdNoMoreTreeNodes.
        /// </summary>
        private Result LoadChildNodes(string sNodeId)
        {
            // Stays NoDataFound only until the service call replaces it.
            Result result = Result.NoDataFound;
            int icount = 0;
            // Index 1 is the number and index 0 the family, as CreateNode builds product ids.
            ApplicationNo = (sNodeId.Split(new string[] { seperator }, StringSplitOptions.None)[1]);
            ProductFamily = (CDRProductFamily) Int32.Parse( sNodeId.Split(new string[] { seperator }, StringSplitOptions.None)[0]);
            IList<ICDRProduct> lstNode = new List<ICDRProduct>();
            IList<IProjectHierarchyExtension> lstExtn = new List<IProjectHierarchyExtension>();
            // Both lists are filled by reference. A failed call leaves the tree unchanged and
            // returns that result.
            result = ProjectService.LoadAllRelationships(ProductFamily, 
                ApplicationNo, ref lstNode, ref lstExtn);

            if (result.IsSuccess)
            {
                // With nothing related, the node is marked as having no children.
                if (lstNode.Count == 0 && lstExtn.Count == 0)
                {
                    NoMoreTreeNodes(sNodeId);
                }
                else
                {

                    if (lstNode.Count > 0)
                    {
                        // Taken from session, where AddTreeNode last saved it. A new list is used
                        // when none is stored.
                        lstRelation = GetStateValue("Relations") as List<ProjectHierarchyRelation>;
                        if (lstRelation == null)
                        {
                            lstRelation = new List<ProjectHierarchyRelation>();
                        }

                        foreach (ICDRProduct node in lstNode)
                        {
                            // The node built here is used only for its id. AddNode builds another
                            // node whose tick count may differ, so comparisons strip the time part
                            // with RemoveTime. CreateNode also resets the ProductFamily field as a
                            // side effect.
                            String sGeneratedNodeId = CreateNode(node, true).NodeId;

                            #region Check to avoid infinite loop - checks to see that the parent and childs are not the same
                            String removedChild = RemoveTime(sGeneratedNodeId);

                            // Matches saved pairs whose CurrentNode is the node being expanded and
                            // whose Parent, without its tick count, names the same family and
                            // number as the candidate child. Any match skips the child.
                            IEnumerable<ProjectHierarchyRelation> query = lstRelation.Where(x => x.CurrentNode == sNodeId && RemoveTime(x.Parent) == removedChild);

                            #endregion checks to see that parents and childs are not the same

                            // icount counts the children actually added.
                            if (query.Count() == 0)
                        {
                            icount++; 
                            result = AddNode(node, sNodeId, lstRelation);
                        }
                        }
                        // If every returned product was skipped, the node is marked with
                        // CmdNoMoreTreeNodes, although extension nodes may still be added below
                        // it.
                        if (icount == 0)
                        {
                            result = NoMoreTreeNodes(sNodeId);
                        }
                    }
                    // Work orders and service requests are added after the products, each as a
                    // leaf.
                    if (lstExtn.Count > 0)
                    {
                        foreach (IProjectHierarchyExtension ex in lstExtn)
                        {
                         
                            result = AddExtensionNode(ex, sNodeId);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Builds a node with a fresh tick count and adds it under sNodeId through AddTreeNode,
        /// which records the pair in the given list. The parameter hides the field of the same
        /// name.
        /// </summary>
        private Result AddNode(ICDRProduct prod,
            string sNodeId, List<ProjectHierarchyRelation> lstRelation)
        {
            Result result = Result.NoDataFound;
            
            result = AddTreeNode(sNodeId, CreateNode(prod, true), lstRelation);

            return result;
        }

        /// <summary>
        /// Strips the tick count from a node id by keeping its first two parts. For example, family
        /// 2, seperator, A100, seperator, 638000 becomes family 2, seperator, A100. An id without
        /// seperator, such as Root, comes back unchanged.
        /// </summary>
        private string RemoveTime(string sNodeid)
        {
            string strNodeid = "";
            string[] arr = sNodeid.Split(new string[] { seperator }, StringSplitOptions.None);

            if (arr.Length == 1)
            {
                strNodeid = sNodeid;
            }
            else
            {
                // With three or more parts, everything after the second part is dropped.
                strNodeid = arr[0] + seperator + arr[1];
            }

            return strNodeid;
        }

        /// <summary>
        /// Builds the tree node for a product. The label is a space, then the number, the type and
        /// the milestone in parentheses, for example " A100 Residential (Review)". The id is the
        /// family integer, seperator and the number, plus seperator and DateTime.Now.Ticks when
        /// bAddTime is true, which keeps ids distinct when one application appears in several
        /// places.
        /// </summary>
        private TreeNodeWeb CreateNode(ICDRProduct prod, bool bAddTime)
        {
            string sNodeId, sNodeLabel;
            string sLabel = prod.ApplicationNumber + " " + prod.ApplicationType
                + " (" + prod.CurrentMilestone + ")";
            // The service maps the product to its family. This overwrites the ProductFamily field,
            // which callers such as LoadChildNodes also use.
            this.ProductFamily = ProjectService.TranslateCDRProduct(prod);
            sNodeId = ((int)ProductFamily).ToString()+ seperator + prod.ApplicationNumber;
            if (bAddTime)
            {
                sNodeId = sNodeId + seperator + DateTime.Now.Ticks;
 
            }
            sNodeLabel = " " + sLabel;
            // The icon comes from the same family, through SetImagePath.
            return new TreeNodeWeb(sNodeId, sNodeLabel) { IconUrl = SetImagePath(this.ProductFamily) };
        }

        /// <summary>
        /// Adds a work order or service request under sNodeId. Work orders are labelled with
        /// number, activity code and milestone; service requests with number and type. The id is 0,
        /// seperator, extension code, seperator, number, seperator, ticks, which ShowProductDetails
        /// decodes. The node is then marked as a leaf and is not recorded in the Relations list.
        /// </summary>
        private Result AddExtensionNode(IProjectHierarchyExtension extension,
           string sNodeId)
        {
            string sNodeId1, sNodeLabel;
            Result result = Result.NoDataFound;
            string icon = "";
            string sLabel = "";
            string sExtension = "";
            // The service decides which ProjectExtension this extension is. Only WO is handled
            // apart; everything else is treated as a service request.
            ProjectExtension extn = ProjectService.TranslateProjectExtension(extension);
            TreeNodeWeb newNode;
            if (extn == ProjectExtension.WO)
            {
                sLabel = extension.ApplicationNumber + " " + extension.ActivityCode
                    + " (" + extension.CurrentMilestone + ")";
                // The leading 0 takes the family's place, so the id has one more part than a
                // product id.
                sExtension = 0.ToString() + seperator +
                    (int)extn;
                icon = IDS_TREE_ICON_WORKER;
           }
            else
            {
                sLabel = extension.ApplicationNumber + " " + extension.ApplicationType;
                sExtension = 0.ToString() + seperator +
                   (int)extn;
                icon = IDS_TREE_ICON_SERVICE;

            }
                
            // Ticks are added so repeated extensions under different parents still get distinct
            // ids.
            sNodeId1 = sExtension + seperator+extension.ApplicationNumber
                + seperator + DateTime.Now.Ticks; 
            sNodeLabel = " " + sLabel;
            newNode = new TreeNodeWeb(sNodeId1, sNodeLabel);
            newNode.IconUrl = icon;
            result = AddExtensionTreeNode(sNodeId, newNode);

            // New extension nodes are marked at once as having no children.
            result = NoMoreTreeNodes(sNodeId1);
            return result;
        }
        #region Tree Node
        /// <summary>
        /// Empties and removes the Relations session list. Does nothing if none is stored.
        /// </summary>
        private void htDeleteNodeIds()
        {
            List<ProjectHierarchyRelation> _lstRelation = GetStateValue("Relations") as List<ProjectHierarchyRelation>;
            if (_lstRelation != null)
            {
                _lstRelation.Clear();
                ClearStateValue("Relations");
            }
        }
        /// <summary>
        /// Attaches the Open InfoViewer context command, queues CmdAddTreeNode under sNodeId and,
        /// if the command is accepted, records the parent and new node ids. The list is saved to
        /// Relations whether or not the add succeeded.
        /// </summary>
        private Result AddTreeNode(string sNodeId, TreeNodeWeb treenode, 
            List<ProjectHierarchyRelation> lstRelation)
        {
            Result result = Result.Success;
            
            MenuCommand openInfoViewer;
            // The command's handler name must match the public OpenInfoViewerRule method.
            openInfoViewer = new MenuCommand("Open InfoViewer", "OpenInfoViewerRule");
            treenode.ContextMenu.Add(openInfoViewer);
            // Tree changes are queued as page commands through VContext.Page, not applied
            // directly.
            result = VContext.Page.AddCommand(new CmdAddTreeNode(IDC_CDR_TREE, sNodeId, treenode));

            if (result.IsSuccess)
            {
                ProjectHierarchyRelation rel = new ProjectHierarchyRelation(sNodeId, treenode.NodeId);
                lstRelation.Add(rel);
            }
            SaveStateValue("Relations", lstRelation);
            return result;
        }

        /// <summary>
        /// Same as AddTreeNode but keeps no relation pair, since extension nodes never take part in
        /// the repeat check.
        /// </summary>
        private Result AddExtensionTreeNode(string sNodeId, TreeNodeWeb treenode)
        {
            Result result = Result.Success;

            MenuCommand openInfoViewer;
            openInfoViewer = new MenuCommand("Open InfoViewer", "OpenInfoViewerRule");
            treenode.ContextMenu.Add(openInfoViewer);
            result = VContext.Page.AddCommand(new CmdAddTreeNode(IDC_CDR_TREE, sNodeId, treenode));

           
            return result;
        }

        /// <summary>
        /// Marks a node as having no children and gives it the Open InfoViewer context command
        /// through CmdAddTreeContextMenuCommands.
        /// </summary>
        private Result NoMoreTreeNodes(string sNodeId)
        {
            Result result = Result.Success;
            MenuCommand openInfoViewer;
            MenuCommandCollection menucols;
            openInfoViewer = new MenuCommand("Open InfoViewer", "OpenInfoViewerRule");
            menucols = new MenuCommandCollection();
            menucols.Add(openInfoViewer);

            result = VContext.Page.AddCommand(new CmdNoMoreTreeNodes(IDC_CDR_TREE, sNodeId));
        
            // The two command results are combined with the Result type's += operator.
            result += VContext.Page.AddCommand(new CmdAddTreeContextMenuCommands(IDC_CDR_TREE, sNodeId, true, menucols));
         
            return result;
        }
        #endregion Tree Node


        /// <summary>
        /// Maps a product family to its icon name. Families with no case here, such as NoData, get
        /// an empty string.
        /// </summary>
        private string SetImagePath(CDRProductFamily family)
        {
            string path = "";
            switch (family)
            {
                #region Building
                case CDRProductFamily.Bld:
                    path = IDS_TREE_ICON_BUILDING;
                    break;
                #endregion Building
                #region Planning
                case CDRProductFamily.Plan:
                    path = IDS_TREE_ICON_PLANNING;
                    break;
                #endregion Planning
                #region Project
                case CDRProductFamily.Proj:
                    path = IDS_TREE_ICON_PROJECT;
                    break;
                #endregion Project

                #region BL
                case CDRProductFamily.BL:
                    path = IDS_TREE_ICON_BUSINESS;
                    break;
                #endregion BL
                #region TL
                case CDRProductFamily.TL:
                    path = IDS_TREE_ICON_TRADE;
                    break;
                #endregion TL
                #region Use
                case CDRProductFamily.Use:
                    path = IDS_TREE_ICON_USE;
                    break;
                #endregion Use
                #region Code
                case CDRProductFamily.Code:
                    path = IDS_TREE_ICON_CODE;
                    break;
                #endregion Code

            }
            return path;
        }

        #region Properties
        /// <summary>
        /// Resolves the hierarchy service from ServerApplication on first use and gives it the
        /// current user. A service set through the setter is used as given, without this class
        /// setting its UserInfo. If resolution returns null, the next access tries again.
        /// </summary>
        public IProjectHierarchyService ProjectService
        {
            get
            {
                if (_projectService == null)
                {
                    _projectService = Welririx.Core.ServerApplication.Resolve<IProjectHierarchyService>();
                    if (_projectService != null)
                    {
                        // UserInfo is set only once, when the service is first resolved.
                        _projectService.UserInfo = CurrentUser;
                    }
                }
                return _projectService;
            }
            // Replaces the service, for example with a different IProjectHierarchyService
            // implementation.
            set
            {
                _projectService = value;
            }
        }
        #endregion Properties
        #endregion Node pane

        #endregion private methods

        #endregion User Defined Methods

        #endregion Methods
    }
}
