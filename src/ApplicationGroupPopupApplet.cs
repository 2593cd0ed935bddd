/*
 * Backs a popup that searches application groups for one product family, optionally narrowed by a
 * group name, and lets its grid add, rename and delete groups. The InitView overloads put the
 * family, and sometimes a name, into applet state under "ProdFamily" and "GroupName" before the
 * base applet opens the popup control; CleanUpStateSettings removes both keys. InitialLoad sets
 * the grid's add, edit and delete rights from access-right paths built from the family, and
 * PerformSearch adds name, family and key filters to the base search. The three grid handlers read
 * the posted grid state, apply each row through an IApplicationGroup component and then rerun the
 * search.
 */
using System;
using Welririx.Core;
using Welririx.Search;
using Welririx.UI.Web.Controls;
using Welririx.Core.Data;
using Welririx.Core.Business;

namespace Welririx.CDR
{
    public class ApplicationGroupPopupApplet : Welririx.Search.SearchApplet
    {
        public ApplicationGroupPopupApplet()
        {
            this.DefaultTitle = "Group Popup";
        }

        /// <summary>
        /// The stored name, or an empty string when none is in state, so callers can test Length
        /// without a null check.
        /// </summary>
        protected string GroupName
        {
            get
            {
                if (this.GetStateValue("GroupName") != null)
                {
                    return this.GetStateValue("GroupName").ToString();
                }
                return "";
            }
            set
            {
                this.SaveStateValue("GroupName", value);
            }
        }

        /// <summary>
        /// Removes the two keys this applet stores, after the base has cleared its own settings, so
        /// an old family or name is not read by the next InitialLoad or search.
        /// </summary>
        protected override void CleanUpStateSettings()
        {
            base.CleanUpStateSettings();

            ClearStateValue("ProdFamily");
            ClearStateValue("GroupName");
        }

        /// <summary>
        /// Opens the popup without storing a family; InitialLoad then skips the grid-rights step,
        /// which it runs only when "ProdFamily" is set.
        /// </summary>
        public override Welririx.Core.Result InitView()
        {
            return base.InitView(true, this.PagePath + "/" + "ApplicationGroupPopup.ascx");
        }

        /// <summary>
        /// Stores the family before the base InitView, so it is in state for InitialLoad and
        /// PerformSearch, which both read it back.
        /// </summary>
        public Welririx.Core.Result InitView(bool modal, CDRProductFamily CDRProdFamily)
        {
            this.SaveStateValue("ProdFamily", CDRProdFamily);
            return base.InitView(modal, true, this.PagePath + "/" + "ApplicationGroupPopup.ascx");
        }

        /// <summary>
        /// Sets the name filter, then hands off to the two-argument overload, which stores the
        /// family again and opens the view.
        /// </summary>
        public Welririx.Core.Result InitView(bool modal, CDRProductFamily CDRProdFamily, string strGrpName)
        {
            this.SaveStateValue("ProdFamily", CDRProdFamily);
            this.GroupName = strGrpName;
            return InitView(modal, CDRProdFamily);
        }

        protected override Welririx.Core.Result InitialLoad()
        {
            Welririx.Core.Result lnResult = Welririx.Core.Result.Success;

            // The name is read before base.InitialLoad runs and is cleared afterwards when
            // non-empty, so the base load still sees it but any later PerformSearch finds an empty
            // name and adds no name filter.
            string strNameCheck = this.GroupName;

            lnResult += base.InitialLoad();

            if (strNameCheck != null && strNameCheck.Length > 0)
            {
                this.GroupName = "";
            }

            // Rights are set only when the base load succeeded and a family is stored; a missing
            // grid control skips the step without an error.
            if (lnResult.IsSuccess && this.GetStateValue("ProdFamily") != null)
            {
                Welririx.UI.Web.Controls.Grid oGrid = (Welririx.UI.Web.Controls.Grid)this.FindControl(this.GetDecoratedName("gdSearch"));
                if (oGrid != null)
                {
                    CDRProductFamily prodfam = (CDRProductFamily)this.GetStateValue("ProdFamily");
                    string product = prodfam.ToString();
                    string type = "Application";
                    // Picks the product and record-type words of the access-right path. For
                    // BusinessLicense the add right is "CDR/Business License/Setup/License
                    // Group/Add"; any family not listed keeps its enum name and the type
                    // "Application", giving "CDR/<name>/Setup/Application Group/Add".
                    switch ((int)prodfam)
                    {
                        case (int)CDRProductFamily.CodeEnforcement:
                            type = "Case";
                            product = "Code Enforcement";
                            break;

                        case (int)CDRProductFamily.BusinessLicense:
                            type = "License";
                            product = "Business License";
                            break;

                        case (int)CDRProductFamily.TradeLicense:
                            type = "License";
                            product = "Trade License";
                            break;

                        default:
                            break;
                    }
                    // Each flag is a separate access check, so a user may, for example, be allowed
                    // to edit groups but not to add them.
                    oGrid.CanAdd = this.CurrentUser.HaveAccRight(
                        "CDR/" + product + "/Setup/" + type + " Group/Add");
                    oGrid.CanEdit = this.CurrentUser.HaveAccRight(
                        "CDR/" + product + "/Setup/" + type + " Group/Update");
                    oGrid.CanDelete = this.CurrentUser.HaveAccRight(
                        "CDR/" + product + "/Setup/" + type + " Group/Delete");
                }


            }

            return lnResult;
        }


        /// <summary>
        /// Builds the where list from the incoming filters and the stored state, then lets the base
        /// search run it; the cast of "ProdFamily" expects the family to have been stored by an
        /// InitView overload.
        /// </summary>
        protected override Welririx.Core.Result PerformSearch(Welririx.Core.Data.DBOperativeCollection wheres, bool substitute)
        {
            Result lnResult = Result.Success;
            CDRProductFamily prodFam = (CDRProductFamily)this.GetStateValue("ProdFamily");
            string strGrpName = this.GroupName;

            // A null list is replaced by an empty one, and a leading filter whose value is an
            // empty string is dropped, so the steps below always have a list to work on.
            if (wheres == null)
            {
                wheres = new DBOperativeCollection();
            }
            else if (wheres.Count > 0 && wheres[0].Value != null && wheres[0].Value.ToString().Length == 0)
            {
                wheres.RemoveAt(0);
            }
            if (wheres != null)
            {
                // With a stored name, the first remaining filter is dropped and replaced by a Like
                // filter on the group name; a name made of a single space drops that filter
                // without adding one.
                if (strGrpName.Length > 0)
                {
                    if (wheres.Count > 0)
                    {
                        wheres.RemoveAt(0);
                    }

                    if (strGrpName.Length > 0 && strGrpName.CompareTo(" ") != 0)
                    {
                        wheres.Add(new Welririx.Core.Data.IDOperativeByCommonID("CDR"
                            , "ApplicationGroup.ApplicationGroupName"
                            , ComparisonOperator.Like, strGrpName));

                    }
                }

                // Family equality and a key greater than 1 are always added, so groups with key 1
                // or lower never appear in the popup.
                wheres.Add(new Welririx.Core.Data.IDOperativeByCommonID("CDR"
                            , "ApplicationGroup.CDRProductFamily"
                            , ComparisonOperator.Equal, prodFam));
                wheres.Add(new Welririx.Core.Data.IDOperativeByCommonID("CDR"
                            , "ApplicationGroup.ApplicationGroupKey"
                            , ComparisonOperator.Greater, 1));

                lnResult = base.PerformSearch(wheres, substitute);
            }

            return lnResult;
        }

        /// <summary>
        /// Creates groups for the rows added in the grid. One component instance serves every added
        /// row; for each row the name cell's value is set on it, the stored family is assigned,
        /// AddApplicationGroup is called and the search reruns, so the grid is refreshed once per
        /// added row. The returned result is that of the last step taken.
        /// </summary>
        public Welririx.Core.Result OnApplicationGroupAdd()
        {
            Welririx.Core.Result lnResult = Welririx.Core.Result.Success;
            string strColName = "";
            int lnIndex = -1;

            string stateName = this.GetGridName();
            if (stateName != null && stateName.Length > 0)
            {
                // Retrieve the grid state
                GridState gridState = this.GetControlValue(stateName) as GridState;

                if (gridState != null)
                {
                    // construct a new high level component
                    IApplicationGroup oApGroup = (IApplicationGroup)NewComponent("Welririx.CDR.ApplicationGroup");
                    if (oApGroup != null)
                    {
                        // loop through the added rows
                        foreach (GridState.GridRow oRow in gridState.AddedRows)
                        {
                            // If there's a primary column defined
                            if (gridState.PrimaryColumn != null)
                            {
                                foreach (GridState.GridCell oCell in oRow.Cells)
                                {
                                    // If this is the Primary (Plan) column.
                                    if (oCell.Column.ID == "ApplicationGroup.ApplicationGroupName")
                                    {
                                        // Relate back to the component property name
                                        lnIndex = oCell.Column.Bind.IndexOf(".");
                                        // The property name is the part of the column binding
                                        // after its first dot, e.g. a binding of
                                        // "ApplicationGroup.ApplicationGroupName" yields
                                        // "ApplicationGroupName".
                                        strColName = oCell.Column.Bind.Substring(lnIndex + 1);

                                        // Set the data value
                                        if (oCell.Value != null && oCell.Value.ToString().Length > 0)
                                        {
                                            // A null or empty cell value is not set, so the reused
                                            // component keeps any name it already holds.
                                            lnResult = oApGroup.SetProperty(strColName, oCell.Value);

                                        }
                                        // Stop if was not successful
                                        if (!lnResult.IsSuccess)
                                        {
                                            // Leaves only the cell loop; the failed result then
                                            // skips the add for this row below.
                                            break;
                                        }

                                        // Need to set the Application Group Product Family
                                        oApGroup.CDRProductFamily = (CDRProductFamily)this.GetStateValue("ProdFamily");
                                        // Only the name cell is read from each row; the other
                                        // cells are ignored.
                                        break;
                                    }
                                }
                            }

                            // Also runs when no primary column is defined, in which case nothing
                            // from the row is set on the component before the add.
                            if (lnResult.IsSuccess)
                            {
                                // now add the high level component 
                                lnResult = oApGroup.AddApplicationGroup();

                                // refresh 
                                this.PerformSearch();
                            }
                        }
                    }
                }
            }

            return lnResult;
        }

        /// <summary>
        /// Saves changed groups from the grid's updated rows. Each row sets the key and, when
        /// non-empty, the name on one reused component, then the stored family is assigned,
        /// UpdateApplicationGroup is called and the search reruns.
        /// </summary>
        public Welririx.Core.Result OnApplicationGroupChange()
        {
            Welririx.Core.Result lnResult = Welririx.Core.Result.Success;
            string strColName = "";
            int lnIndex = -1;

            // Record which of the key and name cells has been handled; they are declared outside
            // the row loop and are not reset between rows.
            bool setAppGroupName = false;
            bool setAppGroupKey = false;

            string stateName = this.GetGridName();
            if (stateName != null && stateName.Length > 0)
            {
                // Retrieve the grid state
                GridState gridState = this.GetControlValue(stateName) as GridState;

                if (gridState != null)
                {
                    // construct a new high level component
                    IApplicationGroup oApGroup = (IApplicationGroup)NewComponent("Welririx.CDR.ApplicationGroup");
                    if (oApGroup != null)
                    {
                        // loop through the updated rows
                        foreach (GridState.GridRow oRow in gridState.UpdatedRows)
                        {
                            // If there's a primary column defined
                            if (gridState.PrimaryColumn != null)
                            {

                                foreach (GridState.GridCell oCell in oRow.Cells)
                                {
                                    if (oCell.Column.ID == "ApplicationGroup.ApplicationGroupKey")
                                    {
                                        // Relate back to the component property name
                                        lnIndex = oCell.Column.Bind.IndexOf(".");
                                        // Same binding-to-property mapping as in
                                        // OnApplicationGroupAdd; the key value is set even when it
                                        // is null or empty.
                                        strColName = oCell.Column.Bind.Substring(lnIndex + 1);

                                        // Set the data value
                                        lnResult = oApGroup.SetProperty(strColName, oCell.Value);


                                        // Stop if ApplicationGroupName is also updated, to proceed later
                                        if (setAppGroupName)
                                        {
                                            break;
                                        }

                                        setAppGroupKey = true;

                                    }
                                    else if (oCell.Column.ID == "ApplicationGroup.ApplicationGroupName")
                                    {
                                        // Relate back to the component property name
                                        lnIndex = oCell.Column.Bind.IndexOf(".");
                                        strColName = oCell.Column.Bind.Substring(lnIndex + 1);

                                        // Set the data value
                                        if (oCell.Value != null && oCell.Value.ToString().Length > 0)
                                        {
                                            // A blank name is skipped, so the reused component
                                            // keeps the name it already has.
                                            lnResult = oApGroup.SetProperty(strColName, oCell.Value);

                                        }

                                        // Stop if ApplicationGroupKey is also updated, to proceed later
                                        if (setAppGroupKey)
                                        {
                                            break;
                                        }

                                        setAppGroupName = true;

                                    }
                                }
                            }

                            // The result of the row's last SetProperty decides whether this row is
                            // updated; this also runs when no primary column is defined.
                            if (lnResult.IsSuccess)
                            {
                                // Need to set the Application Group Product Family
                                oApGroup.CDRProductFamily = (CDRProductFamily)this.GetStateValue("ProdFamily");

                                oApGroup.BatchFlags = ComponentBatchFlags.BatchDetail;

                                // now update the high level component 
                                lnResult = oApGroup.UpdateApplicationGroup();

                                // refresh 
                                this.PerformSearch();
                            }
                        }
                    }
                }
            }

            return lnResult;
        }

        /// <summary>
        /// Deletes the groups whose keys the grid reports as deleted, loading each by key before
        /// calling DeleteApplicationGroup, and reruns the search once after the loop.
        /// </summary>
        public Welririx.Core.Result OnApplicationGroupDelete()
        {
            Welririx.Core.Result lnResult = Welririx.Core.Result.Success;

            string stateName = this.GetGridName();
            if (stateName != null && stateName.Length > 0)
            {
                // Retrieve the grid state
                GridState gridState = this.GetControlValue(stateName) as GridState;

                if (gridState != null)
                {
                    // construct a new high level component
                    IApplicationGroup oApGroup = (IApplicationGroup)NewComponent("Welririx.CDR.ApplicationGroup");

                    if (oApGroup != null)
                    {
                        // loop through the deleted keys
                        foreach (object key in gridState.DeletedKeys)
                        {
                            // The key is unboxed as int, so each deleted key must be a boxed Int32
                            // or the cast throws.
                            oApGroup.ApplicationGroupKey = (int)key;

                            // A key that fails to load is skipped and the loop goes on; that
                            // failure is returned only if no later key replaces lnResult.
                            lnResult = oApGroup.LoadByKey();


                            if (lnResult.IsSuccess)
                            {
                                // now delete the high level component 
                                lnResult = oApGroup.DeleteApplicationGroup();
                                // Every deleted key that loads is deleted; a failed delete stops
                                // the loop so that its result is returned.
                                if (lnResult.IsSuccess == false)
                                {
                                    break;
                                }
                            }
                        }

                        // refresh 
                        this.PerformSearch();
                    }
                }
            }

            return lnResult;
        }
    }
}
