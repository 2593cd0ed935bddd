/*
 * Checks plan copies in and out and changes their holders from a PlanTrackingApplet opened by
 * PlanTrackingTests.Open. Grid rows are read through Markup.Grid on the tracking view, so column
 * names such as CommonPlanCopy.CopyStatus come from that view's markup. Change selects copies by
 * number, runs a link handler, fills the modal's CommonPlanCopy and saves it. Rows in
 * CDR.PLANCOPYLOG are counted to confirm one log entry per copy moved.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Welririx.CDR;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Xunit;

namespace Welririx.CDR.Tests
{
    /// <summary>
    /// Checking plan copies in and out and changing their holders, their history, and the
    /// location lookup, started from plan tracking as its links start them.
    /// </summary>
    public class PlanCopyInOutTests
    {
        /// <summary>
        /// The tracking view's url, whose grid markup Markup.Grid reads to build the plan copy
        /// grid.
        /// </summary>
        private const string View = "~/CDR/PlanTracking.ascx";

        private static string Status(VisualApplet tracking, int copyNumber)
        {
            // The grid is rebuilt on every call, so the status reflects the latest save. Exactly
            // one row must carry the copy number.
            return Markup.Grid(tracking, View, "gPlanCopy").Data.Rows.Cast<DataRow>()
                .Single(r => Convert.ToInt32(r["CommonPlanCopy.CopyNumber"]) == copyNumber)["CommonPlanCopy.CopyStatus"].ToString();
        }

        private static long Logs()
        {
            // Counts every log row in the table, so callers compare counts taken before and after
            // a step.
            return Convert.ToInt64(PlanTrackingTests.Scalar("SELECT COUNT(*) FROM CDR.PLANCOPYLOG"));
        }

        /// <summary>Selects copies, clicks a link and saves its modal with the holder and location given.</summary>
        private static VisualApplet Change(PlanTrackingApplet tracking, string link, string save, int[] copies, Action<ICommonPlanCopy> fill)
        {
            GridState grid = Markup.Grid(tracking, View, "gPlanCopy");
            // The selection is cleared so keys from an earlier step do not carry over. Keys are
            // found by copy number through KeyOfCopy.
            grid.SelectedKeys.Clear();
            foreach (int copy in copies) grid.SelectedKeys.Add(PlanTrackingTests.KeyOfCopy(tracking, copy));
            Assert.True(tracking.InvokeHandler(link).IsSuccess, link);
            VisualApplet modal = PlanTrackingTests.Child(tracking);
            var edited = modal.CompList.GetById<ICommonPlanCopy>("CommonPlanCopy");
            fill(edited);
            // A save refused by validation still returns success, as the VAULT case below shows.
            // Callers tell a refusal from an acceptance by IsClosed and ValidationMessages.
            var saved = modal.InvokeHandler(save);
            Assert.True(saved.IsSuccess, link + ": " + saved.Description);
            return modal;
        }

        [Fact]
        public void Every_check_out_change_and_check_in_moves_the_copies_and_logs_each()
        {
            // Uses application 5 and takes the lowest contact key above 1 as the applicant.
            var tracking = PlanTrackingTests.Open(5);
            int applicant = Convert.ToInt32(PlanTrackingTests.Scalar("SELECT MIN(CONTACTKEY) FROM RESOURCES.CONTACT WHERE CONTACTKEY > 1"));
            // Two copies are added at SHELF-A. The steps then work on copy numbers 3 and 4, the
            // numbers the test expects the new copies to get.
            tracking.OnAddCopy();
            VisualApplet add = PlanTrackingTests.Child(tracking);
            add.SetControlValue("ebNumCopies", 2);
            add.CompList.GetById<ICommonPlanCopy>("CommonPlanCopy").SetProperty("CurrentLocation.Code", "SHELF-A");
            Assert.True(add.InvokeHandler("OnSavePlanCopy").IsSuccess);
            int[] copies = { 3, 4 };
            // Each tuple holds the link handler, the save handler, the status copy 3 must reach,
            // and the edit made in the modal. Every check-in step uses OnCheckInSave.
            var steps = new[]
            {
                Tuple.Create("OnApplicantCheckOut", "OnApplicantCheckOutSave", "Applicant", (Action<ICommonPlanCopy>)(c => c.SetProperty("Contact.ContactKey", applicant))),
                Tuple.Create("OnApplicantCheckIn", "OnCheckInSave", "CheckedIn", (Action<ICommonPlanCopy>)(c => c.SetProperty("CurrentLocation.Code", "SHELF-B"))),
                Tuple.Create("OnOutsourceCheckOut", "OnOutsourceCheckOutSave", "Outsource", (Action<ICommonPlanCopy>)(c => c.SetProperty("Outsource", "Print Shop"))),
                Tuple.Create("OnOutsourceCheckIn", "OnCheckInSave", "CheckedIn", (Action<ICommonPlanCopy>)(c => c.SetProperty("CurrentLocation.Code", "SHELF-A"))),
                Tuple.Create("OnReviewerCheckOut", "OnReviewerCheckOutSave", "Reviewer", (Action<ICommonPlanCopy>)(c => c.SetProperty("Reviewer", "MJONES"))),
                Tuple.Create("OnReviewerChange", "OnReviewerChangeSave", "Reviewer", (Action<ICommonPlanCopy>)(c => c.SetProperty("Reviewer", "RLEE"))),
                Tuple.Create("OnReviewerCheckIn", "OnCheckInSave", "CheckedIn", (Action<ICommonPlanCopy>)(c => c.SetProperty("CurrentLocation.Code", "SHELF-B"))),
            };
            foreach (var step in steps)
            {
                // Reviewer steps move only copy 3, and the other steps move both copies. So an
                // applicant check-out of copies 3 and 4 adds 2 log rows, and a reviewer change
                // adds 1.
                int[] selected = step.Item1.StartsWith("OnReviewer") ? new[] { 3 } : copies;
                long before = Logs();
                VisualApplet modal = Change(tracking, step.Item1, step.Item2, selected, step.Item4);
                Assert.True(modal.IsClosed, step.Item1);
                Assert.Equal(step.Item3, Status(tracking, 3));
                Assert.Equal(before + selected.Length, Logs());
            }
            // The last step checked copy 3 in at SHELF-B, so its current location must join to
            // that code.
            Assert.Equal("SHELF-B", PlanTrackingTests.Scalar("SELECT L.CODE FROM CDR.COMMONPLANCOPY C JOIN CDR.PLANLOCATION L ON L.PLANLOCATIONKEY = C.CURRENTLOC "
                + "JOIN CDR.PLANCOPY P ON P.COMMONPLANCOPYKEY = C.COMMONPLANCOPYKEY WHERE P.APPLICATIONKEY = 5 AND C.COPYNUMBER = 3"));

            // Checking both copies out with VAULT as the location is refused. The modal stays open
            // with "Location is in use" on ebLocation.
            VisualApplet refused = Change(tracking, "OnApplicantCheckOut", "OnApplicantCheckOutSave", copies,
                c => { c.SetProperty("Contact.ContactKey", applicant); c.SetProperty("CurrentLocation.Code", "VAULT"); });
            Assert.False(refused.IsClosed);
            Assert.Equal("Location is in use", refused.ValidationMessages["ebLocation"]);
        }

        [Fact]
        public void The_history_lists_a_copys_log_and_a_row_without_a_date_is_refused()
        {
            // Application 3's copy 2 is expected to start with exactly one history row.
            var tracking = PlanTrackingTests.Open(3);
            object commonKey = Markup.Grid(tracking, View, "gPlanCopy").Data.Rows.Cast<DataRow>()
                .Single(r => Convert.ToInt32(r["CommonPlanCopy.CopyNumber"]) == 2)["CommonPlanCopy.CommonPlanCopyKey"];
            Assert.True(tracking.OnLogHistory(commonKey).IsSuccess);
            VisualApplet history = PlanTrackingTests.Child(tracking);
            GridState logs = Markup.Grid(history, "~/CDR/PlanCopyHistory.aspx", "gPlanCopyHistory");
            Assert.Equal(1, logs.Data.Rows.Count);

            // A row with no date, filled by column id, is refused with a required-date message
            // keyed as "grid id!column id".
            logs.AddedRows.Add(new GridState.GridRow(logs, null, new Dictionary<string, object> { { "gcStatus", "In" }, { "gcComments", "no date" } }));
            history.SaveGridChanges(logs);
            Assert.Equal("DateTime is required", history.ValidationMessages["gPlanCopyHistory!gcCheckOutDate"]);
            history.ValidationMessages.Clear();

            // A row with every bound column set to an empty string is refused the same way, so an
            // empty date counts as missing.
            DataRow blank = logs.Data.NewRow();
            foreach (GridColumn column in logs.Columns) blank[column.Bind] = "";
            blank["Status"] = "In";
            logs.AddedRows.Add(new GridState.GridRow(logs, blank));
            history.SaveGridChanges(logs);
            Assert.Equal("DateTime is required", history.ValidationMessages["gPlanCopyHistory!gcCheckOutDate"]);
            history.ValidationMessages.Clear();

            // A row that does have a date is saved, and the history grid read again from the page
            // shows two rows.
            logs.AddedRows.Add(new GridState.GridRow(logs, null, new Dictionary<string, object>
                { { "gcStatus", "In" }, { "gcCheckOutDate", "2026-12-01" }, { "gcComments", "returned" } }));
            history.SaveGridChanges(logs);
            Assert.Equal(2, Markup.Grid(history, "~/CDR/PlanCopyHistory.aspx", "gPlanCopyHistory").Data.Rows.Count);
        }

        [Fact]
        public void The_location_lookup_finds_copies_and_moves_the_selected_ones_in_one_go()
        {
            VisualApplet lookup;
            Assert.True(AppletManager.Open("Welririx.CDR.PlanCopyLocationLookupApplet", out lookup).IsSuccess);
            lookup.RunInitialLoad();
            // With cbEmpty off and cbSingle on, the search must return one row, located at VAULT.
            lookup.SetControlValue("cbEmpty", false);
            lookup.SetControlValue("cbSingle", true);
            Assert.True(lookup.InvokeHandler("OnSearch").IsSuccess);
            GridState found = Markup.Grid(lookup, "~/CDR/PlanCopyLocationLookup.aspx", "gdSearch");
            Assert.Equal(new[] { "VAULT" }, found.Data.Rows.Cast<DataRow>().Select(r => r["CommonPlanCopy.CurrentLocation.Code"].ToString()).ToArray());

            // Changing location with no row selected is refused with "Select a Plan Copy" on the
            // search grid.
            lookup.InvokeHandler("OnChangeLocation");
            Assert.Equal("Select a Plan Copy", lookup.ValidationMessages["gdSearch"]);
            lookup.ValidationMessages.Clear();

            lookup.SetControlValue("cbSingle", false);
            // The second search filters on SHELF-A, set on the PlanCopy component, with cbSingle
            // turned off.
            lookup.CompList.GetById<IPlanCopy>("PlanCopy").SetProperty("CommonPlanCopy.CurrentLocation.Code", "SHELF-A");
            lookup.InvokeHandler("OnSearch");
            found = Markup.Grid(lookup, "~/CDR/PlanCopyLocationLookup.aspx", "gdSearch");
            int count = found.Data.Rows.Count;
            Assert.NotEqual(0, count);
            // Every found row is selected through RowKey, so all of them move together.
            foreach (DataRow row in found.Data.Rows) found.SelectedKeys.Add(found.RowKey(row));
            Assert.True(lookup.InvokeHandler("OnChangeLocation").IsSuccess);
            // The change form runs in the lookup applet itself, which is reloaded and saved there.
            // After the save no modal is left open, and the number of copies at INTAKE must equal
            // the number of rows selected.
            VisualApplet change = lookup;
            change.RunInitialLoad();
            change.CompList.GetById<ICommonPlanCopy>("CommonPlanCopy").SetProperty("CurrentLocation.Code", "INTAKE");
            Assert.True(change.InvokeHandler("OnLocationChangeSave").IsSuccess);
            Assert.Null(change.ModalUrl);
            Assert.Equal((long)count, Convert.ToInt64(PlanTrackingTests.Scalar("SELECT COUNT(*) FROM CDR.COMMONPLANCOPY C JOIN CDR.PLANLOCATION L ON L.PLANLOCATIONKEY = C.CURRENTLOC WHERE L.CODE = 'INTAKE'")));
        }
    }
}
