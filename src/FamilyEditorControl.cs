/*
 * Manages a grid of links between the current application and records in other product families,
 * with add, edit and delete rights per family taken from the parent's "RelatedGridSettings"
 * property. SetDefaultValues registers a link collection under a fixed ID. InitViewEx loads that
 * collection for the application key, saves the key and settings in state, and counts the families
 * that allow adding. InitialLoad then applies the title and rights to the grid. Add and update
 * open an editor child applet, and its close callback refreshes the grid and may ask the parent to
 * reload; delete and show act directly. The other two classes only carry empty Page_Load handlers.
 */
using System;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI.Web;
using Welririx.UI.Web.Attributes;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Welririx.Core.Data;
using Welririx.CDR;
using Welririx.CDR.Common;

namespace Welririx.CDR
{
    #region RelatedApplications

    public class RelatedApplicationsEditor : Welririx.UI.Web.Controls.Page
    {
        private void Page_Load(object sender, System.EventArgs e)
        {
            // Put user code to initialize the page here
        }        
    }

    #endregion

    [Serializable()]
    public abstract class RelatedApplicationsGrid : System.Web.UI.UserControl
    {
        private void Page_Load(object sender, System.EventArgs e)
        {
            // Put user code to initialize the page here
        }

        #region Web Form Designer generated code
        protected override void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            // InitializeComponent runs first, so Page_Load is attached to Load before the base
            // initialisation goes on.
            base.OnInit(e);
        }
        		
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {    
            this.Load += new System.EventHandler(this.Page_Load);

        }
        #endregion
    }
    
    public class RelatedApplicationsGridApplet : ContainedVisualApplet
    {
        #region Members

        /// <summary>
        /// ID under which the link collection is stored in CompList and found again by every
        /// handler below.
        /// </summary>
        private const string LINKEDAPPS = "LinkedApplications";
        /// <summary>
        /// Moniker passed to NewComponent to create the link collection in SetDefaultValues.
        /// </summary>
        private const string m_LinkedAppsMoniker = "Welririx.CDR.ApplicationRelatedLinkCollection";
        /// <summary>
        /// State key holding the RelatedApplications settings behind GridSettings.
        /// </summary>
        private const string m_Settings = "GridSettings";

        /// <summary>
        /// State key holding the application key saved in InitViewEx and read back as an int in
        /// OnAddLink.
        /// </summary>
        private const string STATE_VALUE_ID_APKEY = "APKEY";
        /// <summary>
        /// Number of configured families whose bCanAdd is set. It is counted in InitViewEx, and
        /// InitialLoad turns grid adding off when it is 0.
        /// </summary>
        public int nFamilesCanAdd;

        #endregion

        #region Helper Methods

        /// <summary>
        /// Maps a family name to its CDRProductFamily code by exact, case-sensitive comparison. For
        /// example, "Building" gives (int)CDRProductFamily.Building, while "building" or an unknown
        /// name leaves the result at 0. The literals match the enum member names, which are the
        /// same strings OnShowApplication gets from ToString().
        /// </summary>
        public int GetProductFamily(string ProductFamilyName)
        {
            int ProductFamily = 0;
            if (ProductFamilyName == "Use")
                ProductFamily = (int)CDRProductFamily.Use;
            else if (ProductFamilyName == "Planning")
                ProductFamily = (int)CDRProductFamily.Planning;
            else if (ProductFamilyName == "CodeEnforcement")
                ProductFamily = (int)CDRProductFamily.CodeEnforcement;
            else if (ProductFamilyName == "TradeLicense")
                ProductFamily = (int)CDRProductFamily.TradeLicense;
            else if (ProductFamilyName == "BusinessLicense")
                ProductFamily = (int)CDRProductFamily.BusinessLicense;
            else if (ProductFamilyName == "Building")
                ProductFamily = (int)CDRProductFamily.Building;
            else if (ProductFamilyName == "Project")
                ProductFamily = (int)CDRProductFamily.Project;
            return ProductFamily;
        }

        #endregion

        #region Properties

        protected override string PageUrl
        {
            get { return PagePath + "/RelatedApplicationsGrid.ascx"; }
        }

        /// <summary>
        /// Settings kept in applet state rather than in a field, so InitialLoad and later requests
        /// read the values InitViewEx saved.
        /// </summary>
        public RelatedApplications GridSettings
        {
            get{ return (RelatedApplications)GetStateValue(m_Settings); }
            set{ SaveStateValue(m_Settings, value);}
        }
        
        public IApplicationRelatedLinkCollection RelatedLinks
        {
            get{ return (IApplicationRelatedLinkCollection)CompList.GetByID(LINKEDAPPS); }
        }
        



        #endregion
               
        #region Protected Methods

        /// <summary>
        /// If NewComponent returns null, nothing is registered, and the handlers that test links
        /// for null then do nothing with it.
        /// </summary>
        protected override Result SetDefaultValues()
        {
            Result result = base.SetDefaultValues();
            
            IApplicationRelatedLinkCollection links = (IApplicationRelatedLinkCollection)NewComponent(m_LinkedAppsMoniker);            
            if (links != null)
            {
                CompList.Add(links, LINKEDAPPS);
            }
            return result;
        }
        
        /// <summary>
        /// Removes the saved grid settings and application key along with the base state.
        /// </summary>
        protected override void CleanUpStateSettings()
        {
            base.CleanUpStateSettings();
            ClearStateValue(m_Settings);
            ClearStateValue(STATE_VALUE_ID_APKEY);
        }

        #endregion

        #region Public Methods

        public override Result InitViewEx(object key, UserControlContainer ucc)
        {			
			Result result = Result.Success;
			// The parent supplies the family list and grid rights; the same property is read again
			// in the handlers below.
			RelatedApplications settings = (RelatedApplications)GetDelegateProperty(ParentDelegate, "RelatedGridSettings");

			IApplicationRelatedLinkCollection links = (IApplicationRelatedLinkCollection)CompList.GetByID(LINKEDAPPS);        
			if (links != null)
			{
				// The key must be a boxed int, because it is unboxed with a cast both here and
				// when read back from state.
				links.Application1 = (int)key;
				SaveStateValue(STATE_VALUE_ID_APKEY, key);
				if (settings.Families != null)
				{
					// Copies each family code into an array for LoadSpecial and, in the same pass,
					// counts the addable families. For example, families {Building bCanAdd=true,
					// Use bCanAdd=false} give nFamilies = [Building, Use] and nFamilesCanAdd = 1.
					int [] nFamilies = new int [settings.Families.Length];
					int i=0;
                    nFamilesCanAdd = 0;
					foreach (FamilyStruct family in settings.Families)
					{
						nFamilies[i] = family.Family;
						i++;
                        if (family.bCanAdd)
                            nFamilesCanAdd++;
					}
			
					result = links.LoadSpecial(nFamilies);
					
				}
			}
			// Stored for InitialLoad, which reads the title and grid rights from GridSettings.
			GridSettings = settings;
			result = base.InitViewEx (key, ucc);
			return result;
        }

        
        protected override Result InitialLoad()
        {
			Result result = base.InitialLoad();
			// Grid control names are decorated with GetDecoratedName before lookup, so the raw
			// name "gLinkedApplications" is not enough on its own.
			Grid gApplicationEdits = (Grid)FindControl(GetDecoratedName("gLinkedApplications"));
			RelatedApplications settings = (RelatedApplications)GetDelegateProperty(ParentDelegate, "RelatedGridSettings");
            if (gApplicationEdits != null)
			{
				// With no families configured, the grid is hidden and its rights are left
				// untouched.
				if (settings.Families == null)
				{
                    Grid gdLinks = (Grid)FindControl(GetDecoratedName("gLinkedApplications"));
                    gdLinks.Visible = false;
				}
				else
				{
					gApplicationEdits.Title = GridSettings.GridTitle;
                    // Adding needs both a grid-level permission and at least one addable family.
                    // For example, bGridCanAdd=true with nFamilesCanAdd=0 still gives
                    // CanAdd=false.
                    if (nFamilesCanAdd > 0)
                        gApplicationEdits.CanAdd = GridSettings.bGridCanAdd;
                    else
                        gApplicationEdits.CanAdd = false;
					gApplicationEdits.CanEdit = GridSettings.bGridCanUpdate;
					gApplicationEdits.CanDelete = GridSettings.bGridCanDelete;
				}
			}
			
			return result;
        }


        /// <summary>
        /// Called when the related applications editor is closed. The grid is refreshed and,
        /// if a value was passed back, the parent applet is asked to reload.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public Result OnEditorClosed(params object[] obj)
        {
			Result result = Result.Success;
            GridState gridState = (GridState)GetControlValueContaining("gLinkedApplications");
            if (gridState != null)
            {
                gridState.Refresh(true);
            }
			if (obj != null)
			{
				if(obj.Length > 0)
				{
					// The reload delegate name is chosen by the parent's applet ID prefix. For
					// example, "Welririx.CDR.TradeLicense.…" calls OnLicenseReload, a
					// CodeEnforcement prefix calls OnCaseReload, and any other parent calls
					// OnApplicationReload.
					string sReloadDelegate = "OnApplicationReload";
					if (ParentDelegate.AppletID.StartsWith("Welririx.CDR.CodeEnforcement"))
						sReloadDelegate = "OnCaseReload";
					else if (ParentDelegate.AppletID.StartsWith("Welririx.CDR.TradeLicense"))
						sReloadDelegate = "OnLicenseReload";
					CallParentDelegate(sReloadDelegate, obj[0]);
				}
			}
            return result;
        }

        public Result OnAddLink()
        {
            Result result = Result.Success;
            IApplicationRelatedLinkCollection links = (IApplicationRelatedLinkCollection)CompList.GetByID(LINKEDAPPS);
            if (links != null)
            {
                // Application1 is restored from the key saved in InitViewEx, and that key is
                // passed to the editor; OnEditorClosed runs when the editor returns.
                links.Application1 = (int)GetStateValue(STATE_VALUE_ID_APKEY);
                result = CallChildApplet("Welririx.CDR.RelatedApplicationsEditorApplet", new EventDelegate(OnEditorClosed), links.Application1);
            }
            return result;        
        }


        /// <summary>
        /// Opens the editor for the link with this key, only if the family's bCanEdit is set;
        /// otherwise a localized message is shown on the grid. A key of no link does nothing.
        /// </summary>
        public Result OnUpdateLink(object key)
        {
            Result result = Result.Success;
			IApplicationRelatedLinkCollection links = (IApplicationRelatedLinkCollection)CompList.GetByID(LINKEDAPPS);
			GridState gridState = (GridState)GetControlValueContaining("gLinkedApplications");
            if (links != null)
            {
				IApplicationRelatedLink updateItem = null;
				// Linear search for the link whose ApRelatedLinkKey equals the key; the first
				// match wins.
				foreach (IApplicationRelatedLink link in links)
				{
					if (link.ApRelatedLinkKey == (int)key)
					{
						updateItem = link;
						break;
					}
				}
				bool bCanUpdate = false;
				RelatedApplications settings = (RelatedApplications)GetDelegateProperty(ParentDelegate, "RelatedGridSettings");
				// The edit right comes from the first configured family whose code matches the
				// link's family name. If no family matches, bCanUpdate stays false and the denial
				// message is shown.
				foreach (FamilyStruct family in settings.Families)
				{
                    if (updateItem != null && family.Family == GetProductFamily(updateItem.Family))
					{
						bCanUpdate = family.bCanEdit;
						break;
					}
				}
				if (bCanUpdate)
				{
					if (updateItem != null)
					{
						// The editor receives the link object itself, unlike OnAddLink, which
						// passes the application key.
						result = CallChildApplet("Welririx.CDR.RelatedApplicationsEditorApplet", new EventDelegate(OnEditorClosed), updateItem);
					}
				}
				else if (updateItem != null)
				{
					string sErrorMessage = null;
					// The denial text is a localized resource filled with the link's family and
					// type, and it is set on the grid only when the load succeeded.
					result += LoadLocalString(ref sErrorMessage, "ApplRelatedNoUpdateAccess", updateItem.Family, updateItem.ApType);
					if (result.IsSuccess)
						result += SetValidationMessage(gridState.ID, sErrorMessage);
				}

            }
            return result;             
        }

        /// <summary>
        /// Acts on the first key in the grid's DeletedKeys, not on the key argument. The rights are
        /// checked the same way as in OnUpdateLink.
        /// </summary>
        public Result OnDeleteLink(object key)
        {
            Result result = Result.Success;
			GridState gridState = (GridState)GetControlValueContaining("gLinkedApplications");
			IApplicationRelatedLinkCollection links = (IApplicationRelatedLinkCollection)CompList.GetByID(LINKEDAPPS);
            if (links != null && gridState != null)
            {
				if (gridState.DeletedKeys.Count > 0)
				{
					IApplicationRelatedLink deleteItem = null;
					foreach (IApplicationRelatedLink link in links)
					{
						if (link.ApRelatedLinkKey == (int)gridState.DeletedKeys[0])
						{
							deleteItem = link;
							break;
						}
					}
					bool bCanDelete = false;
					RelatedApplications settings = (RelatedApplications)GetDelegateProperty(ParentDelegate, "RelatedGridSettings");
					foreach (FamilyStruct family in settings.Families)
					{
                        if (deleteItem != null && family.Family == GetProductFamily(deleteItem.Family))
						{
							bCanDelete = family.bCanDelete;
							break;
						}
					}
					if (bCanDelete)
					{
						// The link is taken out of the in-memory collection before DeleteLink
						// runs, so the grid refresh below no longer shows it.
						links.Remove(deleteItem);
						result = deleteItem.DeleteLink();
					}
					else if (deleteItem != null)
					{
						string sErrorMessage = null;
						result += LoadLocalString(ref sErrorMessage, "ApplRelatedNoDeleteAccess", deleteItem.Family, deleteItem.ApType);
						if (result.IsSuccess)
							result += SetValidationMessage(gridState.ID, sErrorMessage);
					}
				}
				// Runs whether or not anything was deleted, so the grid always redraws after a
				// delete request when both links and grid state exist.
				gridState.Refresh(true);
            }
            return result;             
        }
        
        /// <summary>
        /// Show the details of the specified link in its original applet
        /// </summary>
		public Result OnShowApplication(object key)
        {
			Result result = Result.Success;
			IApplicationRelatedLinkCollection links = (IApplicationRelatedLinkCollection)CompList.GetByID(LINKEDAPPS);
			IApplicationRelatedLink clickedItem = null;
			foreach (IApplicationRelatedLink link in links)
			{
				if (link.ApRelatedLinkKey == (int)key)
				{
					clickedItem = link;
					break;
				}
			}
			if (clickedItem != null)
			{
				if (clickedItem.Family == CDRProductFamily.Building.ToString())
				{
					Welririx.CDR.Building.IBuildingApplication building = (Welririx.CDR.Building.IBuildingApplication)NewComponent("Welririx.CDR.Building.BuildingApplication");
					if (building != null)
					{
						building.ApplicationNumber = clickedItem.ApNo;
						result = building.Load();
						if (result.IsSuccess && !result.IsNoDataFound)
						{
							result = CallChildApplet("Welririx.CDR.Building.BldgApplicationViewerApplet", null,
								building.BuildingApplicationKey, false);
						}
					}
				}
				else if (clickedItem.Family == CDRProductFamily.BusinessLicense.ToString())
				{
					Welririx.CDR.BusinessLicense.ILicenseApplication license = (Welririx.CDR.BusinessLicense.ILicenseApplication)NewComponent("Welririx.CDR.BusinessLicense.LicenseApplication");
					if (license != null)
					{
						license.LicenseNumber = clickedItem.ApNo;
						result = license.Load();
						if (result.IsSuccess && !result.IsNoDataFound)
						{
							result = CallChildApplet("Welririx.CDR.BusinessLicense.LicApplicationViewerApplet", null,
								license.LicenseKey, false);
						}
					}
				}
				else if (clickedItem.Family == CDRProductFamily.CodeEnforcement.ToString())
				{
					Welririx.CDR.CodeEnforcement.ICase cCase = (Welririx.CDR.CodeEnforcement.ICase)NewComponent("Welririx.CDR.CodeEnforcement.Case");
					if (cCase != null)
					{
						cCase.CaseNumber = clickedItem.ApNo; 
						result = cCase.Load();
						if (result.IsSuccess && !result.IsNoDataFound)
						{
							result = CallChildApplet("Welririx.CDR.CodeEnforcement.CaseViewerApplet", null,
								cCase.CaseKey, false);
						}
					}
				}
				else if (clickedItem.Family == CDRProductFamily.Planning.ToString())
				{
					Welririx.CDR.Planning.IPlanningApplication plan = (Welririx.CDR.Planning.IPlanningApplication)NewComponent("Welririx.CDR.Planning.PlanningApplication");
					if (plan != null)
					{
						plan.ApplicationNumber = clickedItem.ApNo;
						result = plan.Load();
						if (result.IsSuccess && !result.IsNoDataFound)
						{
							result = CallChildApplet("Welririx.CDR.Planning.PlanApplicationViewerApplet", null,
								plan.PlanningApplicationKey, false);
						}
					}
				}
				else if (clickedItem.Family == CDRProductFamily.Project.ToString())
				{
					Welririx.CDR.Project.IProjectApplication proj = (Welririx.CDR.Project.IProjectApplication)NewComponent("Welririx.CDR.Project.ProjectApplication");
					if (proj != null)
					{
						proj.ApplicationNumber = clickedItem.ApNo;
						result = proj.Load();
						if (result.IsSuccess && !result.IsNoDataFound)
						{
							result = CallChildApplet("Welririx.CDR.Project.ProjApplicationViewerApplet", null,
								proj.ProjectApplicationKey, false);
						}
					}
				}
				else if (clickedItem.Family == CDRProductFamily.TradeLicense.ToString())
				{
					Welririx.CDR.TradeLicense.ITradeLicense trLic = (Welririx.CDR.TradeLicense.ITradeLicense)NewComponent("Welririx.CDR.TradeLicense.TradeLicense");
					if (trLic != null)
					{
						trLic.LicenseNumber = clickedItem.ApNo;
						result = trLic.Load();
						if (result.IsSuccess && !result.IsNoDataFound)
						{
							result = CallChildApplet("Welririx.CDR.TradeLicense.TradeLicenseViewerApplet", null,
								trLic.TradeLicenseKey, false);
						}
					}
				}
				else if (clickedItem.Family == CDRProductFamily.Use.ToString())
				{
					Welririx.CDR.Use.IUseApplication use = (Welririx.CDR.Use.IUseApplication)NewComponent("Welririx.CDR.Use.UseApplication");
					if (use != null)
					{
						use.ApplicationNumber = clickedItem.ApNo;
						result = use.Load();
						if (result.IsSuccess && !result.IsNoDataFound)
						{
							result = CallChildApplet("Welririx.CDR.Use.UseApplicationViewerApplet", null,
								use.UseApplicationKey, false);
						}
					}
				}
			}
            return result;
        }
        #endregion
   }
}
