/*
 * Lets the user search for and pick a contact among the applicants of one application, in a modal
 * popup. InitView stores the application key, registers a contact collection and calls
 * LoadSpecificContactKey. That method finds the application's product family, loads its applicants
 * and saves their contact keys to state. Every contact search made by LoadGroup is limited to
 * those keys. The first load uses only that limit, while OnSearch adds the name filters typed on
 * the page and refreshes the gdSearch grid. OnSelect closes the popup and hands back the grid
 * state once a row is selected.
 */
using System;
using System.Collections;
using Welririx.Resources;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.CDR
{
	/// <summary>
	/// PlanCopyApplicantPopupApplet class
	/// </summary>
	public class PlanCopyApplicantPopupApplet : ChildVisualApplet
	{
		#region Constant Declarations

		/// <summary>
		/// Component-list ID of the contact collection that LoadGroup fills and the grid shows.
		/// </summary>
		private const string m_ContactCollection			= "ContactCollection";

		#endregion
		// ========================== Methods/Properties ==========================

		// ************************************
		#region Constructor
		/// <summary>
		/// Creates a new instance of this applet class.
		/// </summary>
		// ************************************
		public PlanCopyApplicantPopupApplet()
			: base()
		{
		} // public PlanCopyApplicantPopupApplet()
		#endregion Constructor


		// ************************************
		#region Protected Properties

		// ************************************
		#region Page URL

		/// <summary>
		/// Gets a string representing the page URL
		/// </summary>
		protected override string PageUrl
		{
			get { return this.PagePath + "/PlanCopyApplicantPopup.aspx"; }
		}

		#endregion Page URL


		#region ApKey

		/// <summary>
		/// Gets the APKEY of the current applicant
		/// </summary>
		protected int ApKey
		{
			get
			{
				// Returns 0 when no int is stored under ApKey.
				int nKey = 0;
				if (GetStateValue("ApKey") != null && GetStateValue("ApKey") is int)
					nKey = Converter.CastToInt(GetStateValue("ApKey"));
				return nKey;
			}
			set
			{
				SaveStateValue("ApKey", value);
			}
		} // protected int ApKey

		#endregion ApKey

		#region ApplicantContactKeys

		/// <summary>
		/// Gets the ApplicantContactKeys. List of CONTACTKEYS belonging to Applicants
		/// </summary>
		protected ArrayList ApplicantContactKeys
		{
			get
			{
				// An empty list is returned when nothing, or a non-ArrayList value, is stored.
				ArrayList keys = new ArrayList();
				if (GetStateValue("ApplicantContactKeys") != null && GetStateValue("ApplicantContactKeys") is ArrayList)
					keys = GetStateValue("ApplicantContactKeys") as ArrayList;
				return keys;
			}
			set
			{
				SaveStateValue("ApplicantContactKeys", value);
			}
		} // protected ArrayList ApplicantContactKeys

		#endregion ApplicantContactKeys

		#endregion Protected Properties
		// ************************************
		#region Protected Methods
		/* ------------------------------------ */
		/// <summary>
		/// Removes values stored in state space
		/// </summary>
		protected override void CleanUpStateSettings()
		{
			base.CleanUpStateSettings();
			ClearStateValue("APKEY");
			ClearStateValue("ApplicantContactKeys");
		} // protected override void CleanUpStateSettings()
	
		#endregion Protected Methods


		// ========================== Public/Internal Methods ==========================
		#region Public Methods
		/* ------------------------------------ */
		/// <summary>
		/// Sets up the applicant list and opens the popup
		/// </summary>
		/// <param name="apkey"></param>
		public Result InitView(int apkey)
		{
			Result result = Result.Success;

			try
			{
				// The key is stored first because LoadSpecificContactKey reads it back through
				// ApKey.
				this.ApKey = apkey;
				// Registers the contact collection once; later calls reuse the existing one.
				string strContactCollection = "Welririx.Resources.ContactCollection";
				if (strContactCollection != "")
					if (this.CompList.GetByID(m_ContactCollection) == null)
						this.CompList.Add(strContactCollection, m_ContactCollection);

				// Setup Applicant list
				result = LoadSpecificContactKey();

				// The popup opens only if the applicant keys loaded, so a failed lookup returns
				// its result without showing the window.
				if (result.IsSuccess)
				{
					result = OpenModalWindow(this.PageUrl, 700, 536, "Applicant Popup");
				}
			}
			catch (Exception myException)
			{
				this.OpenErrorBox(myException);
				// An exception is both shown and returned as a result with code -1.
				result = new Result(-1L, ResultSeverity.Exception, myException);
			}

			return result;
		}

		/* ------------------------------------ */
		protected override Result InitialLoad()
		{
			Result result = Result.Success;

			result = base.InitialLoad();
			if (result.IsSuccess)
			{
				// The initial load filters by applicant contact keys only and ignores the name
				// boxes.
				result += LoadGroup(true);
			}

			return result;
		}

		/* ------------------------------------ */
		protected override Result SetDefaultValues()
		{
			Result result = base.SetDefaultValues();
			return result;
		}

		/* ------------------------------------ */
		/// <summary>
		/// LoadGroup function
		/// </summary>
		/// <returns></returns>
		private Result LoadGroup(bool bIsInitialSearch)
		{
			Result result = Result.Success;

			IContactCollection pContactList = (IContactCollection)this.CompList.GetByID(m_ContactCollection);

			DBOperativeCollection pOperativesList = new DBOperativeCollection();

			// This filter is always added, so every search stays within the applicants' contacts.
			pOperativesList.Add(new IDOperativeByCommonID("Resources", "Contact.ContactKey", ComparisonOperator.In, ApplicantContactKeys));

			string strFirstName = "";
			string strLastName = "";
			string strMiddleName = "";

			// Is this an initial search
			if (bIsInitialSearch == false)
			{
				// Each name box adds a Contains filter only when it holds non-blank text. For
				// example, a last name of "smi" matches any last name containing it, while a box
				// holding only spaces adds nothing.
				strFirstName = GetControlValContaining<string>("ebfirstName");
				if (strFirstName != null && strFirstName.Trim() != "")
					pOperativesList.Add(new IDOperativeByCommonID("Resources", "Contact.Identity.FirstName", ComparisonOperator.Contains, strFirstName));

				strLastName = GetControlValContaining<string>("eblastName");
				if (strLastName != null && strLastName.Trim() != "")
					pOperativesList.Add(new IDOperativeByCommonID("Resources", "Contact.Identity.LastName", ComparisonOperator.Contains, strLastName));

				strMiddleName = GetControlValContaining<string>("ebmiddleName");
				if (strMiddleName != null && strMiddleName.Trim() != "")
					pOperativesList.Add(new IDOperativeByCommonID("Resources", "Contact.Identity.MiddleName", ComparisonOperator.Contains, strMiddleName));
			}

			result = pContactList.Load(pOperativesList);

			return result;
		}

		private Result LoadSpecificContactKey()
		{
			Result result = Result.Success;

			// Loads the application by ApKey to learn its product family and the key of its
			// product-specific record.
			IApplication objectApplication = NewComponent<IApplication>();

			if (objectApplication != null)
			{
				objectApplication.ApplicationKey = this.ApKey;

				result = objectApplication.LoadByKey();
				if (result.IsSuccess == true && result.IsNoDataFound == false)
				{
					string strCompListApplicantCollection = "";
					string strTargetColumnName = "";
					string strCDRProductName = "";

					// Each product family maps to its applicant collection type, the column that
					// links an applicant to its application, and the product name used in the
					// filter. A family not listed leaves the strings empty, so no keys are loaded
					// and ApplicantContactKeys keeps its earlier value.
					switch (objectApplication.CDRProductFamily)
					{
						case CDRProductFamily.CDRBuildingApplication:
							strCompListApplicantCollection = "Welririx.CDR.Building.ApplicantCollection";
							strTargetColumnName = "Applicant.BuildingApplication.BuildingApplicationKey";
							strCDRProductName = "CDR.Building";
							break;
						case CDRProductFamily.CDRPlanningApplication:
							strCompListApplicantCollection = "Welririx.CDR.Planning.ApplicantCollection";
							strTargetColumnName = "Applicant.PlanningApplication.PlanningApplicationKey";
							strCDRProductName = "CDR.Planning";
							break;
						case CDRProductFamily.CDRProjectApplication:
							strCompListApplicantCollection = "Welririx.CDR.Project.ApplicantCollection";
							strTargetColumnName = "Applicant.ProjectApplication.ProjectApplicationKey";
							strCDRProductName = "CDR.Project";
							break;
						case CDRProductFamily.CDRUseApplication:
							strCompListApplicantCollection = "Welririx.CDR.Use.ApplicantCollection";
							strTargetColumnName = "Applicant.UseApplication.UseApplicationKey";
							strCDRProductName = "CDR.Use";
							break;
					}

					if (strCompListApplicantCollection.Trim() != string.Empty && strTargetColumnName.Trim() != string.Empty)
					{
						IComponentCollection componentApplicants = NewComponent(strCompListApplicantCollection) as IComponentCollection;
						if (componentApplicants != null)
						{
							// Add the Operative to the collection
							DBOperativeCollection operatives = new DBOperativeCollection();
							if (operatives != null)
							{
								// Selects applicants whose application key column equals the
								// application's product-family key.
								operatives.Add(new IDOperativeByCommonID(strCDRProductName, strTargetColumnName, ComparisonOperator.EqualTo,
									objectApplication.CDRProductFamilyApplicationKey));

								ArrayList list = new ArrayList();
								if (list != null)
								{
									result = componentApplicants.Load(operatives);
									if (result.IsSuccess == true && result.IsNoDataFound == false)
									{
										foreach (IComponent item in componentApplicants)
										{
											// Collects each applicant's contact key for
											// LoadGroup's In filter.
											list.Add(item.GetProperty("Contact.ContactKey"));
										}
									}
									else if (result.IsNoDataFound == true)
									{
										// Put in a dummy contact key...if null is returned, it will return back
										// all the contact key.  We are trying to search applicants and there are none
										// this method will return 1 that doesnt exist
										list.Add(1);
									}

									// Saved even when the applicant load failed with an error, in
									// which case the list is empty and that load's result is
									// returned.
									ApplicantContactKeys = list;
								}
							}
						}
					}
				}
			}

			return result;
		}

		#endregion Public Methods


		#region Event Handlers
		/* ------------------------------------ */
		/// <summary>
		/// event handler for clicking search button
		/// </summary>
		/// <returns></returns>
		public Result OnSearch()
		{
			Result result = Result.Success;

			// Searches with the current name boxes.
			result = RefreshGrid();

			return result;
		}
		/* ------------------------------------ */
		/// <summary>
		/// event handler for clicking clear button
		/// </summary>
		/// <returns></returns>
		public Result OnClear()
		{
			Result result = Result.Success;

			// get a list of all the control ids...
			IDictionaryEnumerator enumerator = this.VContext.ControlValues.GetEnumerator();

			ArrayList list = new ArrayList();
			// loop through all of them and find the string values
			while (enumerator.MoveNext())
			{
				// Only controls whose current value is a string are considered.
				if (enumerator.Value.GetType() == typeof(string))
				{
					list.Add(enumerator.Key.ToString());
				}
			}

			// clear the edit boxes, which begin with "eb"
			foreach (string str in list)
			{
				// Of those, only names starting with "eb" are blanked. The returned result is that
				// of the last control set, or success when none match.
				if (str.StartsWith("eb"))
				{
					result = SetControlValue(str, "");
				}
			}
			return result;
		}
		/* ------------------------------------ */
		/// <summary>
		/// event handler for clicking select button
		/// </summary>
		/// <returns></returns>
		public Result OnSelect()
		{
			Result result = Result.Success;

			GridState theKeyState = (Welririx.UI.Web.Controls.GridState)this.GetControlValue("gdSearch");

			// When no row is selected, nothing happens and success is returned, so the popup stays
			// open.
			if ((theKeyState != null) && (theKeyState.SelectedKey != null))
			{
				result = CloseModalView(theKeyState);
			}

			return result;
		}
		#endregion Event Handlers


		#region Support Functions
		/* ------------------------------------ */
		/// <summary>
		/// RefreshGrid function
		/// </summary>
		/// <returns></returns>
		private Result RefreshGrid()
		{
			Result result = Result.Success;

			// Runs the search with the name filters, then refreshes the grid so it shows the new
			// contents; the grid's result is added to the search result.
			result = LoadGroup(false);

			GridState pGrid = (GridState)this.GetControlValue("gdSearch");
			if (pGrid != null)
				result += pGrid.Refresh(true);

			return result;
		}
		/* ------------------------------------ */
		#endregion Support Functions
	}
}
