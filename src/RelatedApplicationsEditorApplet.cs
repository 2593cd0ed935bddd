/*
 * Runs a modal editor that links one record to another record of the same or a different product
 * family. It has three modes, chosen by the saved MainKey: above 1 starts a new link from that
 * record, 1 edits an existing link, and 0 links a batch of source records to one target. Each
 * InitView overload seeds the shared state values and the "RelatedLink" component, then opens the
 * page, and InitialLoad fills the family drop-down for the mode. Lookups by record number go
 * through DoesLinkExist, which loads the typed record and copies its details into ExtraInfo.
 * OnLinksSave then updates, adds or batch-adds links and closes the window, and
 * CleanUpStateSettings clears every state value the applet saves.
 */
namespace Welririx.CDR
{
	using System;
	using System.Collections;
	using System.ComponentModel;

	using System.Web;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	
	using Welririx.Core;
	using Welririx.Core.Business;
	using Welririx.Core.Configuration;
	using Welririx.UI.Security;
	using Welririx.Core.Settings;
	using Welririx.CDR.Settings;
	using Welririx.UI.Delegates;
	using Welririx.UI.Web;
	using Welririx.UI.Web.Config;
	using Welririx.UI.Web.Events;
	using Welririx.UI.Web.HTML;
	using Welririx.UI.Web.Mapping;
	using Welririx.UI.Web.Controls;
	using Welririx.UI.Web.Templates;

	using PN = Welririx.CDR.Planning;
	using BL = Welririx.CDR.BusinessLicense;
	using Pj = Welririx.CDR.Project;
	using CE = Welririx.CDR.CodeEnforcement;
	using Bld = Welririx.CDR.Building;
	using TL = Welririx.CDR.TradeLicense;
	using UsAp = Welririx.CDR.Use;

	/// <summary>
	/// Runs as a child of a parent applet: the parent delegate supplies "GridSettings" for the
	/// family choices and "RelatedLinks" for the links it already lists, both read through
	/// GetDelegateProperty.
	/// </summary>
	public class RelatedApplicationsEditorApplet : ChildVisualApplet
	{
		/// <summary>
		/// Component name used to create link objects, both for the single link held in CompList
		/// and for the one link component that batch saving reuses for every source.
		/// </summary>
		private const string m_LinkMoniker  = "Welririx.CDR.ApplicationRelatedLink";
		/// <summary>
		/// ID of the link in CompList; binds such as "RelatedLink.ApNo" and "RelatedLink.Comments"
		/// name it, and the methods below fetch the link by it.
		/// </summary>
		private const string RELATEDLINK    = "RelatedLink";

		/// <summary>
		/// Title given to the modal window when InitView opens the editor page.
		/// </summary>
		protected string sTitle 
        {
			get
			{
                return "Link to Records";
			}
            
		}

        /// <summary>
        /// Details of the target record found by number: SetExtraInfo fills it and OnLinksSave
        /// copies its number, type, description, status and family onto a new link. ApKey is the
        /// shared application key, not the family-specific one, and an ExpireDateTime equal to the
        /// default date skips the expiry check.
        /// </summary>
        public struct ExtraInfoStruct
        {
			public int ApKey;
			public string ApNumber;
			public string Type;
			public string Description;
			public string Status;
			public string Family;
			public DateTime ExpireDateTime;
		}

        /// <summary>
        /// Batch sources: Keys holds the family-specific record keys the caller passed in, ApKeys
        /// maps each of them to that record's application key, and Family is the source family's
        /// enum name.
        /// </summary>
        public struct ExtraInfoStruct2
        {
			public ArrayList Keys;
			public Hashtable ApKeys;
			public string Family;
		}

		/// <summary>
		/// Reading it before any value is saved unboxes null and throws, so it must be set first.
		/// The getter returns a copy of the struct, so changing a field of the returned value does
		/// not change the saved one.
		/// </summary>
		public ExtraInfoStruct ExtraInfo
		{
			set{ SaveStateValue( m_ExtraInfo ,value); }
			get{ return (ExtraInfoStruct)GetStateValue( m_ExtraInfo ); }
		}

		private const string m_MainKey		= "MainKey";
		private const string m_ExtraInfo    = "ExtraInfo";
		private const string m_IsUpdate     = "IsUpdate";

		/// <summary>
		/// Mode selector read by InitialLoad and OnLinksSave: 0 marks batch, 1 marks editing an
		/// existing link, and a value above 1 is the key of the record a new link starts from.
		/// Reading it unsaved throws.
		/// </summary>
		public int MainKey
		{
			set{ SaveStateValue( m_MainKey ,value); }
			get{ return (int)GetStateValue( m_MainKey ); }
		}

		/// <summary>
		/// True only while an existing link is edited; IsInList() then reports false, so the edited
		/// link is not flagged as a duplicate of itself.
		/// </summary>
		public bool IsUpdate
		{
			set{ SaveStateValue( m_IsUpdate ,value); }
			get{ return (bool)GetStateValue( m_IsUpdate ); }
		}

		private const string m_BatchExtraInfo   = "BatchExtraInfo";
		private const string m_BatchMode        = "BatchMode";

		/// <summary>
		/// Guards the unsaved case, so it reads false until the batch InitView sets it.
		/// </summary>
		public bool IsBatch
		{
			set{ SaveStateValue( m_BatchMode ,value); }
			get
            { 
				if (GetStateValue( m_BatchMode ) == null)
					return false;
				else	
					return (bool)GetStateValue( m_BatchMode ); 
			}
		}

		/// <summary>
		/// When unsaved it returns an empty struct whose Keys and ApKeys are null; only the batch
		/// InitView fills them.
		/// </summary>
		public ExtraInfoStruct2 BatchExtraInfo
		{
			set{ SaveStateValue( m_BatchExtraInfo ,value); }
			get 
            { 
				if (GetStateValue( m_BatchExtraInfo ) == null)
					return new ExtraInfoStruct2();
				else
					return (ExtraInfoStruct2)GetStateValue( m_BatchExtraInfo );
			}
				
		}


	
        //--------------------------------------------------------------------//
		public override Result InitView() 
		{
			// Every InitView overload ends here; the page opens in a 575 by 406 modal window with
			// the title above.
			OpenModalWindow(PagePath + "/RelatedApplicationsEditor.aspx", 575, 406, sTitle);
			return base.InitView();
		}

        //--------------------------------------------------------------------//
		public override Result InitView(object key)
		{
			// The cast requires an int key; a key above 1 also puts InitialLoad and OnLinksSave on
			// the new-link path.
			SaveStateValue( m_MainKey ,(int)key);

			// The new link starts with its first end set to the source record; SetExtraInfo fills
			// the second end once a target number is looked up.
			IApplicationRelatedLink oLink = (IApplicationRelatedLink) NewComponent(m_LinkMoniker);
			if (oLink != null)
			{
				oLink.Application1.ApplicationKey	= (int)key;

				// used to compare the keyvalue of the link and the base case
				CompList.Add(oLink, RELATEDLINK);
				// Reset so details from an earlier lookup and an earlier edit flag do not carry
				// into this session.
				ExtraInfo = new ExtraInfoStruct();
				IsUpdate = false;
			}

			return InitView();
		}

        public Result InitView( IApplicationRelatedLink oLink )
        {
            // MainKey 1 sends InitialLoad and OnLinksSave down the edit path for the link passed
            // in.
            SaveStateValue( m_MainKey ,1);

            CompList.Add(oLink, RELATEDLINK);

            // Turns off the duplicate check in IsInList() for the link being edited.
            IsUpdate = true;
            ExtraInfo = new ExtraInfoStruct();
            
            return InitView();
        }

		//--------------------------------------------------------------------//
		public Result InitView(CDRProductFamily family1, CDRProductFamily family2, ArrayList keys)
		{
            // Start success
			Result oResult = Result.Success;
			switch (family1) 
			{
				case CDRProductFamily.Building:
				case CDRProductFamily.BusinessLicense:
				case CDRProductFamily.CodeEnforcement:
				case CDRProductFamily.Planning:
				case CDRProductFamily.Project:
				case CDRProductFamily.TradeLicense:
				case CDRProductFamily.Use: // valid cdr LinkType values

                    switch (family2)
                    {
                        case CDRProductFamily.Building:
                        case CDRProductFamily.BusinessLicense:
                        case CDRProductFamily.CodeEnforcement:
                        case CDRProductFamily.Planning:
                        case CDRProductFamily.Project:
                        case CDRProductFamily.TradeLicense:
                        case CDRProductFamily.Use: // valid cdr LinkType values

                            // All values are valid - refresh insert panel and load default values
                            RelatedApplicationsEditorApplet.ExtraInfoStruct rAppStruct = new RelatedApplicationsEditorApplet.ExtraInfoStruct();
                            // ExtraInfo.Family holds the target family's enum name; InitialLoad
                            // shows it as the only, locked drop-down entry, so DoesLinkExist and
                            // the popups resolve that family.
                            rAppStruct.Family = family2.ToString();
                            this.ExtraInfo = rAppStruct;

                            RelatedApplicationsEditorApplet.ExtraInfoStruct2 batchRelatedApStruct = new RelatedApplicationsEditorApplet.ExtraInfoStruct2();
                            // The source family, stored as the enum name that
                            // GetBatchApplicationExtraInfo compares against.
                            batchRelatedApStruct.Family = family1.ToString();
                            batchRelatedApStruct.ApKeys = new Hashtable();
                            batchRelatedApStruct.Keys = new System.Collections.ArrayList();
                            // Each item is unboxed to int, so keys must hold int values; they are
                            // copied into a new list and the caller's list is not held.
                            foreach (int i in keys)
                            {
                                batchRelatedApStruct.Keys.Add(i);
                            }
                            this.BatchExtraInfo = batchRelatedApStruct;
                            
                            // If a source record fails to load, the batch stops here: ApKeys
                            // would lack that key and the later ones, so the failure is returned
                            // and the editor does not open.
                            oResult = GetBatchApplicationExtraInfo();
                            if (!oResult.IsSuccess)
                            {
                                break;
                            }

                            // MainKey 0 together with IsBatch sends InitialLoad to the batch
                            // branch.
                            SaveStateValue(m_MainKey, 0);

                            // Set only after the sources loaded, so a failed load returns before
                            // batch mode is turned on.
                            this.IsBatch = true;

                            oResult = this.InitView();
                            
                            break;
                        // Reached for a family2 outside the seven families; the error is returned
                        // and the editor does not open.
                        default:
                            // invalid cdr linktype value
                            oResult = new Result(8903999, ResultSeverity.Error, "Invalid CDR Product Family 2");
                            break;
                    }

				    break;
				// Same for family1; family2 is not checked in this case.
				default:
                    // invalid cdr linktype value
					oResult = new Result(8903999, ResultSeverity.Error, "Invalid CDR Product Family 1");
					break;
			}
			return oResult;
		}

		//--------------------------------------------------------------------//
		protected override void CleanUpStateSettings()
		{
			// Base cleanup runs first, then this applet's five state keys are removed, so the next
			// session starts from unsaved values.
			base.CleanUpStateSettings();
			
			ClearStateValue(m_MainKey);
			ClearStateValue(m_ExtraInfo);
			ClearStateValue(m_IsUpdate);
			ClearStateValue(m_BatchExtraInfo);
			ClearStateValue(m_BatchMode);
		}

		//--------------------------------------------------------------------//
		protected override Result InitialLoad()
		{
            // Start success
			Result oResult = base.InitialLoad();

			int iCount				= 0;
			// Throws if no InitView overload saved MainKey first.
			int iMainKey			= (int)GetStateValue(m_MainKey);
			IApplicationRelatedLink	oLink			= (IApplicationRelatedLink)CompList.GetByID(RELATEDLINK);
            RelatedApplications     oRelApp;
            // Batch mode reads no grid settings; oRelApp is only used in the new-link branch
            // below.
            if (IsBatch)
            {
                oRelApp = null;
            }
            else
            {
                oRelApp = (RelatedApplications) GetDelegateProperty(ParentDelegate, "GridSettings"); 
            }
            
            
            DropDownBox oDDProductFamily   = (DropDownBox)FindControl( "ddProductFamily" );
			
			// Above 1 is new-link mode: the choices come from the families in the parent grid's
			// settings.
			if (iMainKey > 1)
			{
				// A family is offered only when it can be added and the user holds that family's
				// license; a family that fails either test, or a value outside the seven cases, is
				// skipped.
				foreach (FamilyStruct family in oRelApp.Families)
				{
					EnumerationUtil oEnumUtil = ServerApplication.EnumerationsConfig.GetEnumerationUtil(typeof(CDRProductFamily));
					CDRProductFamily oFamilyTypeEnum = (CDRProductFamily)family.Family;
					switch (oFamilyTypeEnum)
					{
						case CDRProductFamily.Building:
							if (family.bCanAdd && CurrentUser.HasLicense("CDR Building Permits"))
							{
								DropDownItem		oOneChild = new DropDownItem();
								oOneChild.ID		= oEnumUtil.GetDisplayText(oFamilyTypeEnum);
								oOneChild.Text      = oEnumUtil.GetDisplayText(oFamilyTypeEnum); 
								oOneChild.Value		= oEnumUtil.GetDisplayText(oFamilyTypeEnum);
								// This second assignment to Value wins, so the item shows the
								// display text but posts the enum name, which DoesLinkExist,
								// ApplicationsPopup and GetApplicationType compare against.
								oOneChild.Value		= oFamilyTypeEnum.ToString();
								oDDProductFamily.AddItem(oOneChild);
								iCount++;
							}
							break;
						case CDRProductFamily.BusinessLicense:
							if (family.bCanAdd && CurrentUser.HasLicense("CDR Licensing"))
							{
								DropDownItem		oOneChild = new DropDownItem();
								oOneChild.ID		= oEnumUtil.GetDisplayText(oFamilyTypeEnum);
								oOneChild.Text      = oEnumUtil.GetDisplayText(oFamilyTypeEnum); 
								oOneChild.Value		= oEnumUtil.GetDisplayText(oFamilyTypeEnum);
								oOneChild.Value		= oFamilyTypeEnum.ToString();
								
								oDDProductFamily.AddItem(oOneChild);
								iCount++;
							}
							break;
						case CDRProductFamily.CodeEnforcement:
							if (family.bCanAdd && CurrentUser.HasLicense("CDR Code Enforcement"))
							{
								DropDownItem		oOneChild = new DropDownItem();
								oOneChild.ID		= oEnumUtil.GetDisplayText(oFamilyTypeEnum);
								oOneChild.Text      = oEnumUtil.GetDisplayText(oFamilyTypeEnum); 
								oOneChild.Value		= oEnumUtil.GetDisplayText(oFamilyTypeEnum);
								oOneChild.Value		= oFamilyTypeEnum.ToString();
								
								oDDProductFamily.AddItem(oOneChild);
								iCount++;
							}
							break;
						case CDRProductFamily.Planning:
							if (family.bCanAdd && CurrentUser.HasLicense("CDR Planning"))
							{
								DropDownItem		oOneChild = new DropDownItem();
								oOneChild.ID		= oEnumUtil.GetDisplayText(oFamilyTypeEnum);
								oOneChild.Text      = oEnumUtil.GetDisplayText(oFamilyTypeEnum); 
								oOneChild.Value		= oEnumUtil.GetDisplayText(oFamilyTypeEnum);
								oOneChild.Value		= oFamilyTypeEnum.ToString();
								
								oDDProductFamily.AddItem(oOneChild);
								iCount++;
							}
							break;
						case CDRProductFamily.Project:
							if (family.bCanAdd && CurrentUser.HasLicense("CDR Project"))
							{
								DropDownItem		oOneChild = new DropDownItem();
								oOneChild.ID		= oEnumUtil.GetDisplayText(oFamilyTypeEnum);
								oOneChild.Text      = oEnumUtil.GetDisplayText(oFamilyTypeEnum); 
								oOneChild.Value		= oEnumUtil.GetDisplayText(oFamilyTypeEnum);
								oOneChild.Value		= oFamilyTypeEnum.ToString();
								
								oDDProductFamily.AddItem(oOneChild);
								iCount++;
							}
							break;
						case CDRProductFamily.TradeLicense:
							if (family.bCanAdd && CurrentUser.HasLicense("CDR Trade Licensing"))
							{
								DropDownItem		oOneChild = new DropDownItem();
								oOneChild.ID		= oEnumUtil.GetDisplayText(oFamilyTypeEnum);
								oOneChild.Text      = oEnumUtil.GetDisplayText(oFamilyTypeEnum); 
								oOneChild.Value		= oEnumUtil.GetDisplayText(oFamilyTypeEnum);
								oOneChild.Value		= oFamilyTypeEnum.ToString();
								
								oDDProductFamily.AddItem(oOneChild);
								iCount++;
							}
							break;
						case CDRProductFamily.Use:
							if (family.bCanAdd && CurrentUser.HasLicense("CDR Use"))
							{
								DropDownItem		oOneChild = new DropDownItem();
								oOneChild.ID		= oEnumUtil.GetDisplayText(oFamilyTypeEnum);
								oOneChild.Text      = oEnumUtil.GetDisplayText(oFamilyTypeEnum); 
								oOneChild.Value		= oEnumUtil.GetDisplayText(oFamilyTypeEnum);
								oOneChild.Value		= oFamilyTypeEnum.ToString();
								
								oDDProductFamily.AddItem(oOneChild);
								iCount++;
							}
							break;
					}
				}

				// With zero or one item there is nothing to choose, so the list is locked.
				if (iCount < 2)
				{
					oDDProductFamily.Enabled = false;
				}
			}
			else if (IsBatch)
			{

				// The only entry is the target family saved by the batch InitView, and it is
				// locked so the target cannot be looked up in another family.
				DropDownItem		oOneChild = new DropDownItem();
				oOneChild.ID		= ExtraInfo.Family;
				oOneChild.Text      = ExtraInfo.Family; 
				oOneChild.Value		= ExtraInfo.Family;
								
				oDDProductFamily.AddItem(oOneChild);
				
				oDDProductFamily.Enabled = false;
			}
			else 
			{	//MainKey = 1, from Applications relationship..
				// Edit mode: the record number box is bound to the existing link and locked, since
				// OnLinksSave changes only comments and capacity here.
				EditBox ebApNo			= (EditBox) FindControl( "ebAppNo" );
				EditBox ebCapacity		= (EditBox) FindControl( "ebCapacity" );
				HTMLComments comment	= (HTMLComments) FindControl( "HTMLComments1" );

				DropDownItem		oOneChild = new DropDownItem();

				if ((ebApNo != null) && (comment != null) && (oDDProductFamily != null))
				{
					ebApNo.Bind							= "RelatedLink.ApNo";
					ebApNo.Enabled						= false;
					// ebCapacity is not part of the null check above, so the edit page must
					// contain it.
					ebCapacity.Text						= oLink.Capacity.Code;
					comment.Bind						= "RelatedLink.Comments";
					oOneChild.ID						= oLink.Family;
					oOneChild.Text						= oLink.Family; 
					oOneChild.Value						= oLink.Family;  
					oDDProductFamily.AddItem(oOneChild);
					oDDProductFamily.Enabled = false;
				}
			}

            return oResult;
		}

        //--------------------------------------------------------------------//
		private void SetExtraInfo(	int apKey,
									string apNumber,
									string sType,
									string sDesc,
									string sStatus,
									string sFamily,
									DateTime dtExpire)
		{
			SetControlValue( "ebAppNo", apNumber );

			// ExtraInfo returns a copy, so the fields are set on this local and the whole struct
			// is saved back at the end.
			ExtraInfoStruct oRelatedInfo_struct = ExtraInfo;

			oRelatedInfo_struct.ApKey					= apKey;
			IApplicationRelatedLink oLink				= (IApplicationRelatedLink) CompList.GetByID(RELATEDLINK);
			
			if (oLink != null)
			{
				// In new-link mode this is the source record key; the second end gets the record
				// just found, so the held link follows the latest lookup.
				oLink.Application1.ApplicationKey	= (int)GetStateValue(m_MainKey);
				oLink.Application2.ApplicationKey	= apKey;
				oLink.Comments						= (string) GetControlValue( "HTMLComments1" );
			}
			
			
			oRelatedInfo_struct.ApNumber				= apNumber;
			oRelatedInfo_struct.Type					= sType;
			oRelatedInfo_struct.Description				= sDesc;
			oRelatedInfo_struct.Status					= sStatus;
			oRelatedInfo_struct.Family					= sFamily;
			oRelatedInfo_struct.ExpireDateTime			= dtExpire;

			ExtraInfo									= oRelatedInfo_struct;
		}

        //--------------------------------------------------------------------//
		private bool IsInList()
		{
			bool bIsInList = false;

			// In edit mode the method returns false without looking at any list.
			if (!IsUpdate)
			{
				// The key from the last lookup is compared with both ends of each link the parent
				// lists, because a record can sit on either side. With listed links (5,9) and
				// (9,12), key 9 matches at the first link.
				int key = ExtraInfo.ApKey;
				IApplicationRelatedLinkCollection collection =
					(IApplicationRelatedLinkCollection) GetDelegateProperty(ParentDelegate, "RelatedLinks");

				if ((collection  != null) && (collection.Count > 0))
				{
					foreach (IApplicationRelatedLink oCurrentLink in collection)
                    {
						if ((key == oCurrentLink.Application1.ApplicationKey) || (key == oCurrentLink.Application2.ApplicationKey))
						{
							bIsInList = true;
							break;
						}
					}
				}
			}

			return bIsInList;
		}
		//--------------------------------------------------------------------//
		private bool IsInList(int application1, int application2)
		{
			bool bIsInList = false;

			Result result = Result.Success;

			// Unlike IsInList(), this reads stored links and not the parent's list, which batch
			// saving does not use. If the collection cannot be created or a load fails, the answer
			// is false.
			IApplicationRelatedLinkCollection collection =
				(IApplicationRelatedLinkCollection) NewComponent("Welririx.CDR.ApplicationRelatedLinkCollection", CurrentUser);
			
			if ( collection != null )
			{
				// First pass: links whose first end is application1, checked for application2 as
				// the second end.
				collection.Application1 = application1;
				result += collection.Load();
				if (result.IsSuccess)
				{
					foreach (IApplicationRelatedLink oCurrentLink in collection)
					{
						if (application2 == oCurrentLink.Application2.ApplicationKey )
						{
							bIsInList = true;
							break;
						}
					}
					// The second query runs only when the first pass found no match.
					if (bIsInList == false)
					{
						collection.Clear();
						// Second pass reverses the roles: links whose second end is application1,
						// checked for application2 as the first end. A stored link (40,7) is found
						// for IsInList(7, 40) only in this pass.
						collection.Application2 = application1;
						result += collection.Load();
						if (result.IsSuccess)
						{
							foreach (IApplicationRelatedLink oCurrentLink in collection)
							{
								if (application2 == oCurrentLink.Application1.ApplicationKey )
								{
									bIsInList = true;
									break;
								}
							}
						}
					}
				}
			}

			return bIsInList;
		}

        //--------------------------------------------------------------------//
		private Result DoesLinkExist(string apNo)
		{
            // Start success
			Result result = Result.Success;
			

			// The drop-down posts enum names, so each branch below compares with that family's
			// ToString.
			string sFamily = (string) GetControlValue("ddProductFamily");

			if (sFamily == CDRProductFamily.Building.ToString())
			{
				Bld.IBuildingApplication oParApp = (Bld.IBuildingApplication) NewComponent("Welririx.CDR.Building.BuildingApplication");
				if (oParApp != null)
				{
					oParApp.ApplicationNumber = apNo;
					result = oParApp.Load();
					// Only a load that succeeds and returns data updates ExtraInfo and the held
					// link; otherwise the earlier details stay and the load result goes back to
					// the caller to report.
					if (result.IsSuccess && !result.IsNoDataFound)
					{
						SetExtraInfo(oParApp.Application.ApplicationKey,
									 oParApp.Application.ApplicationNumber,
									 oParApp.ApplicationType.ApplicationType,
									 oParApp.ApplicationType.Description,
									 oParApp.BuildingApplicationStatus.Code,
									 sFamily,
									 oParApp.ExpireDateTime);
					}
				}
			}
			  
			else if (sFamily == CDRProductFamily.BusinessLicense.ToString())
			{
				BL.ILicenseApplication oParApp = (BL.ILicenseApplication) NewComponent("Welririx.CDR.BusinessLicense.LicenseApplication");

				if( oParApp != null )
				{
					oParApp.LicenseNumber = apNo;
					result = oParApp.Load();
					if (result.IsSuccess && !result.IsNoDataFound)
					{
						SetExtraInfo(oParApp.Application.ApplicationKey,
									 oParApp.Application.ApplicationNumber,
									 oParApp.LicenseType.LicenseType,
									 oParApp.LicenseType.Description,
									 oParApp.BusinessLicenseStatus.Code,
									 sFamily,
									 oParApp.ExpireDateTime);
					}
				}
			}
			  
			else if (sFamily == CDRProductFamily.CodeEnforcement.ToString())
			{
				CE.ICase oParApp = (CE.ICase) NewComponent("Welririx.CDR.CodeEnforcement.Case");

				if (oParApp != null)
				{
					oParApp.CaseNumber = apNo;
					result = oParApp.Load();
					if (result.IsSuccess && !result.IsNoDataFound)
					{
						SetExtraInfo(oParApp.Application.ApplicationKey,
									 oParApp.Application.ApplicationNumber,
									 oParApp.CaseType.CaseType,
									 oParApp.CaseType.Description,
									 oParApp.CaseInfoStatus.Code,
									 sFamily,
									 oParApp.ExpireDateTime);
					}
				}
			}
			 
			else if (sFamily == CDRProductFamily.Planning.ToString())
			{
				PN.IPlanningApplication oParApp = (PN.IPlanningApplication) NewComponent("Welririx.CDR.Planning.PlanningApplication");

				if (oParApp != null)
				{
					oParApp.ApplicationNumber = apNo;
					result = oParApp.Load();
					if (result.IsSuccess && !result.IsNoDataFound)
					{
						SetExtraInfo(oParApp.Application.ApplicationKey,
									 oParApp.Application.ApplicationNumber,
									 oParApp.ApplicationType.ApplicationType,
									 oParApp.ApplicationType.Description,
									 oParApp.PlanApplicationStatus.Code,
									 sFamily,
									 oParApp.ExpireDateTime);
					}
				}
			}
			  
			else if (sFamily == CDRProductFamily.Project.ToString())
			{
				Pj.IProjectApplication oParApp = (Pj.IProjectApplication) NewComponent("Welririx.CDR.Project.ProjectApplication");
				if (oParApp != null)
				{
					oParApp.ApplicationNumber = apNo;
					result = oParApp.Load();
					if (result.IsSuccess && !result.IsNoDataFound)
					{
						SetExtraInfo(oParApp.Application.ApplicationKey,
									 oParApp.Application.ApplicationNumber,
									 oParApp.ApplicationType.ApplicationType,
									 oParApp.ApplicationType.Description,
									 oParApp.ProjectApplicationStatus.Code,
									 sFamily,
									 oParApp.ExpireDateTime);
					}
				}
			}
			   
			else if (sFamily == CDRProductFamily.TradeLicense.ToString())
			{
				TL.ITradeLicense oParApp = (TL.ITradeLicense) NewComponent("Welririx.CDR.TradeLicense.TradeLicense");
				
				if (oParApp != null)
				{
					oParApp.LicenseNumber = apNo;
					result = oParApp.Load();
					if (result.IsSuccess && !result.IsNoDataFound)
					{
						SetExtraInfo(oParApp.Application.ApplicationKey,
									 oParApp.Application.ApplicationNumber,
									 oParApp.LicenseType.LicenseType,
									 oParApp.LicenseType.Description,
									 oParApp.TradeStatus.Code,
									 sFamily,
									 oParApp.ExpireDateTime);
					}
				}
			}
			else if (sFamily == CDRProductFamily.Use.ToString())
			{
				UsAp.IUseApplication oParApp = (UsAp.IUseApplication) NewComponent("Welririx.CDR.Use.UseApplication");
				
				if (oParApp != null)
				{
					oParApp.ApplicationNumber = apNo;
					result = oParApp.Load();
					if (result.IsSuccess && !result.IsNoDataFound)
					{
						SetExtraInfo(oParApp.Application.ApplicationKey,
									 oParApp.Application.ApplicationNumber,
									 oParApp.ApplicationType.ApplicationType,
									 oParApp.ApplicationType.Description,
									 oParApp.UseApplicationStatus.Code,
									 sFamily,
									 oParApp.ExpireDateTime);
					}
				}
			}
			
			// If the family matches no branch or the component cannot be created, Success is
			// returned and ExtraInfo is left as it was.
			return result;
		}

        //--------------------------------------------------------------------//
		public Result OnPopupClosed(params object[] obj)
		{
            // Start success
			Result result = Result.Success;
			// The lookup popup passes its GridState as the first argument; with no selected row
			// nothing is looked up.
			if (obj.Length > 0)
			{
				GridState state = (GridState)obj[0];

				if (state != null)
				{
					if (state.SelectedRows.Count > 0)
					{
                        // SelectedKey is used as a record number, the same kind of value that is
                        // typed into ebAppNo.
                        result = DoesLinkExist((string)state.SelectedKey);
					}
				}
			}
			// This check runs even when no row was picked, against whatever ExtraInfo held before.
			if (!IsBatch && IsInList() )
			{
				string sMsg						= "";
				string sAppType					= GetApplicationType();
				
				if ( sAppType.Length > 0 )
				{
					// The localized message is formatted with the family's noun from
					// GetApplicationType; when the string is missing, or the noun is empty, a
					// fixed English message is used.
					result						+= LoadLocalString(ref sMsg, "AlreadyLinked");
					if (result.IsNoDataFound)
					{
						sMsg					= "Application is already linked";
					}
					else
					{
						sMsg					= String.Format(sMsg ,sAppType);
					}
				}
				else
				{
					sMsg						= "Application is already linked";
				}
				SetValidationMessage( "ebAppNo" ,sMsg );
			}
			return result;
		}

        //--------------------------------------------------------------------//
		public Result ApplicationsPopup()
		{
            // Start success
			Result result = Result.Success;

			// Arguments passed to every lookup popup except Project's, which takes three.
			object[] parms				= new object[2]{true, false};
			string sFamily				= (string) GetControlValue("ddProductFamily");

			// OnPopupClosed is the callback, so picking a row runs the same lookup and duplicate
			// check as a typed number. If the family matches none of these, no popup opens and
			// Success is returned.
			if (sFamily == CDRProductFamily.Building.ToString())
				result					= CallChildApplet("Welririx.CDR.Building.BldgApplicationsPopupApplet", new EventDelegate(OnPopupClosed), parms);
			else if (sFamily == CDRProductFamily.BusinessLicense.ToString())
				result					= CallChildApplet("Welririx.CDR.BusinessLicense.LicensesPopupApplet", new EventDelegate(OnPopupClosed), parms);
			else if (sFamily == CDRProductFamily.CodeEnforcement.ToString())
				result					= CallChildApplet("Welririx.CDR.CodeEnforcement.CodeEnforcementPopupApplet", new EventDelegate(OnPopupClosed), parms);
			else if (sFamily == CDRProductFamily.Planning.ToString())
				result					= CallChildApplet("Welririx.CDR.Planning.PlanApplicationsPopupApplet", new EventDelegate(OnPopupClosed), parms);
			else if (sFamily == CDRProductFamily.Project.ToString())
                result                  = CallChildApplet("Welririx.CDR.Project.ProjApplicationsPopupApplet", new EventDelegate(OnPopupClosed), new object[3] { true, false, false });
			else if (sFamily == CDRProductFamily.TradeLicense.ToString())
				result					= CallChildApplet("Welririx.CDR.TradeLicense.TradeLicensesPopupApplet", new EventDelegate(OnPopupClosed), parms);
			else if (sFamily == CDRProductFamily.Use.ToString())
				result					= CallChildApplet("Welririx.CDR.Use.UseApplicationsPopupApplet", new EventDelegate(OnPopupClosed), parms);

			return result;
		}

        //--------------------------------------------------------------------//
		public Result CapacityPopup()
		{
            // Start success
			Result result = Result.Success;
			string family		= (string) GetControlValue("ddProductFamily");
			// Only this method looks the box up through GetDecoratedName.
			EditBox ebCapacity	= (EditBox) FindControl(GetDecoratedName( "ebCapacity" ));

			// Rebinds the capacity box to the parent-child relationship component; these two
			// properties are all that change, and Success is returned.
			ebCapacity.Moniker				= "Welririx.CDR.Planning.ParentChildRelationship";
			ebCapacity.Bind					= "ParentChildRelationship.Capacity.Code";

			return result;
		}

        //--------------------------------------------------------------------//
		public Result OnLinksSave()
		{
            // Start success
			Result result = Result.Success;
			IApplicationRelatedLink oLink;
			
			string sMsg = "";
			// Read before the lookup; empty when the localized noun is missing, which selects the
			// English fallback messages below.
			string sAppType					= GetApplicationType();

			// The lookup is repeated on save, so ExtraInfo and the held link match the number now
			// in the box and not one from an earlier event.
			result = DoesLinkExist(GetControlValue( "ebAppNo" ).ToString());
			if (!result.IsSuccess || result.IsNoDataFound)
			{
				if (sAppType.Length > 0)
				{
					result += LoadLocalString(ref sMsg,"NoAppExists");
					if (!result.IsNoDataFound)
					{
						sMsg				= String.Format(sMsg ,sAppType);
					}
					else
					{
						sMsg				= "Application does not exist";
					}
				}
				else
				{
					sMsg					= "Application does not exist";
				}
				SetValidationMessage("ebAppNo" ,sMsg );
			}
			else
			{
				// A single link is checked against the parent's list first; batch sources are
				// checked one by one against stored links further down.
				if (!IsBatch)
				{
					if (!IsInList())
					{  
						oLink = (IApplicationRelatedLink) CompList.GetByID(RELATEDLINK);
						// Reloads the held link by its key before any change.
						oLink.LoadByKey();

						// Edit mode only updates comments and capacity on the existing link and
						// closes on success; both ends stay as they were.
						if (MainKey == 1)
						{
							oLink.Comments				= (string) GetControlValue("HTMLComments1");
							oLink.Capacity.Code			= (string) GetControlValue("ebCapacity");
							oLink.Capacity.Load();
							result					= oLink.Update();

							if (result.IsSuccess)
							{
								CloseModalView(true);
							}

						}
						else
						{
							DateTime dtNow = DateTime.Now;
							DateTime dtDefault = DateTime.Parse("01/01/0001");

							// A date equal to the parsed default skips the check and counts as no
							// expiry.
							if (ExtraInfo.ExpireDateTime.Date != dtDefault.Date)
							{
								// The comparison is >=, so a target that expires today is already
								// refused.
								if (dtNow.Date >= ExtraInfo.ExpireDateTime.Date)
								{
									if (sAppType.Length > 0)
									{
										result += LoadLocalString(ref sMsg,"Expired");
										if (result.IsNoDataFound)
										{
											sMsg	= "Expired Application";
										}
										else
										{
											sMsg	= String.Format(sMsg ,sAppType);
										}
									}
									else
									{
										sMsg	= "Expired Application";
									}
									SetValidationMessage( "ebAppNo" ,sMsg );
									// NoDataFound is added so the caller sees the save as not
									// done, and the method returns before anything is written.
									result = result + Result.NoDataFound;
									return result;
								}
							}

							// The new link is added to the store first and only then to the
							// parent's list, after the display fields are copied from ExtraInfo.
							IApplicationRelatedLinkCollection oLinkCollection =
									(IApplicationRelatedLinkCollection) GetDelegateProperty(ParentDelegate, "RelatedLinks");

							if ((oLinkCollection != null) && (oLink != null))
							{
								oLink.Comments				= (string) GetControlValue("HTMLComments1");
								oLink.Capacity.Code			= (string) GetControlValue("ebCapacity");
								oLink.Capacity.Load();
								result					= oLink.Add();
								if (result.IsSuccess)
								{
									oLink.ApNo					= ExtraInfo.ApNumber;
									oLink.ApType					= ExtraInfo.Type;
									oLink.ApDesc					= ExtraInfo.Description;
									oLink.Status					= ExtraInfo.Status;
									oLink.Family					= ExtraInfo.Family;
											
									result					= oLinkCollection.Add(oLink);

									if (result.IsSuccess)
									{
										// After both adds succeed, the target record moves to its
										// next state and the window closes, returning
										// Application1's CDRProductFamilyApplicationKey.
										oLink.Application2.ProcessNextState();
										CloseModalView(true, oLink.Application1.CDRProductFamilyApplicationKey);
									}
								}
							}
						}
					}
					else
					{
						if (sAppType.Length > 0)
						{
							result						+= LoadLocalString(ref sMsg,"AlreadyLinked");
							if (result.IsNoDataFound)
							{
								sMsg					= "Application is already linked";
							}
							else
							{
								sMsg					= String.Format(sMsg ,sAppType);
							}
						}
						else
						{
							sMsg						= "Application is already linked";
						}
						SetValidationMessage( "ebAppNo" ,sMsg );
					}
				}
				else // BULK UPDATE
				{
					// Batch mode applies the same expiry rule to the single target before any
					// source is linked.
					DateTime dtNow = DateTime.Now;
					DateTime dtDefault = DateTime.Parse("01/01/0001");
					if (ExtraInfo.ExpireDateTime.Date != dtDefault.Date)
					{
						if (dtNow.Date >= ExtraInfo.ExpireDateTime.Date)
						{
							if (sAppType.Length > 0)
							{
								result += LoadLocalString(ref sMsg,"Expired");
								if (result.IsNoDataFound)
								{
									sMsg	= "Expired Application";
								}
								else
								{
									sMsg	= String.Format(sMsg ,sAppType);
								}
							}
							else
							{
								sMsg	= "Expired Application";
							}
							SetValidationMessage("ebAppNo" ,sMsg );
							result = result + Result.NoDataFound;
							return result;
						}
					}

					// One link component is reused for every source; Clear before each use keeps
					// the previous source's values out.
					IApplicationRelatedLink oLinkApp = (IApplicationRelatedLink) NewComponent( m_LinkMoniker, CurrentUser );
					// Comma-separated family keys of sources skipped as already linked; if keys 12
					// and 40 are skipped it becomes "12,40", which goes back to the caller when
					// the window closes.
					string sErrorKeys = "";
					if (oLinkApp != null)
					{
						foreach (int key in BatchExtraInfo.Keys)
						{
							// Maps the family-specific key to the application key that link ends
							// use, as stored by GetBatchApplicationExtraInfo when the batch
							// opened.
							object batchkey = BatchExtraInfo.ApKeys[key];
							// Both directions are checked against stored links, so a source
							// already linked either way to the target is reported in the list and
							// not added again.
							if (this.IsInList((int)batchkey, ExtraInfo.ApKey))
							{
								if (sErrorKeys.Length > 0)
								{
									sErrorKeys += ",";
								}
								sErrorKeys += key.ToString();
							}
							else
							{
								oLinkApp.Clear();
								oLinkApp.Application1.ApplicationKey	= (int)batchkey;
								oLinkApp.Application1.LoadByKey();
								oLinkApp.Application2.ApplicationKey	= ExtraInfo.ApKey;
								oLinkApp.Application2.LoadByKey();
								// Unlike the single-link path, the comments value here is read
								// with GetControlValueContaining.
								oLinkApp.Comments						=((string) GetControlValueContaining("HTMLComments1")).ToString();
								result									+= oLinkApp.Add();
								if (!result.IsSuccess)
								{
									break;
								}
								else
								{
									// Each source moves to its next state right after its own link
									// is added. This replaces the accumulated result with the
									// state step's result, which the next Add is added onto and
									// which the check after the loop reads.
									result = oLinkApp.Application1.ProcessNextState();
								}
							}
						}
						if (result.IsSuccess)
						{
							// The target moves to its next state once, after all sources. This
							// also runs when every source was skipped as already linked, so the
							// target's key is set here and not left to the loop.
							oLinkApp.Application2.ApplicationKey	= ExtraInfo.ApKey;
							oLinkApp.Application2.LoadByKey();
							result = oLinkApp.Application2.ProcessNextState();
						}
					}

					// The window closes only on success; it returns true and the list of skipped
					// keys.
					if (result.IsSuccess && !result.IsNoDataFound)
					{
						// The first value is always true here; the skipped keys travel as the
						// second value.
						object[] returnvalues = new object[] {true, sErrorKeys};
						CloseModalView(returnvalues);
					}
				}
			}
		
			return result;
		}

		public Result OnApTextChanged()
		{
            // Start success
			Result result = Result.Success;

			string sMsg = "";
			string sAppType					= GetApplicationType();

			// Runs when the number box changes: it does the same lookup and checks as a save but
			// writes no link, only setting validation messages.
			result = DoesLinkExist(GetControlValue( "ebAppNo" ).ToString());
			
			// Covers both a failed load and a load that found no record.
			if (!result.IsSuccess || result.IsNoDataFound)
			{
				if (sAppType.Length > 0)
				{
					result += LoadLocalString(ref sMsg,"NoAppExists");
					if (!result.IsNoDataFound)
					{
						sMsg				= String.Format(sMsg ,sAppType);
					}
					else
					{
						sMsg				= "Application does not exist";
					}
				}
				else
				{
					sMsg					= "Application does not exist";
				}
				SetValidationMessage("ebAppNo" ,sMsg );
			}
			else if (!IsBatch && IsInList())
			{
				if (sAppType.Length > 0)
				{
					result					+= LoadLocalString(ref sMsg,"AlreadyLinked");
					if (!result.IsNoDataFound)
					{
						sMsg				= String.Format(sMsg ,sAppType);
					}
					else
					{
						sMsg				= "Application is already linked";
					}
				}
				else
				{
					sMsg					= "Application is already linked";
				}
				SetValidationMessage("ebAppNo" ,sMsg );
			}

			return result;
		}
        //--------------------------------------------------------------------//
		public Result OnLinksClose()
		{
			// Closing is handled by the base applet's DefaultCloseRule.
			return DefaultCloseRule();
		}

		//--------------------------------------------------------------------//
		private Result GetBatchApplicationExtraInfo()
		{

            // Start success
			Result result = Result.Success;
			// Families are compared by enum name; the batch InitView has already limited the name
			// to the seven handled below.
			if (BatchExtraInfo.Family == CDRProductFamily.Building.ToString())
			{
				Bld.IBuildingApplication oApp1	= (Bld.IBuildingApplication) NewComponent("Welririx.CDR.Building.BuildingApplication", CurrentUser);
				if (oApp1 != null)
				{
					// Each source key is loaded through one component that is cleared between
					// records; the first failed load stops the loop and its result is returned,
					// leaving the later keys unmapped.
					foreach (int key in BatchExtraInfo.Keys)
					{
						// Build Application 1 details
						oApp1.Clear();
						oApp1.BuildingApplicationKey		= key;
						result								= oApp1.LoadByKey();
						if (!result.IsSuccess)
						{
							break;
						}
						// ApKeys is a Hashtable, so a key repeated in the input list makes Add
						// throw.
						BatchExtraInfo.ApKeys.Add(key, oApp1.Application.ApplicationKey);
					}
				}
				else
					result = new Result(8903000, ResultSeverity.Warning, "Cannot get Application 1");
			}
			else if (BatchExtraInfo.Family == CDRProductFamily.BusinessLicense.ToString())
			{
				BL.ILicenseApplication oApp1	= (BL.ILicenseApplication) NewComponent("Welririx.CDR.BusinessLicense.LicenseApplication", CurrentUser);
				if (oApp1 != null)
				{
					foreach (int key in BatchExtraInfo.Keys)
					{
						// Build Application 1 details
						oApp1.Clear();
						oApp1.LicenseKey					= key;
						result								= oApp1.LoadByKey();
						if (!result.IsSuccess)
						{
							break;
						}
						BatchExtraInfo.ApKeys.Add(key, oApp1.Application.ApplicationKey);
					}
				}
				else
					result = new Result(8903000, ResultSeverity.Warning, "Cannot get Application 1");
			}
			else if (BatchExtraInfo.Family == CDRProductFamily.CodeEnforcement.ToString())
			{
				CE.ICase oApp1					= (CE.ICase) NewComponent("Welririx.CDR.CodeEnforcement.Case", CurrentUser);
				if (oApp1 != null)
				{
					foreach (int key in BatchExtraInfo.Keys)
					{
						// Build Application 1 details
						oApp1.Clear();
						oApp1.CaseKey						= key;
						result								= oApp1.LoadByKey();
						if (!result.IsSuccess)
						{
							break;
						}
						BatchExtraInfo.ApKeys.Add(key, oApp1.Application.ApplicationKey);
					}
				}
				else
					result = new Result(8903000, ResultSeverity.Warning, "Cannot get Application 1");
			}
			else if (BatchExtraInfo.Family == CDRProductFamily.Planning.ToString())
			{
				PN.IPlanningApplication oApp1	= (PN.IPlanningApplication) NewComponent("Welririx.CDR.Planning.PlanningApplication", CurrentUser);
				if (oApp1 != null)
				{
					foreach (int key in BatchExtraInfo.Keys)
					{
						// Build Application 1 details
						oApp1.Clear();
						oApp1.PlanningApplicationKey		= key;
						result								= oApp1.LoadByKey();
						if (!result.IsSuccess)
						{
							break;
						}
						BatchExtraInfo.ApKeys.Add(key, oApp1.Application.ApplicationKey);
					}
				}
				else
					result = new Result(8903000, ResultSeverity.Warning, "Cannot get Application 1");
			}
			else if (BatchExtraInfo.Family == CDRProductFamily.Project.ToString())
			{
				Pj.IProjectApplication oApp1	= (Pj.IProjectApplication) NewComponent("Welririx.CDR.Project.ProjectApplication", CurrentUser);
				if (oApp1 != null)
				{
					foreach (int key in BatchExtraInfo.Keys)
					{
						// Build Application 1 details
						oApp1.Clear();
						oApp1.ProjectApplicationKey			= key;
						result								= oApp1.LoadByKey();
						if (!result.IsSuccess)
						{
							break;
						}
						BatchExtraInfo.ApKeys.Add(key, oApp1.Application.ApplicationKey);
					}
				}
				else
					result = new Result(8903000, ResultSeverity.Warning, "Cannot get Application 1");
			}
			else if (BatchExtraInfo.Family == CDRProductFamily.TradeLicense.ToString())
			{
				TL.ITradeLicense oApp1			= (TL.ITradeLicense) NewComponent("Welririx.CDR.TradeLicense.TradeLicense", CurrentUser);
				if (oApp1 != null)
				{
					foreach (int key in BatchExtraInfo.Keys)
					{
						// Build Application 1 details
						oApp1.Clear();
						oApp1.TradeLicenseKey				= key;
						result								= oApp1.LoadByKey();
						if (!result.IsSuccess)
						{
							break;
						}
						BatchExtraInfo.ApKeys.Add(key, oApp1.Application.ApplicationKey);
					}
				}
				else
					result = new Result(8903000, ResultSeverity.Warning, "Cannot get Application 1");
			}
			else if (BatchExtraInfo.Family == CDRProductFamily.Use.ToString())
			{
				UsAp.IUseApplication oApp1		= (UsAp.IUseApplication) NewComponent("Welririx.CDR.Use.UseApplication", CurrentUser);
				if (oApp1 != null)
				{
					foreach (int key in BatchExtraInfo.Keys)
					{
						// Build Application 1 details
						oApp1.Clear();
						oApp1.UseApplicationKey				= key;
						result								= oApp1.LoadByKey();
						if (!result.IsSuccess)
						{
							break;
						}
						BatchExtraInfo.ApKeys.Add(key, oApp1.Application.ApplicationKey);
					}
				}
				else
					result = new Result(8903000, ResultSeverity.Warning, "Cannot get Application 1");
			}
			// When a component cannot be created, the warning result is returned as it is.
			return result;
		}
        //--------------------------------------------------------------------//
		private string GetApplicationType()
		{
			string sMsg = "";
			// Picks the noun placed into the localized messages: "Case" for code enforcement,
			// "License" for business and trade licenses, "Application" for the rest.
			string sFamily							= GetControlValue( "ddProductFamily" ).ToString();

			if (sFamily == CDRProductFamily.CodeEnforcement.ToString())
				LoadLocalString(ref sMsg,"Case");
			else if ((sFamily == CDRProductFamily.BusinessLicense.ToString()) ||
					 (sFamily == CDRProductFamily.TradeLicense.ToString()))
				LoadLocalString(ref sMsg,"License");
			else
				LoadLocalString(ref sMsg,"Application");
			
			// Stays empty if the local string is missing; callers check Length and fall back to
			// fixed English text.
			return sMsg;
		}
    }
}
