/*
 * Runs a modal work group search for one product family. InitView saves the calling control's
 * value and the family in state, registers the family's filter group collection, and opens the
 * popup page. InitialLoad copies the saved value into the ebWorkGroupID box and loads matching
 * groups. OnSearch reloads from the box and refreshes the grid, OnClear empties the edit boxes,
 * and OnSelect closes the popup and hands back the grid state.
 */
using System;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI.Web;
using Welririx.UI.Web.Attributes;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Welririx.Core.Data;

namespace Welririx.CDR
{
	public class WorkGroupSearchPopupApplet : Welririx.UI.Web.ChildVisualApplet 
	{
		private const string m_FilterGroupCollection = "FilterGroupCollection";
		private const string STATE_VALUE_PRODUCT_FAMILY = "ProductFamily";
		/// <summary>
		/// State key for the value of the control that opened the popup; it seeds the first search.
		/// </summary>
		private const string STATE_VALUE_SRC_ID = "srcString";

		#region Public Methods

		public WorkGroupSearchPopupApplet()
		{}

		protected override string PageUrl
		{
			get{return PagePath + "/WorkGroupSearchPopup.aspx";}
		}


		protected override void CleanUpStateSettings()
		{
			base.CleanUpStateSettings();
            this.ClearStateValue(STATE_VALUE_PRODUCT_FAMILY);
            this.ClearStateValue(STATE_VALUE_SRC_ID);            
		}

		

		public Result InitView(string productFamily)
		{
			Result retValue	= Result.Success;

			try
			{
                // The caller's current value is saved before the family check, so it stays in
                // state even when the family is rejected.
                this.SaveStateValue(STATE_VALUE_SRC_ID, GetControlValue(VContext.SourceID));
                this.SaveStateValue(STATE_VALUE_PRODUCT_FAMILY, productFamily);

				string strCollection = "";

				// Only four family strings are accepted. For example, "CDR.Use" selects
				// "Welririx.CDR.Use.FilterGroupCollection", and any other string throws, which the
				// catch turns into an error box without opening the window.
				switch (productFamily)
				{
					case "CDR.Planning":
						strCollection = "Welririx.CDR.Planning.FilterGroupCollection";
						break;

					case "CDR.Project":
						strCollection = "Welririx.CDR.Project.FilterGroupCollection";
						break;

                    case "CDR.Building":
                        strCollection = "Welririx.CDR.Building.FilterGroupCollection";
                        break;
                    case "CDR.Use":
                        strCollection = "Welririx.CDR.Use.FilterGroupCollection";
                        break;

					default:
						throw new Exception("Invalid product familiy.");
				}
				// A collection that is already registered is kept, so a later call does not
				// replace it.
				if (strCollection != "" && CompList.GetByID(m_FilterGroupCollection) == null)
				{
					CompList.Add(strCollection, m_FilterGroupCollection);
				}
				retValue = OpenModalWindow(PageUrl, 700, 536, "Work Group Popup");
			}
			catch (Exception e)
			{
				OpenErrorBox(e);
			}
		
			return retValue;
		}
		
		protected override Result InitialLoad()
		{
			Result retValue = Result.Success;
			retValue = base.InitialLoad();
			if (retValue.IsSuccess)
			{
                if (this.GetStateValue(STATE_VALUE_SRC_ID) != null)
				{
					EditBox groupID = (EditBox)FindControl("ebWorkGroupID");
                    if (groupID != null && this.GetStateValue(STATE_VALUE_SRC_ID) != null)
					{
						groupID.Text = (string)this.GetStateValue(STATE_VALUE_SRC_ID);
					}
				}

				retValue += LoadGroup(true);
			}
			return retValue;
		}

		protected override Result SetDefaultValues()
		{
			Result retValue	= Result.Success;
			retValue = base.SetDefaultValues();
			return retValue;
		}

		/// <summary>
		/// Every search filters on GroupType equal to WorkGroup, and a name IsLike filter is added
		/// only when the search text, trimmed, is not empty. For example, a saved value of "  "
		/// searches all work groups of the family. The first search takes its text from state;
		/// later searches take it from the edit box.
		/// </summary>
		private Result LoadGroup(bool bIsInitialSearch)
		{
			Result retValue = Result.Success;
			ComponentCollection colFilterGroups = (ComponentCollection)CompList.GetByID(m_FilterGroupCollection);
			DBOperativeCollection dbOps = new DBOperativeCollection();
			string strgroupID = "";
			if (bIsInitialSearch)
			{
                if (this.GetStateValue(STATE_VALUE_SRC_ID) != null)
                    strgroupID = (string)this.GetStateValue(STATE_VALUE_SRC_ID);
			}
			else
				strgroupID = (string)GetControlValContaining("ebWorkGroupID");
            dbOps.Add(new IDOperativeByCommonID((string)GetStateValue(STATE_VALUE_PRODUCT_FAMILY), "FilterGroup.GroupType", ComparisonOperator.Equals, CDRFilterCodeGroupType.WorkGroup));
			
			if (strgroupID.Trim() != "")
                dbOps.Add(new IDOperativeByCommonID((string)GetStateValue(STATE_VALUE_PRODUCT_FAMILY), "FilterGroup.Name", ComparisonOperator.IsLike, strgroupID));
			
			retValue = colFilterGroups.Load(dbOps);
			
			return retValue;
		}
		public Result OnSearch()
		{
			Result retValue = Result.Success;
			retValue = LoadGroup(false);
			if (retValue.IsSuccess)
				retValue = RefreshGrid();
			return retValue;
		}
		public Result OnClear()
		{
			Result retValue = Result.Success;
			// Keys are gathered first, so SetControlValue does not change ControlValues while it
			// is being enumerated.
			System.Collections.IDictionaryEnumerator e = VContext.ControlValues.GetEnumerator();
			System.Collections.ArrayList ctrlsWithValue = new System.Collections.ArrayList();
			while (e.MoveNext())
			{
				if (e.Value.GetType() == typeof(string))
					ctrlsWithValue.Add(e.Key.ToString());
			}
			foreach (string strKey in ctrlsWithValue)
			{
				// Only string-valued controls whose key starts with "eb" are blanked. retValue
				// keeps just the last SetControlValue result.
				if (strKey.StartsWith("eb"))
				{
					retValue = SetControlValue(strKey, "");
				}
			}
			return retValue;
		}

		/// <summary>
		/// When user clicks select on the grid, this gets called. This closes the modal window and
		/// hands back the grid state to the calling applet. The calling applet is responsible for taking
		/// the key value and returning the code / description back to its displaying field.
		/// </summary>
		/// <returns></returns>
		public Result OnSelect()
		{
			Result retValue = Result.Success;
			GridState grid = (GridState)GetControlValue("grdSearch");

			// grid will never be null, but the selected key might if there was no search results
			// when select was clicked or if user clicked X instead
			if (grid != null && grid.SelectedKey != null)
				retValue = CloseModalView(grid);

			return retValue;
		}
		/// <summary>
		/// Reloads the groups itself before redrawing, and the Refresh result is added to the load
		/// result.
		/// </summary>
		private Result RefreshGrid()
		{
			Result retValue = Result.Success;
			retValue = LoadGroup(false);
			GridState grdState = (GridState)GetControlValue("grdSearch");
			if (grdState != null)
				retValue += grdState.Refresh(true);
			return retValue;
		}
		#endregion
	}
}
