/*
 * Lets the user search plan copies by location, copy number, copy ID and the empty and single-plan
 * flags, open the matching application viewer for a copy, and move selected copies to a new
 * location. InitView registers three components in CompList and shows the lookup page. Searches
 * and viewer closings go through RefreshGrid, which loads the plan copy collection from the page's
 * filters and refreshes the gdSearch grid. OnChangeLocation reads the selected copy keys from the
 * grid, saves them in state as SelectedKeys and sets CurrentPage before opening the change page.
 * InitialLoad then prefills that form, and OnLocationChangeSave applies it to every selected copy
 * in one transaction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;

using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Converters;
using Welririx.Core.Data;
using Welririx.Core.Data.Connection;
using Welririx.Core.Util.TableParser;
using Welririx.UI.Web;
using Welririx.UI.Web.Events;
using Welririx.UI.Web.Controls;
using Welririx.Framework;

namespace Welririx.CDR
{
    /// <summary>
	///     This class is responsible to handle user actions on the display page
	/// </summary>
	public class PlanCopyLocationLookupApplet : VisualApplet
    {
        #region Private Variables

        #region Component List keys
        /// <summary>
        /// CompList IDs for three components: the collection shown in the grid, the plan copy whose
        /// location code LoadPlanCopies uses as a search criterion, and the common plan copy
        /// holding the location that the change page applies to each selected copy.
        /// </summary>
        private const string m_PlanCopyCollection = "PlanCopyCollection";
        private const string m_PlanCopy = "PlanCopy";
        private const string m_CommonPlanCopy = "CommonPlanCopy";
        #endregion
        #endregion

        #region Constructor
        /// <summary>
		///     Constructor
		/// </summary>
		public PlanCopyLocationLookupApplet()
        {
		}
        #endregion

        #region Private Properties
        /// <summary>
        /// Common plan copy keys taken from the grid when the change page was opened. When nothing
        /// is stored, a new empty list comes back, so callers can read Count without a null check.
        /// OnChangeLocation writes it, and InitialLoad and OnLocationChangeSave read it.
        /// </summary>
        protected IList<Int32> SelectedKeys
        {
            get
            {
                IList<Int32> lobjSelectedKeys = new List<Int32>();
                if (GetStateValue("SelectedKeys") != null)
                {
                    lobjSelectedKeys = GetStateValue<IList<Int32>>("SelectedKeys");
                }
                return lobjSelectedKeys;
            }
            set
            {
                SaveStateValue("SelectedKeys", value);
            }
        }

        /// <summary>
        /// Which page the applet is showing. It falls back to PlanLocationLookup when state holds
        /// nothing or holds a value of another type. InitialLoad uses it to tell a load of the
        /// change page from a load of the lookup page.
        /// </summary>
        protected PlanLocationLookupAppletURL CurrentPage
        {
            get
            {
                PlanLocationLookupAppletURL lobjPage = PlanLocationLookupAppletURL.PlanLocationLookup;
                if (GetStateValue("CurrentPage") != null &&
                    GetStateValue("CurrentPage") is PlanLocationLookupAppletURL)
                {
                    lobjPage = (PlanLocationLookupAppletURL)GetStateValue("CurrentPage");
                }
                return lobjPage;
            }
            set
            {
                SaveStateValue("CurrentPage", value);
            }
        }

        /// <summary>
        /// Internal name of session variable where the caller can pass 
        /// a value that identifies where the applet is being opened from.
        /// </summary>
        protected string SessionPopupSource
        {
            // Prefixing with the instance id keeps the key of one applet instance apart from that
            // of another open instance.
            get { return this.VContext.InstanceId + "_SOURCE"; }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Initializes the applet. 
        /// </summary>
        /// <returns> Result. </returns>
        public override Result InitView()
        {
            // Each component is added only when its ID is not yet in CompList, so a repeated
            // InitView leaves the registered components in place.
            Result lobjResult = Result.Success;
            if (this.CompList.GetByID(m_PlanCopyCollection) == null)
            {
                this.CompList.Add("Welririx.CDR.PlanCopyCollection", m_PlanCopyCollection);
            }
            if (this.CompList.GetByID(m_PlanCopy) == null)
            {
                this.CompList.Add("Welririx.CDR.PlanCopy", m_PlanCopy);
            }
            if (this.CompList.GetByID(m_CommonPlanCopy) == null)
            {
                this.CompList.Add("Welririx.CDR.CommonPlanCopy", m_CommonPlanCopy);
            }
            // Reset to the lookup page so that a change-page value left in state does not make
            // InitialLoad prefill the change form.
            CurrentPage = PlanLocationLookupAppletURL.PlanLocationLookup;
            lobjResult = SetViewPage(PagePath + "/PlanCopyLocationLookup.aspx");
            return lobjResult;
        }

        /// <summary>
        /// This method will be called while removing the current applet from the chain.
        /// Clears all the state variables of this applet so that in case the applet gets opened again within 
        /// the server delay period then the another instance of this applet will be able to work
        /// without any runtime problems.
        /// </summary>
        protected override void CleanUpStateSettings()
        {
            // CurrentPage and SelectedKeys read these state keys. Clearing them makes a reopened
            // applet start on the lookup page with no selection.
            base.CleanUpStateSettings();
            ClearStateValue("CurrentPage");
            ClearStateValue("DeletedKey");
            ClearStateValue("SelectedKeys");
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// This method will be executed when page loads
        /// </summary>
        /// <returns>Result. </returns>
        protected override Result InitialLoad()
        {
            // On the change page this prefills the common plan copy. When exactly one copy is
            // selected, that copy is loaded and its current location code is copied in; otherwise
            // the code is set to empty, so no single copy's location is shown. The location time
            // is set to now in both cases. An exception is shown in an error box, and the result
            // reached so far is returned.
            Result lobjResult = Result.Success;
            try
            {
                lobjResult = base.InitialLoad();
                if (lobjResult.IsSuccess && CurrentPage == PlanLocationLookupAppletURL.ChangeLocation)
                {
                    ICommonPlanCopy lobjCommonPlanCopy = (ICommonPlanCopy)CompList.GetByID(m_CommonPlanCopy);
                    if (lobjCommonPlanCopy != null)
                    {
                        string lstrCurrentLoc = "";
                        if (SelectedKeys.Count == 1)
                        {
                            // Because of the Count check, this loop body runs once, for the single
                            // key. A failed or empty load leaves lstrCurrentLoc empty, and a
                            // failed result is returned.
                            foreach (Int32 lintKey in SelectedKeys)
                            {
                                if (lobjResult.IsSuccess)
                                {
                                    ICommonPlanCopy lobjTemp = NewComponent<ICommonPlanCopy>();
                                    if (lobjTemp != null)
                                    {
                                        lobjTemp.CommonPlanCopyKey = lintKey;
                                        lobjResult = lobjTemp.LoadByKey();
                                        if (lobjResult.IsSuccess && !lobjResult.IsNoDataFound)
                                        {
                                            lstrCurrentLoc = lobjTemp.CurrentLocation.Code;
                                        }
                                    }
                                }
                            }
                        }
                        lobjCommonPlanCopy.CurrentLocation.Code = lstrCurrentLoc;
                        lobjCommonPlanCopy.CurrentLocationDateTime = System.DateTime.Now;
                    }
                }
            }
            catch (Exception ex)
            {
                OpenErrorBox(ex);
            }
            return lobjResult;
        }

        /// <summary>
        /// OnCDRApplicationViewer : opens the application viewer for the given plan copy
        /// </summary>
        /// <param name="obj">Parameters</param>
        /// <returns>Result</returns>
        public Result OnCDRApplicationViewer(params Object[] obj)
        {
            // obj[0] is the plan copy key from the grid; with no argument nothing opens and
            // Success is returned. The loaded copy's application picks the viewer by product
            // family. The viewer gets the family-specific application key, not the plan copy key,
            // followed by false. For a family outside the four cases nothing opens and the load
            // result is returned. OnViewerClosed is passed as the callback, so the grid reloads
            // when the viewer closes.
            Result lobjResult = Result.Success;
            if (obj != null && obj.Length >= 1)
            {
                int lintKey = Converter.CastToInt(obj[0]);
                IPlanCopy lobjPlan = NewComponent<IPlanCopy>();
                if (lobjPlan != null)
                {
                    lobjPlan.PlanCopyKey = lintKey;
                    lobjResult = lobjPlan.LoadByKey();
                    if (lobjResult.IsSuccess && !lobjResult.IsNoDataFound)
                    {
                        switch (lobjPlan.Application.CDRProductFamily)
                        {
                            case CDRProductFamily.BLD:
                                lobjResult = base.CallChildApplet(
                                        "Welririx.CDR.Building.BldgApplicationViewerApplet",
                                        new EventDelegate(OnViewerClosed),
                                        new object[]   {   lobjPlan.Application.CDRProductFamilyApplicationKey, 
                                                            false
                                                       }
                                    );
                                break;
                            case CDRProductFamily.PLN:
                                lobjResult = base.CallChildApplet(
                                        "Welririx.CDR.Planning.PlanApplicationViewerApplet",
                                        new EventDelegate(OnViewerClosed),
                                        new object[]   {   lobjPlan.Application.CDRProductFamilyApplicationKey, 
                                                            false
                                                       }
                                    );
                                break;
                            case CDRProductFamily.PROJ:
                                lobjResult = base.CallChildApplet(
                                        "Welririx.CDR.Project.ProjApplicationViewerApplet",
                                        new EventDelegate(OnViewerClosed),
                                        new object[]   {   lobjPlan.Application.CDRProductFamilyApplicationKey, 
                                                            false
                                                       }
                                    );
                                break;
                            case CDRProductFamily.USE:
                                lobjResult = base.CallChildApplet(
                                        "Welririx.CDR.Use.UseApplicationViewerApplet",
                                        new EventDelegate(OnViewerClosed),
                                        new object[]   {   lobjPlan.Application.CDRProductFamilyApplicationKey, 
                                                            false
                                                       }
                                    );
                                break;
                        }
                    }
                }
            }
            return lobjResult;
        }

        /// <summary>
        /// Shows Change Location Page
        /// </summary>
        /// <returns>Result</returns>
        public Result OnChangeLocation()
        {
            // SelectedKeys is saved even when empty, so an earlier selection never carries over.
            // CurrentPage must be set before the modal opens, because InitialLoad checks it to
            // decide whether to prefill the form. With no rows selected, a validation message is
            // set on the grid instead.
            Result lobjResult = Result.Success;
            IList<Int32> lintKeys = new List<Int32>();
            lintKeys = GetCopyKeys();
            SelectedKeys = lintKeys;
            if (lintKeys.Count > 0)
            {
                CurrentPage = PlanLocationLookupAppletURL.ChangeLocation;
                lobjResult = OpenModalWindow(PagePath + "/PlanCopyLocationChange.aspx", 600, 386, "Change Location");
            }
            else 
            {
                lobjResult = SetValidationMessage("gdSearch", "Select a Plan Copy");
            }
            return lobjResult;
        }

        /// <summary>
        /// Handles search button click event
        /// </summary>
		/// <returns>Result object</returns>
        public Result OnSearch()
        {
            // The search criteria are read from the page controls inside LoadPlanCopies, so a
            // search is only a grid refresh.
            Result lobjResult = Result.Success;
            lobjResult = RefreshGrid();
            return lobjResult;
        }

        /// <summary>
        /// Closes the confirm pop up
        /// </summary>
        /// <returns>Result</returns>
        public Result OnDeleteConfirmCancel()
        {
            // Only closes the view; nothing is deleted here.
            return CloseView();
        }

        /// <summary>
        /// Refreshes results when a viewer page has been closed. The viewer page can be closed because of a save or just a cancel.   
        /// </summary>
        /// <param name="obj"> No input arguments. </param>
        /// <returns> Result object </returns>
        public Result OnViewerClosed(params Object[] obj)
        {
            // The arguments are ignored, so a save and a cancel in the viewer are treated alike.
            // The grid reloads with the current criteria and its selection is cleared.
            return RefreshGrid();
        }

        /// <summary>
        /// Closes Change Location Modal Window
        /// </summary>
        /// <returns>Result</returns>
        public Result OnCloseChangeLocation()
        {
            Result lobjResult = Result.Success;
            lobjResult = this.CloseModalView();
            return lobjResult;
        }

        /// <summary>
        /// Saves location changes
        /// </summary>
        /// <returns>Result</returns>
        public Result OnLocationChangeSave()
        {
            // Applies the location entered on the change page to each selected copy inside one
            // transaction named LocationChange. That transaction is begun, committed or rolled
            // back through the common plan copy. Nothing happens when page validation fails.
            Result lobjResult = Result.Success;
            
            if (ValidatePageControls())
            {
                ICommonPlanCopy lobjCommonPlanCopy = (ICommonPlanCopy)CompList.GetByID(m_CommonPlanCopy);
                if (lobjCommonPlanCopy != null)
                {
                    bool blnOkToUpdate = true;
                    // A location flagged single-plan may hold only one copy, so moving two or more
                    // copies to it is refused before any update. For example, 3 selected keys with
                    // IsSinglePlan true sets the message and leaves the result Success.
                    if (lobjCommonPlanCopy.CurrentLocation.IsSinglePlan && SelectedKeys.Count > 1)
                    {
                        blnOkToUpdate = false;
                        SetValidationMessage(GetDecoratedName("ebLocation"), "Location is in use");
                    }

                    
                    if (blnOkToUpdate && SelectedKeys.Count > 0)
                    {
                        lobjResult = lobjCommonPlanCopy.BeginTransaction("LocationChange");
                        if (lobjResult.IsSuccess)
                        {
                            try
                            {
                                // After the first failure the loop keeps iterating but skips every
                                // remaining key, so the failing result reaches the rollback below.
                                // A key whose copy is not found gets no update.
                                foreach (Int32 lintKey in SelectedKeys)
                                {
                                    if (lobjResult.IsSuccess)
                                    {
                                        ICommonPlanCopy lobjTemp = NewComponent<ICommonPlanCopy>();
                                        if (lobjTemp != null)
                                        {
                                            lobjTemp.CommonPlanCopyKey = lintKey;
                                            lobjResult = lobjTemp.LoadByKey();
                                            if (lobjResult.IsSuccess && !lobjResult.IsNoDataFound) 
                                            {
                                                lobjTemp.CurrentLocation = lobjCommonPlanCopy.CurrentLocation;
                                                // Comments and the location and status times are
                                                // copied only when assigning the location marked
                                                // CURRENTLOC dirty. A copy whose location did not
                                                // change is still passed to UpdateWithLog.
                                                if (lobjTemp.IsDirty("CURRENTLOC"))
                                                {
                                                    lobjTemp.LogComments = lobjCommonPlanCopy.LogComments;
                                                    lobjTemp.CurrentLocationDateTime = lobjCommonPlanCopy.CurrentLocationDateTime;
                                                    lobjTemp.CopyStatusDateTime = System.DateTime.Now;
                                                }

                                                lobjResult = lobjTemp.UpdateWithLog(1);
                                            }
                                        }
                                    }
                                }
                                if (lobjResult.IsSuccess)
                                {
                                    lobjResult = lobjCommonPlanCopy.CommitTransaction("LocationChange");
                                    if (lobjResult.IsSuccess)
                                    {
                                        // The modal closes only after a successful commit. On any
                                        // failure it is not closed here, so the page stays
                                        // available for the message.
                                        CloseModalView("RefreshGrid");
                                    }
                                }
                                else
                                {
                                    // The rollback result is merged into the failure with +=. When
                                    // the merged code is LocationInUse, the failure becomes a
                                    // validation message on the location field and the result
                                    // becomes Success, so the user can pick another location on
                                    // the same page.
                                    lobjResult += lobjCommonPlanCopy.RollBackTransaction("LocationChange");
                                    if (lobjResult.Code == CommonPlanCopy.LocationInUse)
                                    {
                                        SetValidationMessage(GetDecoratedName("ebLocation"), "Location is in use");
                                        lobjResult = Result.Success;
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // An exception during the updates also rolls back, and the
                                // exception is added to the result as an error with code 2032.
                                lobjResult += lobjCommonPlanCopy.RollBackTransaction("LocationChange");
                                lobjResult += new Result(2032, ResultSeverity.Error, ex);
                            }
                        }
                    }
                }
                else
                {
                    OpenMessageBox("Cannot find component from CompLisat");
                }
            }
            return lobjResult;
        }
        #endregion

        #region utility methods
        /// <summary>
		/// Refreshes control value(grid).
		/// </summary>
		/// <returns> Result object: success/failure. </returns>
		public Result RefreshGrid()
        {
            // The collection is reloaded before the grid refresh, so the grid shows the new rows,
            // and the selection is cleared afterwards. Results are merged with +=, so a load
            // failure is still returned when the grid refresh succeeds.
            Result lobjResult = Result.Success;
            lobjResult = LoadPlanCopies();
            GridState lobjState = (GridState)GetControlValue("gdSearch");
            if (lobjState != null)
            {
                lobjResult += lobjState.Refresh(true);
                lobjResult += lobjState.ClearSelections();
            }
            return lobjResult;
        }

        /// <summary>
        /// Loads Plan Copies
        /// </summary>
        /// <returns>Result</returns>
        private Result LoadPlanCopies()
        {
            // Builds one filter for each criterion that has a value, then loads the collection
            // with them. For example, location code "B2" and copy number 7 add two operatives: one
            // for a location starting with "B2", which also matches "B20", and one for a copy
            // number equal to "7".
            Result lobjResult = Result.Success;
            IPlanCopyCollection lobjCopies = (IPlanCopyCollection)CompList.GetByID(m_PlanCopyCollection);
            IPlanCopy lobjPlanCopy = (IPlanCopy)CompList.GetByID(m_PlanCopy);
            DBOperativeCollection lobjOps = new DBOperativeCollection();
            if (lobjPlanCopy.CommonPlanCopy.CurrentLocation.Code.Trim() != "")
            {
                lobjOps.Add(new IDOperativeByCommonID("CDR", "PlanCopy.CommonPlanCopy.CurrentLocation.Code", ComparisonOperator.StartsWith, lobjPlanCopy.CommonPlanCopy.CurrentLocation.Code));
            }
            // A copy number of zero or less counts as not entered, and so does a blank copy ID
            // below.
            if (GetControlValueContaining("ebCopyNumber") != null &&
                GetControlValContaining<Int32>("ebCopyNumber") > 0)
            {
                lobjOps.Add(new IDOperativeByCommonID("CDR", "PlanCopy.CommonPlanCopy.CopyNumber", ComparisonOperator.Equals, GetControlValContaining<Int32>("ebCopyNumber").ToString()));
            }
            if (GetControlValueContaining("ebCopyID") != null &&
                GetControlValContaining<String>("ebCopyID").Trim() != "")
            {
                lobjOps.Add(new IDOperativeByCommonID("CDR", "PlanCopy.CommonPlanCopy.CopyId", ComparisonOperator.StartsWith, GetControlValContaining<String>("ebCopyID").ToString()));
            }
            // The checkbox values are cast straight to Boolean. When ticked, cbEmpty keeps copies
            // with no location, and cbSingle keeps copies at locations whose single-plan flag is
            // "Y".
            if ((Boolean)GetControlValue("cbEmpty"))
            {
                lobjOps.Add(new IDOperativeByCommonID("CDR", "PlanCopy.CommonPlanCopy.CurrentLocation.Code", ComparisonOperator.IsNull, ""));
            }
            if ((Boolean)GetControlValue("cbSingle"))
            {
                lobjOps.Add(new IDOperativeByCommonID("CDR", "PlanCopy.CommonPlanCopy.CurrentLocation.IsSinglePlan", ComparisonOperator.Equals, "Y"));
            }

            lobjResult = lobjCopies.Load(lobjOps);
            return lobjResult;
        }

        /// <summary>
        /// Gets Copy Keys
        /// </summary>
        /// <returns>Plan Copy Keys</returns>
        private IList<Int32> GetCopyKeys()
        {
            // For each selected grid row, takes the value of the cell bound to
            // CommonPlanCopy.CommonPlanCopyKey, so two selected rows give two keys in SelectedRows
            // order. Cells with a null column ID or another binding are skipped. Without the grid,
            // a message box is shown and an empty list is returned. The list is always returned
            // read-only.
            List<Int32> lintKeys = new List<Int32>();
            GridState loCopyGrid = GetControlValueContaining<GridState>("gdSearch");
            if (loCopyGrid != null)
            {
                if (loCopyGrid.SelectedRows.Count > 0)
                {
                    foreach (GridState.GridRow lrow in loCopyGrid.SelectedRows)
                    {
                        foreach (GridState.GridCell lcell in lrow.Cells)
                        {
                            if (lcell.Column.ID != null && lcell.Column.Bind.CompareTo("CommonPlanCopy.CommonPlanCopyKey") == 0)
                            {
                                lintKeys.Add(Converter.CastToInt(lcell.Value));
                            }
                        }
                    }
                }
            }
            else
            {
                OpenMessageBox("Cannot find GridState");
            }
            return lintKeys.AsReadOnly();
        }

        #endregion
    }
}
