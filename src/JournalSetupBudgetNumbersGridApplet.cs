/*
 * Child applet that opens the budget number formula grid as a modal page and manages the event
 * handlers listed in it. Every InitView overload opens the page at 600 by 286 and then stores the
 * owner moniker, event name, selected row and add/update/delete access ids in applet state.
 * InitialLoad and RefreshGrid read those values back, load the named event for the owner's family
 * and component, and turn its associated handlers into rows of handler key and display name.
 * Editing and coding calls open the code event child applet with RefreshGrid as the callback.
 * Deleting checks every journal setup's credit and debit formulas first. InitView must have run
 * before the other methods, because they cast the stored state values directly.
 */
using System;
using System.Data;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.BatchProcessing;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.WebControls;
using Welririx.UI.Web.Events;
using Welririx.EventMaintenance;


namespace Welririx.CDR
{
    public class JournalSetupBudgetNumbersGridApplet : ChildVisualApplet
    {
        protected override string PageUrl
        { 
            get
            {
                // Grid page path relative to PagePath.
                return PagePath + "/JournalSetup/JournalSetupBudgetNumbersGrid.aspx";
            }
        }

        public JournalSetupBudgetNumbersGridApplet()
        {}

        protected override Result SetDefaultValues()
        {
            Result retVal = Result.Success;
            // Assigns rather than adds, so the base result is returned unchanged.
            retVal = base.SetDefaultValues();
            return retVal;
        }

        #region State Methods

        protected override void CleanUpStateSettings()
        {
            base.CleanUpStateSettings();

            // Clears each of the six keys the InitView overloads write.
            this.ClearStateValue("owner");
            this.ClearStateValue("event");
            this.ClearStateValue("selIdent");
            this.ClearStateValue("AddAccess");
            this.ClearStateValue("UpdAccess");
            this.ClearStateValue("DelAccess");
        }

        protected override Result RetrieveStateSettings()
        {
            // load the state settings
            Result retVal = base.RetrieveStateSettings();
            return retVal;
        }

        protected override void SaveStateSettings(bool final)
        {
            base.SaveStateSettings(final);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// No title flag, so the grid opens with the hard-coded "Formula Popup" title.
        /// </summary>
        public Result InitView(string owner, string evtName)
        {
            // Opens with the default title, no preselected row (-1) and access ids 0.
            return InitView(false, owner, evtName, -1, "");
        }

        public Result InitView(string owner, string evtName, string sPopupTitle)
        {
            // Uses the caller's title with no selected row (-1); the called overload stores access
            // ids 0.
            return InitView(true, owner, evtName, -1, sPopupTitle);
        }

        public Result InitView(bool bUseTitle, string owner, string evtName, int selectedIdent, string sPopupTitle)
        {
            Result retVal = Result.Success;

            try
            {
                if (bUseTitle)
                {
                    // State values below are saved whatever result the open returns. Only an
                    // exception skips them; the error box is shown, and if OpenModalWindow itself
                    // threw, retVal is still Success.
                    retVal = base.OpenModalWindow(PageUrl, 600, 286, sPopupTitle); // open the grid page
                }
                else
                {
                    // Literal title here, whereas the eight-argument overload loads a localized
                    // title.
                    retVal = base.OpenModalWindow(PageUrl, 600, 286, "Formula Popup"); // open the grid page
                }

                this.SaveStateValue("owner", owner);
                this.SaveStateValue("event", evtName);
                this.SaveStateValue("selIdent", selectedIdent);
                // Access ids 0, as the journal setup screen passes them, so InitialLoad finds them.
                this.SaveStateValue("AddAccess", 0);
                this.SaveStateValue("UpdAccess", 0);
                this.SaveStateValue("DelAccess", 0);
            }
            catch (Exception ex)
            {
                base.OpenErrorBox(ex);
            }
            return retVal;
        }

        /// <summary>
        /// Access ids are saved first and then the title overload taking access ids is called,
        /// which writes the same ids again.
        /// </summary>
        public Result InitView(string owner, string evtName, string sPopupTitle,
                                       int nAddAccess, int nUpdAccess, int nDelAccess)
        {
            Result retVal = Result.Success;

            this.SaveStateValue("AddAccess", nAddAccess);
            this.SaveStateValue("UpdAccess", nUpdAccess);
            this.SaveStateValue("DelAccess", nDelAccess);

            // Title always used and no selected row (-1), with the same access ids passed through.
            retVal = InitView(true, owner, evtName, -1, sPopupTitle, nAddAccess, nUpdAccess, nDelAccess);
            return retVal;
        }

        public Result InitView(bool bUseTitle, string owner, string evtName, int selectedIdent,
                                       string sPopupTitle, int nAddAccess, int nUpdAccess, int nDelAccess)
        {
            Result retVal = Result.Success;

            try
            {
                if (bUseTitle)
                {
                    retVal = base.OpenModalWindow(PageUrl, 600, 286, sPopupTitle); // open the grid page
                }
                else
                {
                    // Localized title looked up by string key for the untitled case.
                    retVal = base.OpenModalWindow(PageUrl, 600, 286, ServerApplication.Strings.LoadLocalString("JournalSetupBudgetNumbersGridApplet_FormulaPopup")); // open the grid page
                }


                this.SaveStateValue("owner", owner);
                this.SaveStateValue("event", evtName);
                this.SaveStateValue("selIdent", selectedIdent);
                this.SaveStateValue("AddAccess", nAddAccess);
                this.SaveStateValue("UpdAccess", nUpdAccess);
                this.SaveStateValue("DelAccess", nDelAccess);
            }
            catch (Exception ex)
            {
                base.OpenErrorBox(ex);
            }
            return retVal;
        }

        #endregion

        #region Overload

        /// <summary>
        /// Rebuilds the grid from state when the page first loads.
        /// </summary>
        protected override Result InitialLoad()
        {
            Result retVal = Result.Success;

            String owner = (String)GetStateValue("owner");
            String sEvent = (String)GetStateValue("event");
            // Unboxing casts throw if InitView has not stored these keys.
            int selectedIdent = (int)GetStateValue("selIdent");

            // The overloads without access ids save them as 0.
            int nAddAccess = (int)GetStateValue("AddAccess");
            int nUpdAccess = (int)GetStateValue("UpdAccess");
            int nDelAccess = (int)GetStateValue("DelAccess");

            // Null when the page is not JournalSetupBudgetNumbersGrid; it is then used only inside
            // the success branch.
            JournalSetupBudgetNumbersGrid frmGrid = this.Page as JournalSetupBudgetNumbersGrid;
 
            // GET CALC METHODS
            DataTable gridData1 = new DataTable();
            // Columns added by name only are string typed, so each handler key is stored as its
            // text form, e.g. 42 becomes "42".
            gridData1.Columns.Add("dispName");
            gridData1.Columns.Add("intName");

            // A fresh event component is created for each load, acting as the current user.
            IWelririxEvent eventManager = (IWelririxEvent)ServerApplication.NewComponent("Welririx.Core.WelririxEvent", null, this.CurrentUser);
            // The owner moniker supplies both the product family and the business object name of
            // the event.
            eventManager.ProductFamilyName = Moniker.GetFamilyName(owner);
            eventManager.BusinessObjectName = Moniker.GetCompName(owner);
            eventManager.Name = sEvent;

            // load the event with the given name
            retVal = eventManager.Load();
            // On a failed event load the grid is left empty and the failure result is returned.
            if (retVal.IsSuccess)
            {
                // read the collection of associated events of the event.
                // Put the event name in the collection to the list of events
                // for the grid. The grid will be loaded with all the events
                eventManager.AssociatedEvents.Load();
                IEventHandlerCollection collAssociatedEvents = eventManager.AssociatedEvents;
                foreach (IEventHandler assocEvents in collAssociatedEvents)
                {
                    // creates new row for the grid.
                    DataRow newRow1 = gridData1.NewRow();
                    newRow1["intName"] = assocEvents.HandlerKey;
                    newRow1["dispName"] = assocEvents.HandlerDisplayName;

                    // add the new row to the grid data
                    gridData1.Rows.Add(newRow1);
                }

                // add the grid data to the grid
                frmGrid.SelectionGrid.AddData(gridData1);
                // Keyed on intName, so keys the grid reports back, such as DeletedKeys, are
                // handler keys.
                frmGrid.SelectionGrid.KeyColumn = "intName";
                frmGrid.SelectionGrid.AddAccessID = nAddAccess;
                // Update access id maps to the grid's edit permission.
                frmGrid.SelectionGrid.EditAccessID = nUpdAccess; ;
                frmGrid.SelectionGrid.DeleteAccessID = nDelAccess;
            }

            return retVal;
        }
        #endregion

        /// <summary>
        /// Opens the code event editor for the named method; RefreshGrid runs as the callback.
        /// </summary>
        public Result EditCalculation(string methodName)
        {
            Result retVal = Result.Success;

            String owner = (String)GetStateValue("owner");
            String sEvent = (String)GetStateValue("event");
            GridState state = this.GetControlValue("CalcGrid") as GridState;

            retVal = this.CallChildApplet("Welririx.EventMaintenance.CodeEventApplet",
                                            new EventDelegate(this.RefreshGrid), owner, sEvent, "component", "", methodName);
            return retVal;
        }

        /// <summary>
        /// Same child applet call without a method name, for coding a new handler.
        /// </summary>
        public Result CodeNewCalculation()
        {
            Result retVal = Result.Success;
            String owner = (String)GetStateValue("owner");
            String sEvent = (String)GetStateValue("event");
            retVal = this.CallChildApplet("Welririx.EventMaintenance.CodeEventApplet",
                                            new EventDelegate(this.RefreshGrid), owner, sEvent, "component");

            return retVal;
        }

        /// <summary>
        /// Returns the posted grid state to whoever opened the modal view.
        /// </summary>
        public Result OnNavSelect()
        {
            GridState state = this.GetControlValue("CalcGrid") as GridState;
            return this.CloseModalView(state);
        }

        public Result OnCloseRule()
        {
            // Closes without returning a value.
            return this.CloseModalView();
        }

        /// <summary>
        /// Deletes a handler only when no journal setup uses it as a credit or debit budget number
        /// formula.
        /// </summary>
        public Result OnDeleteCalculation()
        {
            String owner = (String)GetStateValue("owner");
            String eventName = (String)GetStateValue("event");

            GridState state = this.GetControlValue("CalcGrid") as GridState;
            // Only the first deleted key is handled; a key of "42" parses to 42.
            int nKey = int.Parse(state.DeletedKeys[0].ToString());

            IEventHandler deleteRule = (IEventHandler)ServerApplication.NewComponent("Welririx.Core.EventHandler", null, this.CurrentUser);
            deleteRule.HandlerKey = nKey;
            // The load result is kept so that a failed load also blocks the delete below.
            Result retVal = deleteRule.Load();

            //check to see if any budget is using the method
            IJournalSetupCollection jsCollection = (IJournalSetupCollection)
                ServerApplication.NewComponent("Welririx.CDR.JournalSetupCollection", this.CurrentUser);
            // Loads every journal setup to search for references to the key.
            jsCollection.Load();

            bool canDelete = true;
            // Stops at the first setup whose credit or debit formula has the handler key.
            foreach (IJournalSetup jSetup in jsCollection)
            {
                int tmpKey;
                tmpKey = jSetup.CreditBudgetNumberFormula.HandlerKey;

                if (tmpKey.Equals(nKey) 
                    || jSetup.DebitBudgetNumberFormula.HandlerKey.Equals(nKey))
                {
                    canDelete = false;
                    break;
                }
            }
                
            if (canDelete)
            {
                // Runs Delete only if the handler loaded successfully; otherwise the load failure
                // is returned.
                if (retVal.IsSuccess)
                    retVal += deleteRule.Delete();
            }
            else
            {
                // When the handler is still referenced, shows a message and refreshes the grid so
                // it matches the stored handlers again.
                OpenMessageBox(ServerApplication.Strings.LoadLocalString("JournalSetupBudgetNumbersGridApplet_CannotDeleteRecord"));
                retVal += this.RefreshGrid(null);
            }
            return retVal;
        }

        /// <summary>
        /// The params signature lets it serve as the child applet callback; the arguments are
        /// ignored.
        /// </summary>
        public Result RefreshGrid(params Object[] parms)
        {
            Result retVal = Result.Success;

            String owner = (String)GetStateValue("owner");
            String sEvent = (String)GetStateValue("event");
            int selectedIdent = (int)GetStateValue("selIdent");

            GridState state = this.GetControlValue("CalcGrid") as GridState;

            // GET CALC METHODS
            DataTable gridData1 = new DataTable();
            gridData1.Columns.Add("dispName");
            gridData1.Columns.Add("intName");

            IWelririxEvent eventManager = (IWelririxEvent)ServerApplication.NewComponent("Welririx.Core.WelririxEvent", null, this.CurrentUser);
            eventManager.ProductFamilyName = Moniker.GetFamilyName(owner);
            eventManager.BusinessObjectName = Moniker.GetCompName(owner);
            eventManager.Name = sEvent;

            // load the event with the given name
            retVal = eventManager.Load();

            // Builds the same rows as InitialLoad. On failure the table stays empty but is still
            // pushed to the grid.
            if (retVal.IsSuccess)
            {
                // read the collection of associated events of the event.
                // Put the event name in the collection to the list of events
                // for the grid. The grid will be loaded with all the events
                eventManager.AssociatedEvents.Load();
                IEventHandlerCollection collAssociatedEvents = eventManager.AssociatedEvents;
                foreach (IEventHandler assocEvents in collAssociatedEvents)
                {
                    // creates new row for the grid.
                    DataRow newRow1 = gridData1.NewRow();
                    newRow1["intName"] = assocEvents.HandlerKey;
                    newRow1["dispName"] = assocEvents.HandlerDisplayName;

                    // add the new row to the grid data
                    gridData1.Rows.Add(newRow1);
                }
            }

            // Writes the rebuilt table into the grid state read from the posted CalcGrid control.
            state.AddData(gridData1, false);
            return retVal;
        }
    }

}
