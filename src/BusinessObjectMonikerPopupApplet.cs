using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Web;
using Welririx.Common;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.Data;
using Welririx.MetaData;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Welririx.UI.Web.Sessions;
using Welririx.ObjectEditor;
using System.Web.UI.WebControls;
using Welririx.UI.Web.XMLFeedBacks;
using System.Web.UI;
using System.Data.SqlClient;
using Welririx.RelationshipEditor.BMP;

namespace Welririx.CDR
{
    /// <summary>
    /// Applet containing all business logic for the Business Object Moniker Popup.
    /// </summary>
    public class BusinessObjectMonikerPopupApplet : ChildVisualApplet
    {
        #region Public Constants
        /// <summary>
        /// Result codes for failures raised by this applet.
        /// </summary>
        public struct ResultCodesApplet
        {
            public const long NULLComponent = 0;
            public const long NOTreeState = 1;
            public const long FAILEDLoad = 2;
            public const long NOTFOUNDData = 3;
            public const long FAILEDOperation = 4;
            public const long NOTFOUNDControl = 5;
        }
        #endregion
        #region Constants
        private const string GRID_CONTROL_ID = "gBusObjectMonikers";

        #region State Values
        private const string STATE_VALUE_ID_PARENT_MONIKERS_LIST = "LoadParentMonikersList";
        private const string STATE_VALUE_ID_SHOW_PARENT_FLAG_LIST = "ShowParentFlagList";
        private const string STATE_VALUE_ID_GRID_DATATABLE = "GridData";
        #endregion
        #endregion
        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public BusinessObjectMonikerPopupApplet()
            : base()
        {
        }
        #endregion
        #region Properties
        /// <summary>
        /// The url for the main information page for the applet.
        /// </summary>
        protected override string PageUrl
        {
            get { return base.PagePath + @"/FeeApplet/FeeLibraryApplet/BusinessObjectMonikerPopupPage.aspx"; }
        }
        /// <summary>
        /// The session key for the popup source.
        /// </summary>
        protected string SessionPopupSource
        {
            get { return VContext.InstanceId + "_" + "SOURCE"; }
        }

        /// <summary>
        /// The ArrayList of the Parent Monikers that we wish to load in the popup.
        /// </summary>        
        protected ArrayList LoadMonikersList
        {
            get
            {
                return (ArrayList)this.GetStateValue(STATE_VALUE_ID_PARENT_MONIKERS_LIST);
            }
            set
            {
                SaveStateValue(STATE_VALUE_ID_PARENT_MONIKERS_LIST, value);
            }
        }
        /// <summary>
        /// The ArrayList of the Bools that allow us to decide if we should include the Parent Monikers in the popup.
        /// </summary>        
        protected bool[] ShowParentList
        {
            get
            {
                return (bool[])this.GetStateValue(STATE_VALUE_ID_SHOW_PARENT_FLAG_LIST);
            }
            set
            {
                SaveStateValue(STATE_VALUE_ID_SHOW_PARENT_FLAG_LIST, value);
            }
        }
        #endregion

        #region Applet implementations
        /// <summary>
        /// Set default values for the page.
        /// </summary>
        /// <returns>A Welririx Result Object</returns>
        protected override Result SetDefaultValues()
        {
            Result oResult = base.SetDefaultValues();

            if (oResult.IsSuccess)
            {


            }
            return oResult;
        }
        /// <summary>
        /// Performs the initial load operations.
        /// </summary>
        /// <returns>A Welririx Result Object</returns>
        protected override Result InitialLoad()
        {
            Result oResult = Result.Success;

            // starting key for the parent rows, chosen to keep them unique
            int rowNumber = 1000;

            // get the default data
            oResult = base.InitialLoad();

            if (oResult.IsSuccess)
            {
                DataTable dataTable = new DataTable();
                dataTable.Columns.Add("GdColTableKey"); // This column hold current table key
                dataTable.Columns.Add("GdColFamilyKey"); // This column holds the current product family key
                dataTable.Columns.Add("GdColMoniker"); // This column holds the current table moniker
                dataTable.Columns.Add("GdColPAgency"); // This column holds the agency or owner of the parent
                dataTable.Columns.Add("GdColAgency"); // This column holds the agency or owner of the child
                dataTable.Columns.Add("GdColPLink"); // This column holds the link for the parent
                dataTable.Columns.Add("GdColCLink"); // This column holds the link for the child

                // for each parent moniker we need to load the data
                for (int i = 0; i < LoadMonikersList.Count; i++)
                {
                    // check to determine if we want to display the actual parent moniker which launch the popup.
                    // this determination of display is solely based on the flag that should be set in advance.
                    if (ShowParentList[i])
                    {
                        // parse out the parent moniker to its relative parts
                        String[] parentMoniker = AgencyCompLinkManager.ParseMoniker(LoadMonikersList[i].ToString());
                        // ParseMoniker output is read as agency, family and table in positions 0,
                        // 1 and 2.
                        String agency = parentMoniker[0];

                        String tableKey = rowNumber.ToString();
                        rowNumber++;

                        // The family and table parts are rejoined, e.g. parts "A", "Billing",
                        // "BillType" give "Billing.BillType" with agency "A".
                        String moniker = string.Format("{0}.{1}", parentMoniker[1], parentMoniker[2]);
                        String family_key = "";
                        String parentsAgency = "";
                        String parentLinkFld = "";
                        String thisLinkFld = "";
                        // add the results to the datatable
                        if (moniker.Trim() != "")
                        {
                            // A parent row leaves family key, parent agency and both link fields
                            // empty; only its key, moniker and agency are filled.
                            dataTable.Rows.Add(
                                new object[] { 
                                                tableKey, 
                                                family_key, 
                                                "     " + moniker, 
                                                parentsAgency, 
                                                agency,
                                                parentLinkFld,
                                                thisLinkFld }
                                               );
                        }
                    }

                    // load in the gathered data for this parent
                    oResult += PopulateLinkedMonikerGrid((String)LoadMonikersList[i], ref dataTable, CurrentUser);

                }
                // store the results
                SaveStateValue(STATE_VALUE_ID_GRID_DATATABLE, dataTable);
                // set the data
                Grid grid = FindControl(GRID_CONTROL_ID) as Grid;
                if (grid != null)
                {
                    // The grid is cleared before the rows are appended, so a reload replaces the
                    // old rows instead of adding to them.
                    grid.State.GridCommand.ClearFirst = true;
                    grid.State.GridCommand.AppendRows(dataTable);
                }
            }
            return oResult;
        }
        #endregion
        #region Public Methods
        /// <summary>
        /// Initializes the object containment applet.
        /// </summary>
        /// <returns>A Result object indicating success, or the failure reasons.</returns>
        public override Result InitView()
        {
            Result oResult = Result.Success;

            oResult = OpenModalWindow(PageUrl, 636, 636, "Business Object Moniker Popup");

            return oResult;
        }

        /// <summary>
        /// Initializes the object containment applet.
        /// </summary>
        /// <param name="ParentMonikers">A list of the monikers passed in, used to launch this popup</param>
        /// <param name="IncludeParentInGrid">A list of bools relating to the Moniker at the same index.</param>
        /// <returns>A Result object indicating success, or the failure reasons.</returns>
        public Result InitView(ArrayList ParentMonikers, bool[] IncludeParentInGrid)
        {
            // Both lists are stored in state because InitialLoad runs on a later request and reads
            // them there.
            this.LoadMonikersList = ParentMonikers;
            this.ShowParentList = IncludeParentInGrid;

            return InitView();
        }

        #endregion
        #region Applet overrides



        protected override void CleanUpStateSettings()
        {
            // Clear the .NET Framework's Session object
            base.CleanUpStateSettings();
            // The popup source session entry is removed along with the applet's own state values.
            VContext.Session.Remove(this.SessionPopupSource);
            ClearStateValue(STATE_VALUE_ID_PARENT_MONIKERS_LIST);
            ClearStateValue(STATE_VALUE_ID_SHOW_PARENT_FLAG_LIST);
            ClearStateValue(STATE_VALUE_ID_GRID_DATATABLE);
        }

        #endregion

        #region InstanceConnectionPoints - used by Welririx.UI.Web.Events.fcfw
        /// <summary>
        /// Selects the row in the grid that has been selected by the user.
        /// </summary>
        /// <returns>A Result object.</returns>
        public Result OnSelect()
        {
            Result oResult = Result.Success;
            int iTableKey;
            String[] strChildMoniker;
            String strChildLinkProp, strParentLinkProp;

            GridState state = (GridState)GetControlValueContaining(
               GRID_CONTROL_ID);
            if (state != null)
            {
                // get the selected row's data
                oResult = GetLinkedCompGridInfo(state,
                            out iTableKey, out strChildMoniker, out strChildLinkProp, out strParentLinkProp);

                // A NoDataFound result means no row was selected, and the modal view stays open.
                if (oResult.IsSuccess && !oResult.IsNoDataFound)
                {
                    // The child moniker is rebuilt as agency.family.table from the parsed selected
                    // row.
                    string childMoniker = string.Format("{0}.{1}.{2}", strChildMoniker[0], strChildMoniker[1], strChildMoniker[2]);

                    // close out the modal view with the habmod data
                    oResult += CloseModalView(iTableKey, childMoniker);
                }
            }
            return oResult;
        }
        #endregion
        #region Utility Methods
        /// <summary>
        /// This function gathers the colleciton of a linked components to a parent component, and the connection on adding the records to a table.
        /// </summary>
        /// <param name="moniker">The parent moniker to search by</param>
        /// <param name="dataTable">The table to add the values to</param>
        /// <param name="user">IAccessUser object; the user.</param>
        /// <returns>A Welririx Result Object</returns> 
        public Result PopulateLinkedMonikerGrid(
            String moniker, ref DataTable dataTable, IAccessUser user)
        {
            Result oResult = Result.Success;
            DataSet ds = null;

            // code for the concatenation simplification
            string concat_simplifier = "+";
            // Oracle joins strings with "||"; other providers use "+".
            if (user.GetProvider().PlatformVendor == Welririx.Core.Data.PlatformVendor.Oracle)
            {
                concat_simplifier = "||";
            }

            // parse out the moniker to get all its parts
            String[] strMoniker = AgencyCompLinkManager.ParseMoniker(moniker);
            // the statement to execute

            string sSQL = "SELECT ";
            sSQL += "PF.OWNER ChildsProductFamilyOwner, ";
            sSQL += "PF.NAME " + concat_simplifier + " '.' " + concat_simplifier + " TBL.COMMONID ChildTableMoniker, ";
            sSQL += "TBL.TABLEKEY ChildTableKey, ";
            sSQL += "PF.PRODFAMILYKEY ChildFamilyKey, ";
            sSQL += "COL.COMMONID ChildLinkProperty, ";
            sSQL += "REFPF.OWNER ParentsProductFamilyOwner, ";
            sSQL += "REFPF.NAME " + concat_simplifier + " '.' " + concat_simplifier + " REFTBL.COMMONID ParentTableMoniker, ";
            sSQL += "REFCOL.COMMONID ParentLinkProperty ";
            sSQL += "FROM ";
            sSQL += "METADATA.PRODUCTFAMILY PF, ";
            sSQL += "METADATA.DBTABLE TBL, ";
            sSQL += "METADATA.DBCOLUMN COL, ";
            sSQL += "METADATA.DBCONSTRAINT CST, ";
            sSQL += "METADATA.DBCOLUMNCONSTRAINTLINK LINK, ";
            sSQL += "METADATA.DBCOLUMN REFCOL, ";
            sSQL += "METADATA.DBTABLE REFTBL, ";
            sSQL += "METADATA.PRODUCTFAMILY REFPF ";
            // Only foreign-key constraints are read, matched on their first column, so a
            // multi-column key is shown once, by its leading column.
            sSQL += "WHERE CST.TYPE LIKE 'F' ";
            sSQL += "AND CST.CONSTRAINTKEY = LINK.CONSTRAINTKEY ";
            sSQL += "AND LINK.COLORDER = 1 ";
            sSQL += "AND COL.COLUMNKEY = LINK.COLUMNKEY ";
            sSQL += "AND TBL.TABLEKEY = COL.TABLEKEY ";
            sSQL += "AND PF.PRODFAMILYKEY = TBL.PRODFAMILYKEY ";
            sSQL += "AND REFCOL.COLUMNKEY = LINK.REFCOLUMNKEY ";
            sSQL += "AND REFTBL.TABLEKEY = REFCOL.TABLEKEY ";
            sSQL += "AND REFPF.PRODFAMILYKEY = REFTBL.PRODFAMILYKEY ";
            // Quotes in the moniker parts are doubled so they stay inside the SQL literals, and
            // comparing in upper case makes the match case-insensitive.
            sSQL += "AND UPPER(REFTBL.COMMONID) LIKE '" + strMoniker[2].ToUpper().Replace("'", "''") + "' ";
            sSQL += "AND UPPER(REFPF.NAME) LIKE '" + strMoniker[1].ToUpper().Replace("'", "''") + "'";
            // Child tables owned by the product family owner WELRIRIX are left out.
            sSQL += " AND UPPER(PF.OWNER) <> 'WELRIRIX'";
            // Only constraints with a child cardinality of 0 or 1 are listed.
            sSQL += " AND (CST.CARDINALITYCHILD = 0 OR CST.CARDINALITYCHILD = 1)";
            // Rows are ordered by family name and then table common ID.
            sSQL += " ORDER BY PF.NAME, TBL.COMMONID";

            try
            {
                // get the data
                oResult = Welririx.Core.DataServices.ExecSQL(user.UsersDefaultProvider, sSQL, null, out ds);

                if (oResult.IsSuccess)
                {
                    // if no table was provide, then we had to add the columns
                    if (dataTable == null)
                    {
                        dataTable = new DataTable();
                        dataTable.Columns.Add("GdColTableKey"); // This column hold current table key
                        dataTable.Columns.Add("GdColFamilyKey"); // This column holds the current product family key
                        dataTable.Columns.Add("GdColMoniker"); // This column holds the current table moniker
                        dataTable.Columns.Add("GdColPAgency"); // This column holds the agency or owner of the parent
                        dataTable.Columns.Add("GdColAgency"); // This column holds the agency or owner of the child
                        dataTable.Columns.Add("GdColPLink"); // This column holds the link for the parent
                        dataTable.Columns.Add("GdColCLink"); // This column holds the link for the child
                    }
                    // try to display the child in the popup
                    foreach (DataRow row in ds.Tables[0].Rows)
                    {

                        // allow access to the fields
                        String owner = row["ChildsProductFamilyOwner"].ToString();
                        String tableKey = row["ChildTableKey"].ToString();
                        String moniker1 = row["ChildTableMoniker"].ToString();
                        String families = row["ChildFamilyKey"].ToString();
                        String parentsOwner = row["ParentsProductFamilyOwner"].ToString();
                        String parentsLinkingProperty = row["ParentLinkProperty"].ToString();
                        String childLinkingProperty = row["ChildLinkProperty"].ToString();

                        // Rows with a blank child moniker are skipped.
                        if (moniker1.Trim() != "")
                        {
                            dataTable.Rows.Add(
                                new object[] {
                                tableKey,
                                families,
								"     " + moniker1,
								parentsOwner,
								owner,
								parentsLinkingProperty,
								childLinkingProperty}
                                    );
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                string strErrorMessage = "";
                ServerApplication.Strings.LoadLocalString(
                    ref strErrorMessage, "AgencyWizardUtils_LinkedComponentsGrid");

                // Any exception, including one from reading the result rows, is turned into a
                // FAILEDOperation error result with a localized message.
                oResult = new Result(ResultCodesApplet.FAILEDOperation,
                    ResultSeverity.Error, strErrorMessage, ex);
            }
            return oResult;
        }

        /// <summary>
        /// Gets the information needed from the table to complete the linking.
        /// </summary>
        /// <param name="state">GridState object corresponding to the grid</param>
        /// <param name="tableKey">
        ///		The 'Child' table key that will be used to complete the linkage.
        /// </param>
        /// <param name="childMoniker">
        ///		The 'Child' table moniker used to build a household moniker.
        /// </param>
        /// <param name="childLinkProp">
        ///		The 'Child' table 'Link from the Parent' property.  Column description/display name
        /// </param>
        /// <param name="parentLinkProp">
        ///		The 'Parent' table 'Link from the Child' property.  Column description/display name
        /// </param>
        /// <returns>A Welririx Result Object</returns>
        public Result GetLinkedCompGridInfo(GridState state,
                        out int tableKey,
                        out String[] childMoniker,
                        out String childLinkProp,
                        out String parentLinkProp)
        {
            Result oResult = Result.Success;
            childMoniker = null;
            childLinkProp = null;
            parentLinkProp = null;
            // initialize the outputs
            tableKey = -1;

            try
            {
                // get the parameters
                if (state != null && state.SelectedRows != null)
                {
                    // get the information for the selected row
                    if (state.SelectedRows != null && state.SelectedRows.Count > 0)
                    {
                        // Only the first selected row is used.
                        GridState.GridRow row = state.SelectedRows[0];

                        String owner = row.Cells["GdColPAgency"].Value.ToString();

                        String agency = row.Cells["GdColAgency"].Value.ToString();
                        parentLinkProp = row.Cells["GdColPLink"].Value.ToString();
                        childLinkProp = row.Cells["GdColCLink"].Value.ToString();
                        // Parent rows have no link properties and carry a table key starting at
                        // 1000, and that key is returned like a child's.
                        tableKey = Int32.Parse(row.Cells["GdColTableKey"].Value.ToString());
                        String moniker = row.Cells["GdColMoniker"].Value.ToString();
                        moniker = moniker.Trim();

                        // The agency is put in front of the trimmed family.table moniker to
                        // rebuild the three-part moniker.
                        childMoniker = AgencyCompLinkManager.ParseMoniker(agency +
                            "." + moniker);
                    }
                    else
                    {
                        oResult = Result.NoDataFound;
                    }
                }
                else
                {
                    string strErrorMessage = "";
                    ServerApplication.Strings.LoadLocalString(
                        ref strErrorMessage, "AgencyWizardUtils_LinkedTableInfo");

                    // A null grid state or a null selected-row list gives a NULLComponent error,
                    // unlike an empty selection, which gives NoDataFound.
                    oResult = new Result(ResultCodesApplet.NULLComponent,
                        ResultSeverity.Error, strErrorMessage);
                }
            }
            catch (Exception ex)
            {
                string strErrorMessage = "";
                ServerApplication.Strings.LoadLocalString(
                    ref strErrorMessage, "AgencyWizardUtils_GetTableLinkInformation");

                // A missing cell or a table key that is not a number is turned into a FAILEDLoad
                // error result.
                oResult = new Result(ResultCodesApplet.FAILEDLoad,
                    ResultSeverity.Error, strErrorMessage, ex);
            }
            return oResult;
        }
        #endregion
    }
}
