/*
 * Shows, in a modal window, the reviews of one application and lets the user pick one. InitView
 * stores the application key. InitilizeReview then loads the application, records its product
 * family and family-specific key in state, and registers that family's review collection in
 * CompList. LoadReviews runs from InitialLoad and from searches and filters that collection by the
 * family key. OnSelect closes the modal and hands the grid state, with its selection, back to the
 * caller.
 */
using System;

using Welririx.Core;
using Welririx.Core.Data;
using Welririx.Core.Data.Connection;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.Core.Business;
using Welririx.Core.Util.TableParser;
using Welririx.UI.Web.Events;


namespace Welririx.CDR
{
    public class PlanCopyReviewPopupApplet: ChildVisualApplet 
	{
		#region Private Variables
        #region Component List keys
        /// <summary>
        /// CompList ID of the family-specific review collection that InitilizeReview registers.
        /// </summary>
        private const string m_ReviewCollection = "ReviewCollection";       
        #endregion
        #endregion 

        #region Constructor
		/// <summary>
		/// Constructor. Creates an instance of the PlanCopyReviewPopupApplet class.
		/// </summary>
		public PlanCopyReviewPopupApplet()
		{
		}
        #endregion 

        #region Private Properties
        /// <summary>
        /// Product family of the application, saved by InitilizeReview. It falls back to the enum
        /// value 0 when nothing is stored, and LoadReviews' switch has no case for that value.
        /// </summary>
        protected CDRProductFamily ProductFamily
        {
            get
            {
                CDRProductFamily lenmProductFamily = 0;
                if (GetStateValue("ProductFamily") != null)
                {
                    lenmProductFamily = GetStateValue<CDRProductFamily>("ProductFamily");
                }
                return lenmProductFamily;
            }
            set
            {
                SaveStateValue("ProductFamily", value);
            }
        }

        protected override String PageUrl
        {
            get
            {
                return PagePath + "/PlanCopyReviewPopup.aspx";
            }
        }

        /// <summary>
        /// Key of the application within its product family, which LoadReviews compares reviews
        /// against. Returns 0 when state holds nothing or holds a non-int value.
        /// </summary>
        protected int CDRKey
        {
            get
            {
                int lint = 0;
                if (GetStateValue("CDRKey") != null && GetStateValue("CDRKey") is int)
                {
                    lint = Converter.CastToInt(GetStateValue("CDRKey"));
                }
                return lint;
            }
            set
            {
                SaveStateValue("CDRKey", value);
            }
        }

        /// <summary>
        /// Application key passed to InitView. InitilizeReview loads the application by it.
        /// </summary>
        protected int ApKey
        {
            get
            {
                int lint = 0;
                if (GetStateValue("ApKey") != null && GetStateValue("ApKey") is int)
                {
                    lint = Converter.CastToInt(GetStateValue("ApKey"));
                }
                return lint;
            }
            set
            {
                SaveStateValue("ApKey", value);
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// This method will be called while removing the current applet from the chain.
        /// Clears all the state variables of this applet so that in case the applet gets opened again within 
        /// the server delay period then the another instance of this applet will be able to work
        /// without any runtime problems.
        /// </summary>
        protected override void CleanUpStateSettings()
        {
            // Clears the family and key state that LoadReviews and InitilizeReview rely on, so a
            // reopened popup loads its own application.
            base.CleanUpStateSettings();
            ClearStateValue("APKEY");
            ClearStateValue("ProductFamily");
            ClearStateValue("CDRKey");
        }

        /// <summary>
        /// This method will be called to launch the new applet from the parent applet.
        /// <returns> Result. </returns>
        /// </summary>
        public Result InitView(int apkey)
        {
            // The key must be stored before InitilizeReview, which reads it back from state. The
            // modal opens only when loading the application succeeded. An exception shows an error
            // box and returns an Exception result with code -1.
            Result lobjResult = Result.Success;
            try
            {
                ApKey = apkey;
                lobjResult = InitilizeReview();
                if (lobjResult.IsSuccess)
                {
                    lobjResult = this.OpenModalWindow(PageUrl, 700, 536, "Review Popup");
                }
            }
            catch (Exception ex)
            {
                OpenErrorBox(ex);
                lobjResult = new Result(-1L, ResultSeverity.Exception, ex);
            }
            return lobjResult;
        }

        /// <summary>
        /// Reviews are loaded only when the base load succeeded, and the two results are merged.
        /// </summary>
        protected override Result InitialLoad()
        {
            Result lobjResult = Result.Success;
            lobjResult = base.InitialLoad();
            if (lobjResult.IsSuccess)
            {
                lobjResult += LoadReviews();
            }
            return lobjResult;
        }

        /// <summary>
        /// Sets the default values. 
        /// </summary>
        /// <returns> Result. </returns>
        protected override Result SetDefaultValues()
        {
            Result lobjResult = base.SetDefaultValues();
            return lobjResult;
        }

        #endregion

        #region Private Methods
        /// <summary>
		/// Loads the reviews.
		/// <returns> Result. </returns>
		/// </summary>
		private Result LoadReviews()
		{
			// Each family has its own namespace and key path. For example, PLN filters
			// Review.PlanningApplication.PlanningApplicationKey in CDR.Planning for values equal
			// to CDRKey. The family and key come from state set by InitilizeReview, so this must
			// run after it.
			Result lobjResult = Result.Success;
            string lstrOperative = "";
            string lstrNS ="";
            switch (ProductFamily)
            {
                case CDRProductFamily.BLD:
                    lstrOperative = "Review.BuildingApplication.BuildingApplicationKey";
                    lstrNS = "CDR.Building";
                    break;
                case CDRProductFamily.PLN:
                    lstrOperative = "Review.PlanningApplication.PlanningApplicationKey";
                    lstrNS = "CDR.Planning";
                    break;
                case CDRProductFamily.PROJ:
                    lstrOperative = "Review.ProjectApplication.ProjectApplicationKey";
                    lstrNS = "CDR.Project";
                    break;
                case CDRProductFamily.USE:
                    lstrOperative = "Review.UseApplication.UseApplicationKey";
                    lstrNS = "CDR.Use";
                    break;
            }

			IComponentCollection lobjReviewCollection = (IComponentCollection)CompList.GetByID(m_ReviewCollection);
			DBOperativeCollection lobjWhereClauseList = new DBOperativeCollection();
			lobjWhereClauseList.Add(new IDOperativeByCommonID(lstrNS, lstrOperative, ComparisonOperator.Equals, CDRKey));
			// Without an application of the four families no collection was added: none are listed.
			if (lobjReviewCollection != null)
				lobjResult = lobjReviewCollection.Load(lobjWhereClauseList);
			return lobjResult;
		}

		/// <summary>
        /// Initializes the review collection
		/// <returns> Result. </returns>
		/// </summary>
		private Result InitilizeReview()
		{
			Result lobjResult = Result.Success;
            // Loads the application by ApKey. When it is found, its family and family key go to
            // state, and the family's ReviewCollection, created from its full type name, is
            // registered in CompList under m_ReviewCollection. If the application is not found, no
            // state is set and the load result is returned.
            IApplication lobjApplication = NewComponent<IApplication>();
            if (lobjApplication != null)
            {
                lobjApplication.ApplicationKey = ApKey;
                lobjResult = lobjApplication.LoadByKey();

                if (lobjResult.IsSuccess && !lobjResult.IsNoDataFound)
                {
                    ProductFamily = lobjApplication.CDRProductFamily;
                    CDRKey = lobjApplication.CDRProductFamilyApplicationKey;
                    string lstrNameSpace = "";
                    switch (lobjApplication.CDRProductFamily)
                    {
                        case CDRProductFamily.BLD:
                            lstrNameSpace = "Welririx.CDR.Building.ReviewCollection";
                            break;
                        case CDRProductFamily.PLN:
                            lstrNameSpace = "Welririx.CDR.Planning.ReviewCollection";
                            break;
                        case CDRProductFamily.PROJ:
                            lstrNameSpace = "Welririx.CDR.Project.ReviewCollection";
                            break;
                        case CDRProductFamily.USE:
                            lstrNameSpace = "Welririx.CDR.Use.ReviewCollection";
                            break;
                    }
                    // A family outside the four cases leaves the name empty, and no collection is
                    // created.
                    if (!String.IsNullOrEmpty(lstrNameSpace.Trim()))
                    {
                        IComponentCollection lobjReviews = NewComponent(lstrNameSpace) as IComponentCollection;
                        if (lobjReviews != null)
                        {
                            CompList.Add(lobjReviews, m_ReviewCollection);
                        }
                    }
                }
            }

			return lobjResult;
		}
        #endregion
        
        #region Event Handlers
		/// <summary>
        /// Handles search button click event
		/// </summary>
		/// <returns> Result object </returns>
		public Result OnSearch()
		{
			// A search simply reloads the reviews by the stored family key.
			Result lobjResult = Result.Success;
			lobjResult = RefreshGrid();
			return lobjResult;
		}

		/// <summary>
		/// Handles select button click event
		/// </summary>
		/// <returns> Result object </returns>
		public Result OnSelect()
		{
			Result lobjResult = Result.Success;
			// With no grid or no selected row, nothing closes and Success is returned, so the
			// popup stays open. Otherwise the whole grid state goes back to the caller through
			// CloseModalView.
			GridState loGridState = (GridState)GetControlValue("gdSearch");
            if (loGridState != null && loGridState.SelectedKey != null)
            {
                lobjResult = this.CloseModalView(loGridState);
            }
			return lobjResult;
		}

		#endregion

		#region Helper Methods
		/// <summary>
		/// Refreshes gridstate of the UI control.
		/// </summary>
		/// <returns> Result object: success/failure. </returns>
		private Result RefreshGrid()
		{
			// Reloads the reviews with the stored key and redraws the grid. The grid selection is
			// not cleared here.
			Result lobjResult = Result.Success;
			lobjResult = LoadReviews();
			GridState lobjState = (GridState)GetControlValue("gdSearch");
			if (lobjState != null)
			{
				lobjResult += lobjState.Refresh(true);
			}
			return lobjResult;
		}
		#endregion
	}
}
