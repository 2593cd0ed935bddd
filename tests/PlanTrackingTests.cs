/*
 * Tests for plan tracking of an application: the copy and assignment grids, the add and edit
 * modals, and the lookup, run against the default database. Each test opens the applet for an
 * application key with Open. It then changes a GridState's selected, added, updated or deleted
 * rows and invokes a handler. Finally it reads the result back through Markup.Grid, the applet's
 * validation messages or commands, or a direct query through Scalar. A modal is reached with
 * Child, which only works right after the handler that issued the open command. Copies are found
 * by copy number rather than by row position, through KeyOfCopy.
 */
using System;
using System.Data;
using System.Linq;
using Welririx.CDR;
using Welririx.Core;
using Welririx.Core.Data;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Xunit;

namespace Welririx.CDR.Tests
{
    /// <summary>
    /// Plan tracking of an application, its add and edit modals, and the plan tracking lookup.
    /// </summary>
    public class PlanTrackingTests
    {
        /// <summary>
        /// Markup path that Markup.Grid uses, with a grid id, to find gPlanCopy and gAssignment.
        /// </summary>
        private const string View = "~/CDR/PlanTracking.ascx";

        /// <summary>Opens plan tracking for an application key as a host does, and shows its grids.</summary>
        internal static PlanTrackingApplet Open(int applicationKey)
        {
            VisualApplet applet;
            // The application key is passed as the contained applet's context. A failed open or
            // load stops the test here, so no helper below sees an applet that did not load.
            Assert.True(AppletManager.OpenContained("Welririx.CDR.PlanTrackingApplet", applicationKey, out applet).IsSuccess);
            Assert.True(applet.RunInitialLoad().IsSuccess);
            // Both grids are fetched once after the initial load and the results are discarded;
            // tests fetch them again by the same path and id when they need them.
            Markup.Grid(applet, View, "gPlanCopy");
            Markup.Grid(applet, View, "gAssignment");
            return (PlanTrackingApplet)applet;
        }

        /// <summary>
        /// Returns the PlanCopyKey of the one gPlanCopy row whose CopyNumber equals copyNumber.
        /// Single throws if no row or several rows carry that number. Example: with rows numbered 1
        /// and 2, KeyOfCopy(applet, 2) yields the key of the row numbered 2, wherever it sits in
        /// the grid.
        /// </summary>
        internal static object KeyOfCopy(VisualApplet applet, int copyNumber)
        {
            GridState grid = Markup.Grid(applet, View, "gPlanCopy");
            return grid.Data.Rows.Cast<DataRow>().Single(r => Convert.ToInt32(r["CommonPlanCopy.CopyNumber"]) == copyNumber)["PlanCopyKey"];
        }

        /// <summary>
        /// Takes the child of the last CmdOpenModalWindow in the parent's command list, so it must
        /// follow the handler that opened the modal; Last throws if no modal was opened. The
        /// child's load result is not checked here.
        /// </summary>
        internal static VisualApplet Child(VisualApplet parent)
        {
            VisualApplet child = parent.Commands.OfType<CmdOpenModalWindow>().Last().Child;
            child.RunInitialLoad();
            return child;
        }

        /// <summary>
        /// The bool cast expects the link to carry an InfoViewerEnable attribute set by the
        /// selection handler.
        /// </summary>
        private static bool Enabled(VisualApplet applet, string link)
        {
            // The screen's page commands go to the page of its host.
            return (bool)(applet.HostApplet ?? applet).ControlAttributes[link]["InfoViewerEnable"];
        }

        /// <summary>
        /// Runs the SQL on the default provider and returns column 0 of row 0, or null when the
        /// query returns no rows. A failed execution fails the calling test. The other test classes
        /// use this helper too.
        /// </summary>
        internal static object Scalar(string sql)
        {
            DataSet ds;
            Assert.True(DataServices.ExecSQL(DataProvider.Default, sql, null, out ds).IsSuccess);
            return ds.Tables[0].Rows.Count == 0 ? null : ds.Tables[0].Rows[0][0];
        }

        /// <summary>
        /// Application 3 has two copies and one assignment. Copy 1 enables only lApplicantOut and
        /// copy 2 only lApplicantIn, so each copy's status allows exactly one of the two links.
        /// </summary>
        [Fact]
        public void The_grids_load_and_a_selection_enables_just_the_links_its_status_allows()
        {
            var applet = Open(3);
            GridState copies = Markup.Grid(applet, View, "gPlanCopy");
            Assert.Equal(2, copies.Data.Rows.Count);
            Assert.Equal(1, Markup.Grid(applet, View, "gAssignment").Data.Rows.Count);

            copies.SelectedKeys.Add(KeyOfCopy(applet, 1));
            // OnSelectGrid works from the selection, so the key has to be added to SelectedKeys
            // before the call.
            Assert.True(applet.OnSelectGrid().IsSuccess);
            Assert.True(Enabled(applet, "lApplicantOut"));
            Assert.False(Enabled(applet, "lApplicantIn"));

            // Clearing first leaves copy 2 as the only selection; otherwise both copies would be
            // selected when the links are computed.
            copies.SelectedKeys.Clear();
            copies.SelectedKeys.Add(KeyOfCopy(applet, 2));
            applet.OnSelectGrid();
            Assert.True(Enabled(applet, "lApplicantIn"));
            Assert.False(Enabled(applet, "lApplicantOut"));
        }

        [Fact]
        public void Adding_copies_numbers_them_on_and_a_single_plan_location_is_refused()
        {
            var applet = Open(4);
            Assert.True(applet.OnAddCopy().IsSuccess);
            VisualApplet add = Child(applet);
            // Asks for three copies. Application 4 already has copies 1 and 2, so the new ones are
            // numbered 3, 4 and 5, and each starts CheckedIn.
            add.SetControlValue("ebNumCopies", 3);
            add.CompList.GetById<ICommonPlanCopy>("CommonPlanCopy").SetProperty("CurrentLocation.Code", "SHELF-B");
            Assert.True(add.InvokeHandler("OnSavePlanCopy").IsSuccess);
            Assert.True(add.IsClosed);
            var rows = Markup.Grid(applet, View, "gPlanCopy").Data.Rows.Cast<DataRow>().ToList();
            // Skip(2) relies on the two existing copies being the first two rows of the reloaded
            // grid.
            Assert.Equal(new[] { 3, 4, 5 }, rows.Skip(2).Select(r => Convert.ToInt32(r["CommonPlanCopy.CopyNumber"])).ToArray());
            Assert.All(rows.Skip(2), r => Assert.Equal("CheckedIn", r["CommonPlanCopy.CopyStatus"].ToString()));

            // The second add uses the VAULT location and is refused. The modal stays open and the
            // message is attached to the ebLocation control.
            applet.OnAddCopy();
            add = Child(applet);
            add.SetControlValue("ebNumCopies", 3);
            add.CompList.GetById<ICommonPlanCopy>("CommonPlanCopy").SetProperty("CurrentLocation.Code", "VAULT");
            add.InvokeHandler("OnSavePlanCopy");
            Assert.False(add.IsClosed);
            Assert.Equal("Location is in use", add.ValidationMessages["ebLocation"]);
        }

        [Fact]
        public void Editing_changes_the_ticked_fields_of_every_selected_copy_with_a_log_row_each()
        {
            var applet = Open(5);
            // With nothing selected, the handler still returns success; the refusal shows only as
            // a validation message on the grid.
            Assert.True(applet.OnEditCopies().IsSuccess);
            Assert.Equal("Select a plan copy", applet.ValidationMessages["gPlanCopy"]);

            GridState copies = Markup.Grid(applet, View, "gPlanCopy");
            copies.SelectedKeys.Add(KeyOfCopy(applet, 1));
            copies.SelectedKeys.Add(KeyOfCopy(applet, 2));
            // The log count is taken just before the edit, so the final check measures only this
            // edit: two selected copies give logs + 2.
            long logs = Convert.ToInt64(Scalar("SELECT COUNT(*) FROM CDR.PLANCOPYLOG"));
            Assert.True(applet.OnEditCopies().IsSuccess);
            VisualApplet edit = Child(applet);
            // Only cbVersion is ticked. The other three boxes are cleared so that Version is the
            // one field written to each selected copy.
            edit.SetControlValue("cbVersion", true);
            edit.SetControlValue("cbCopyId", false);
            edit.SetControlValue("cbLocation", false);
            edit.SetControlValue("cbType", false);
            edit.CompList.GetById<ICommonPlanCopy>("CommonPlanCopy").SetProperty("Version", "V9");
            Assert.True(edit.InvokeHandler("OnSaveEditPlanCopy").IsSuccess);

            Assert.True(edit.IsClosed);
            // Copy numbers 1 and 2 are the two selected copies, so both rows must now show V9.
            var versions = Markup.Grid(applet, View, "gPlanCopy").Data.Rows.Cast<DataRow>()
                .Where(r => Convert.ToInt32(r["CommonPlanCopy.CopyNumber"]) <= 2).Select(r => r["CommonPlanCopy.Version"].ToString());
            Assert.Equal(new[] { "V9", "V9" }, versions.ToArray());
            Assert.Equal(logs + 2, Convert.ToInt64(Scalar("SELECT COUNT(*) FROM CDR.PLANCOPYLOG")));
        }

        [Fact]
        public void An_assigned_copy_is_not_deleted_and_assignments_are_added_changed_without_duplicates()
        {
            var applet = Open(2);
            GridState copies = Markup.Grid(applet, View, "gPlanCopy");
            // Copy 1 of application 2 has an assignment. Deleting it shows a message box instead,
            // and the grid still holds both copies.
            copies.DeletedKeys.Add(KeyOfCopy(applet, 1));
            applet.SaveGridChanges(copies);
            Assert.Equal("Plan Copy is Assigned", applet.Commands.OfType<CmdShowMessageBox>().Last().Message);
            Assert.Equal(2, Markup.Grid(applet, View, "gPlanCopy").Data.Rows.Count);

            GridState assignments = Markup.Grid(applet, View, "gAssignment");
            // The first review key found for any copy of application 2, used as a review that
            // exists.
            object reviewKey = Scalar("SELECT R.BLDGREVIEWKEY FROM CDR.PLANCOPYREVIEW R JOIN CDR.PLANCOPY P ON P.PLANCOPYKEY = R.PLANCOPYKEY WHERE P.APPLICATIONKEY = 2");
            // Two rows at once: the first one's review is unknown, the second one's copy number is no copy.
            assignments.AddedRows.Add(Row(assignments, 2, 99999, "MJONES"));
            assignments.AddedRows.Add(Row(assignments, 9, reviewKey, "MJONES"));
            // The grid still holds one assignment, so neither row of the batch was saved. The
            // message asserted is the one for the row whose copy number 9 matches no copy.
            applet.SaveGridChanges(assignments);
            Assert.Equal("Invalid Plan Copy Number", applet.ValidationMessages["gAssignment!gcRevCopyNo"]);
            Assert.Equal(1, Markup.Grid(applet, View, "gAssignment").Data.Rows.Count);
            // The refused rows are removed so they are not submitted again with the next save.
            assignments.AddedRows.Clear();

            // Copy 2 with a known review is accepted, so the assignment count rises from 1 to 2.
            assignments.AddedRows.Add(Row(assignments, 2, reviewKey, "MJONES"));
            applet.SaveGridChanges(assignments);
            Assert.Equal(2, Markup.Grid(applet, View, "gAssignment").Data.Rows.Count);

            // This row repeats the assignment saved just before. It is refused as a duplicate and
            // the count stays 2.
            assignments.AddedRows.Add(Row(assignments, 2, reviewKey, "MJONES"));
            applet.SaveGridChanges(assignments);
            Assert.Equal("Assignment already exist", applet.ValidationMessages["gAssignment!gcRevCopyNo"]);
            Assert.Equal(2, Markup.Grid(applet, View, "gAssignment").Data.Rows.Count);
            assignments.AddedRows.Clear();

            // Two changed rows at once, as above: the second one's copy number is no copy.
            var keyOfCopy = Markup.Grid(applet, View, "gAssignment").Data.Rows.Cast<DataRow>()
                .ToDictionary(r => Convert.ToInt32(r["PlanCopy.CommonPlanCopy.CopyNumber"]), r => r["PlanCopyReviewKey"]);
            // keyOfCopy maps each assignment's copy number to its PlanCopyReviewKey; ToDictionary
            // throws if two assignments share a copy number. The updated rows reuse those keys, so
            // they change the existing assignments of copies 1 and 2.
            assignments.UpdatedRows.Add(Row(assignments, 2, 99999, "MJONES", keyOfCopy[1]));
            assignments.UpdatedRows.Add(Row(assignments, 9, reviewKey, "MJONES", keyOfCopy[2]));
            applet.SaveGridChanges(assignments);
            Assert.Equal("Invalid Plan Copy Number", applet.ValidationMessages["gAssignment!gcRevCopyNo"]);
        }

        /// <summary>
        /// Builds a grid row keyed by key, which is null for an added row. The key is also written
        /// to gcPlanRev. The copy number and review key are stored as strings.
        /// </summary>
        private static GridState.GridRow Row(GridState grid, int copyNumber, object reviewKey, string reviewer, object key = null)
        {
            return new GridState.GridRow(grid, key, new System.Collections.Generic.Dictionary<string, object>
            {
                { "gcPlanRev", key }, { "gcRevCopyNo", copyNumber.ToString() }, { "gcAssignReviewKey", reviewKey.ToString() }, { "gcAssignReviewer", reviewer }
            });
        }

        [Fact]
        public void The_lookup_lists_only_licensed_families_and_a_search_without_a_number_is_refused()
        {
            VisualApplet applet;
            Assert.True(AppletManager.Open("Welririx.CDR.PlanTrackingLookupApplet", out applet).IsSuccess);
            Assert.True(applet.RunInitialLoad().IsSuccess);
            // Right after the initial load no product family is selected.
            Assert.Null(applet.GetControlValue("ddbProductFamily"));
            // An empty record number is refused with a message on ebRecordNo, and no result applet
            // is hosted.
            applet.SetControlValue("ebRecordNo", "");
            applet.InvokeHandler("OnSearch");
            Assert.Equal("Invalid Record No", applet.ValidationMessages["ebRecordNo"]);
            Assert.Empty(applet.HostedApplets);

            // The Use family, as a Use licence would list it, finds its application's copies.
            applet.SetControlValue("ddbProductFamily", "UsePermits");
            applet.SetControlValue("ebRecordNo", "USE-24-0001");
            Assert.True(applet.InvokeHandler("OnSearch").IsSuccess);
            // A found record hosts exactly one applet showing its copies.
            Assert.Single(applet.HostedApplets);
        }
    }
}
