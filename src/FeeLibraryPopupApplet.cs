using
 System;
using
 System.Collections;
using
Welririx.Core;
using
Welririx.Search;
using Welririx.Core.Data;
namespace
Welririx.CDR
{  
    public class FeeLibraryPopupApplet : SearchApplet
	{//  Fee Library Popup constructor.  Sets the default title to 'Fee Library Popup'.
        public FeeLibraryPopupApplet()
		{
			DefaultTitle = "Fee Library Popup";   
        }	
		/// <summary>
		/// Session key scoped to this popup instance, so two open popups don't share a source
		/// value.
		/// </summary>
		protected string SessionPopupSource
		{
			get
			{ 
				return VContext.InstanceId + "_SOURCE";
			}
		}
        
		/// Databind helper function (gets/sets the CDRProductFamily instance on the state object).
        protected CDRProductFamily CdrProductFamily
        {
			get
            { 
				return (CDRProductFamily)(this.GetStateValue("CDRProductFamily"));
            }
            set 
            { 
				this.SaveStateValue("CDRProductFamily", value);
            }
        }
        
		/// Databind helper function (gets/sets the ApplicationFeeType instance on the state object).
        protected ApplicationFeeType FeeClass
        {
			get
            { 
				return (ApplicationFeeType)(this.GetStateValue("FeeClass"));
            }
            set 
            { 
				this.SaveStateValue("FeeClass", value);
            }
        }
		
		
		/// 	<summary>
		///     Performs the initial load of the applet.
		/// 	</summary>
		/// 	<returns>
		///     Result object containing success/fail status and any warnings generated during execution.
		/// 	</returns>
		protected override Result InitialLoad()	
		{
			Result retVal = Result.Success;
			retVal = base.InitialLoad();
			return retVal;
		}
		
		/// Initializes the view of the applet.
		public override Welririx.Core.Result InitView() 
        {
			string controlID = VContext.SourceID;
			DBOperativeCollection  collection = new DBOperativeCollection(); 
			// A source id that is empty or a single space means there is no calling control to
			// take a prefilled description from.
			if ((controlID!=null)&&(controlID.Length>0)&&(controlID != " "))
			foreach (System.Collections.DictionaryEntry entry in VContext.ControlValues)	
			{
				if (entry.Key.ToString() == controlID)
				{
					string controlValue = entry.Value.ToString();
					// A blank value in the calling control gives no filter, and the popup then
					// opens with no criteria.
					if (controlValue.Trim().Length <= 0)
						break;					
					collection.Add(new IDOperativeByCommonID(
						"CDR",  //  BusinessObject
						"FeeType.FeeDescription", //  FieldName
						ComparisonOperator.Like,  //  Operator
						controlValue  //  Value
					));
					break;
				}
			}

			if (collection.Count > 0)
				return InitView(true,true, this.PagePath + "/FeeApplet/FeeLibraryApplet/FeeLibraryPopupPage.ascx", collection);
		 
			return InitView(true,true, this.PagePath + "/FeeApplet/FeeLibraryApplet/FeeLibraryPopupPage.ascx");
        }

		
		/// Initializes the applet's arguments.
		public Result InitView(
			CDRProductFamily CdrProductFamily,
			ApplicationFeeType FeeClass,
			string FeeCode,
			string FeeDescription)
		{
			// Hold on to the information for later
			this.CdrProductFamily = CdrProductFamily;
			this.FeeClass = FeeClass;

			// Build up the search criteria
			DBOperativeCollection  collection = new DBOperativeCollection(); 
			
			// FeeCode and FeeDescription must not be null, since Length is read directly; an empty
			// string skips that filter.
			if (FeeCode.Length > 0)
			{
				collection.Add(new IDOperativeByCommonID(
					"CDR", //  BusinessObject
					"FeeType.FeeCode",  //  FieldName
					ComparisonOperator.Like, //  Operator
					FeeCode //  Value
				));
			}

			if (FeeDescription.Length > 0)
			{
				collection.Add(new IDOperativeByCommonID(
					"CDR", //  BusinessObject
					"FeeType.FeeDescription", //  FieldName
					ComparisonOperator.Like, //  Operator
					FeeDescription 
				));
			}

			// Finally, instruct the applet to view itself
			if (collection.Count > 0)
				return InitView(true,true, this.PagePath + "/FeeApplet/FeeLibraryApplet/FeeLibraryPopupPage.ascx", collection);
			return InitView(true,true, this.PagePath + "/FeeApplet/FeeLibraryApplet/FeeLibraryPopupPage.ascx");
		}

		
		/// Cleans up any state and session settings upon close/cancel of this applet.
		protected override void CleanUpStateSettings()
		{   
			base.CleanUpStateSettings();

			// Clear out the session values
			VContext.Session.Remove(SessionPopupSource);

			// Clear out the state values
			ClearStateValue("CDRProductFamily");
			ClearStateValue("FeeClass");
		}
	
		
		/// 	<summary>
		/// 	Performs the search. This is a method startup opportunity.
		/// 	This method is called just before the Search is performed, so any
		/// 	filters, etc that should be added to the WHERE clause of the
		/// 	search can be performed here. In this instance, here we apply the
		/// 	product family and fee class filters as well as filtering out
		/// 	records that are not effective when the checkbox is selected.
		/// 	</summary>
		/// 	<param name="oWhere">
		/// 	User current starting point for WHERE clause, any additional
		/// 	filtering should be added to this DBOperativeCollection and not
		/// 	already have the "WHERE" keyword added
		/// 	</param>
		/// 	<param name="substitute">
		/// 	True if the SQL criteria string should be built straight from
		/// 	search controls.  Otherwise, if false, the SearchFilter instance
		/// 	will be used.
		/// 	</param>
		/// 	<returns>Result indicating success of the search's execution</returns>
		protected override Result PerformSearch(Welririx.Core.Data.DBOperativeCollection oWhere, bool substitute)
        {
            Result retVal = Result.Success;

			// indicate we want distinct selections (search defaults to it)
			this.UseDistinctSelect = true;
 			
			// create the sql builder - for security if query needs to be changeed
			SqlBuilder builder = new SqlBuilder(this.Context.CurrentUser.UsersDefaultProvider);

            if (oWhere == null )
            {
                oWhere = new DBOperativeCollection();
         
            }
            else
            {
                //Clear out the usless conditions lists from the where clause.
                if (oWhere.Count > 0 && 
                    oWhere[0].Value != null &&
                    oWhere[0].Value.ToString().Length == 0) 
                {                 
                    // Drops a leading condition whose value is empty, so an empty search box does
                    // not filter on "".
                    oWhere.RemoveAt(0);
                }
            }

			// Narrow the search results

			// Product Family
			if (CdrProductFamily != CDRProductFamily.None)
			{
				oWhere.Add(new IDOperativeByCommonID(
					"CDR", //  BusinessObject
					"FeeType.CDRProductFamily",  //  FieldName
					ComparisonOperator.Equal, //  Operator
					CdrProductFamily //  Value
					));
			}

			// Fee Class
			if (FeeClass != ApplicationFeeType.None)
			{
				oWhere.Add(new IDOperativeByCommonID(
					"CDR", //  BusinessObject
					"FeeType.FeeClass",  //  FieldName
					ComparisonOperator.Equal, //  Operator
					FeeClass //  Value
					));
			}

			// Effective only (if selected)
			string EffectiveOnlyName = GetDecoratedName("cbEffectiveOnly_Search");
			// If the checkbox's decorated name cannot be found, the effective-only filter is still
			// applied by default. If it is found, its value must be a bool or the cast throws.
			if ((EffectiveOnlyName == null) || ((bool)GetControlValue(EffectiveOnlyName)) == true) 
			{
				if (oWhere != null)
				{
					// For the "Null or Less than or equal to" portion
					DBOperativeCollection oper = new DBOperativeCollection();
					oper.Add(new IDOperativeByCommonID(
						"CDR", //  BusinessObject
						"FeeType.EffectiveDate",  //  FieldName
						ComparisonOperator.IsNull, //  Operator
						"null" //  Value
						));

					oper.Add(new IDOperativeByCommonID(
						"CDR", //  BusinessObject
						"FeeType.EffectiveDate",  //  FieldName
						ComparisonOperator.LessThanOrEqual, //  Operator
						ServerApplication.GetDateToday() //  Value
						));

					// Each nest is ORed inside and ANDed onto the rest, giving (EffectiveDate is
					// null or <= today) and (ExpireDate is null or > today). A fee that expires
					// today is excluded.
					oWhere.Add(new IDOpNestCollection(oper, Concatinator.Or ,Concatinator.And));

					// For the "Expiration Date is Null or Greater than today's date"
					DBOperativeCollection oper2 = new DBOperativeCollection();
					oper2.Add(new IDOperativeByCommonID(
						"CDR", //  BusinessObject
						"FeeType.ExpireDate",  //  FieldName
						ComparisonOperator.IsNull, //  Operator
						"null" //  Value
						));

					oper2.Add(new IDOperativeByCommonID(
						"CDR", //  BusinessObject
						"FeeType.ExpireDate",  //  FieldName
						ComparisonOperator.GreaterThan, //  Operator
						ServerApplication.GetDateToday() //  Value
						));

					oWhere.Add(new IDOpNestCollection(oper2, Concatinator.Or,Concatinator.And));
					// End adding condition checks(   ((ed is null) or ed <= the current date) and ((xd is null) or (xd > the current date) )
				}
			}

			if(oWhere != null)
			{
				retVal = base.PerformSearch(oWhere, substitute, builder);
			}

			return retVal;
        }

		
		/// Action to clear button.
		public Result OnClickClear()
		{
			Result retVal = Result.Success;
			retVal += base.ForcedClearForm();
			return retVal;
		}

		
		/// <summary>
		/// This method, takes place after the controls have been cleared and
		/// before their selections are saved by the applet.  The applet executes
		/// this method for each control that has its value cleared.  The method
		/// can be used for such things as preventing the clearing of a control's
		/// selected value from any other perspective for a specific control. 
		/// </summary>
		/// <param name="sControlID">Control ID</param>
		/// <param name="objCurrentValue">Control's selected value</param>	
		/// <returns>
		/// Specifing false instructs the applet to void the selected value of
		/// a control.  Returning true instructs the applet not to clear the value
		/// </returns>
		protected override bool OnClearingControlValue(string sControlID, object objCurrentValue) 
		{
			// The grid name box and the effective-only checkbox keep their values when the form is
			// cleared.
			if (sControlID.IndexOf("searchEditBoxGridName") > -1)
				return true;

			if (sControlID.IndexOf("cbEffectiveOnly_Search") > -1)
				return true;

			return false;
		}
	}
}
