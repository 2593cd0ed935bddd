/*
 * Tests the assigned plan copy area hosted in a review viewer, and the review and applicant popups
 * it opens. Open maps the application's product family to a review viewer moniker, opens that
 * viewer on the review ReviewOf finds, and runs the initial load of the hosted uccAssignedPlanCopy
 * applet. Added and Changed build grid rows that SaveGridChanges takes as new or edited
 * assignments keyed by copy number. The first test walks through adding, a duplicate, an unknown
 * number, updating and deleting, and the other two pick from each popup and check the value handed
 * back.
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
    /// The plan copies assigned to a review, and the review and applicant popups.
    /// </summary>
    public class AssignedPlanCopyTests
    {
        /// <summary>
        /// Page path of the assignment grid gAssignment.
        /// </summary>
        private const string View = "~/CDR/AssignedPlanCopy.ascx";

        /// <summary>Opens the review of an application's plan copies in its family's review viewer, which shows the assigned copies.</summary>
        private static AssignedPlanCopyApplet Open(int applicationKey)
        {
            // Indexed by the CDRPRODUCTFAMILY value, so family 4 opens
            // Planning.PlanReviewViewerApplet; null slots are values with no review viewer listed.
            string[] viewers = { null, "Building.BldgReviewViewerApplet", null, null, "Planning.PlanReviewViewerApplet", "Project.ProjReviewViewerApplet", null, "Use.UseReviewViewerApplet" };
            int family = Convert.ToInt32(PlanTrackingTests.Scalar("SELECT CDRPRODUCTFAMILY FROM CDR.APPLICATION WHERE APPLICATIONKEY = " + applicationKey));
            VisualApplet viewer;
            Assert.True(AppletManager.Open("Welririx.CDR." + viewers[family], out viewer, ReviewOf(applicationKey)).IsSuccess);
            // The tests work on the hosted applet rather than the viewer, and run its initial load
            // themselves.
            var applet = (AssignedPlanCopyApplet)viewer.HostedApplets["uccAssignedPlanCopy"];
            Assert.True(applet.RunInitialLoad().IsSuccess);
            return applet;
        }

        private static int ReviewOf(int applicationKey)
        {
            // Adds the four family review key columns and subtracts 3, which yields the one review
            // key only when the other three columns each hold 1; keys 5, 1, 1, 1 give 8 - 3 = 5.
            return Convert.ToInt32(PlanTrackingTests.Scalar("SELECT R.BLDGREVIEWKEY + R.PLANREVIEWKEY + R.PROJREVIEWKEY + R.USEREVIEWKEY - 3 "
                + "FROM CDR.PLANCOPYREVIEW R JOIN CDR.PLANCOPY P ON P.PLANCOPYKEY = R.PLANCOPYKEY WHERE P.APPLICATIONKEY = " + applicationKey));
        }

        private static GridState.GridRow Added(GridState grid, int copyNumber)
        {
            // A new row has a null key and only the copy number cell, given as text.
            return new GridState.GridRow(grid, null, new Dictionary<string, object> { { "gcRevCopyNo", copyNumber.ToString() } });
        }

        private static GridState.GridRow Changed(GridState grid, object key, int copyNumber)
        {
            // An edited row carries its existing key both as the row key and in the gcPlanRev
            // cell, along with the new copy number.
            return new GridState.GridRow(grid, key, new Dictionary<string, object> { { "gcPlanRev", key }, { "gcRevCopyNo", copyNumber.ToString() } });
        }

        [Fact]
        public void The_review_lists_its_copies_and_assignments_are_added_and_changed_without_duplicates_and_deleted()
        {
            var applet = Open(4);
            GridState grid = Markup.Grid(applet, View, "gAssignment");
            // The review starts with only copy 1 assigned.
            Assert.Equal(new[] { 1 }, grid.Data.Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r["PlanCopy.CommonPlanCopy.CopyNumber"])).ToArray());

            grid.AddedRows.Add(Added(grid, 2));
            applet.SaveGridChanges(grid);
            grid = Markup.Grid(applet, View, "gAssignment");
            Assert.Equal(2, grid.Data.Rows.Count);

            // Adding copy 2 a second time is refused with a message on the copy number column, and
            // the grid keeps two rows.
            grid.AddedRows.Add(Added(grid, 2));
            applet.SaveGridChanges(grid);
            Assert.Equal("Assignment already exist", applet.ValidationMessages["gAssignment!gcRevCopyNo"]);
            Assert.Equal(2, Markup.Grid(applet, View, "gAssignment").Data.Rows.Count);

            // A copy number that matches no copy is refused, also after a row that matched one.
            grid = Markup.Grid(applet, View, "gAssignment");
            grid.AddedRows.Add(Added(grid, 2));
            grid.AddedRows.Add(Added(grid, 9));
            applet.SaveGridChanges(grid);
            Assert.Equal("Invalid Plan Copy Number", applet.ValidationMessages["gAssignment!gcRevCopyNo"]);

            grid = Markup.Grid(applet, View, "gAssignment");
            var rows = grid.Data.Rows.Cast<DataRow>().ToList();
            // Both rows are changed in one save, copy 1 to 2 and copy 2 to 9; the grid still reads
            // 1 and 2 afterwards, so neither change is kept.
            grid.UpdatedRows.Add(Changed(grid, rows[0]["PlanCopyReviewKey"], 2));
            grid.UpdatedRows.Add(Changed(grid, rows[1]["PlanCopyReviewKey"], 9));
            applet.SaveGridChanges(grid);
            Assert.Equal("Invalid Plan Copy Number", applet.ValidationMessages["gAssignment!gcRevCopyNo"]);
            Assert.Equal(new[] { 1, 2 }, Markup.Grid(applet, View, "gAssignment").Data.Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r["PlanCopy.CommonPlanCopy.CopyNumber"])).ToArray());

            grid = Markup.Grid(applet, View, "gAssignment");
            // The row is found by copy number rather than by position.
            object key = grid.Data.Rows.Cast<DataRow>().First(r => Convert.ToInt32(r["PlanCopy.CommonPlanCopy.CopyNumber"]) == 2)["PlanCopyReviewKey"];
            grid.DeletedKeys.Add(key);
            Assert.True(applet.SaveGridChanges(grid).IsSuccess);
            // The delete is checked both in the table and in a freshly read grid.
            Assert.Equal(0L, Convert.ToInt64(PlanTrackingTests.Scalar("SELECT COUNT(*) FROM CDR.PLANCOPYREVIEW WHERE PLANCOPYREVIEWKEY = " + key)));
            Assert.DoesNotContain(Markup.Grid(applet, View, "gAssignment").Data.Rows.Cast<DataRow>(), r => Equals(r["PlanCopyReviewKey"], key));
        }

        [Fact]
        public void The_review_popup_lists_the_applications_reviews_and_hands_the_pick_back()
        {
            var applet = Open(2);
            // SourceID tells the popup's pick which box, ebReview, to fill.
            applet.VContext.SourceID = "ebReview";
            Assert.True(applet.OnReviewPopup().IsSuccess);
            VisualApplet popup = PlanTrackingTests.Child(applet);
            GridState reviews = Markup.Grid(popup, "~/CDR/PlanCopyReviewPopup.aspx", "gdSearch");
            Assert.Equal(1, reviews.Data.Rows.Count);

            reviews.SelectedKeys.Add(reviews.Data.Rows[0]["ReviewKey"]);
            Assert.True(popup.InvokeHandler("OnSelect").IsSuccess);
            Assert.True(popup.IsClosed);
            // The picked review key lands in ebReview and equals what ReviewOf reads for the same
            // application.
            Assert.Equal(ReviewOf(2), Convert.ToInt32(applet.GetControlValue("ebReview")));

            // An application of a family without reviews (business license) lists none.
            Assert.True(applet.CallChildApplet("Welririx.CDR.PlanCopyReviewPopupApplet", null, 7).IsSuccess);
            popup = PlanTrackingTests.Child(applet);
            Assert.Equal(0, Markup.Grid(popup, "~/CDR/PlanCopyReviewPopup.aspx", "gdSearch").Data.Rows.Count);
        }

        [Fact]
        public void The_applicant_popup_searches_the_applications_applicants_by_name()
        {
            var applet = Open(2);
            object picked = null;
            // The callback keeps its first argument, the popup's grid state, so the test can read
            // the selected contact key from it.
            Assert.True(applet.CallChildApplet("Welririx.CDR.PlanCopyApplicantPopupApplet", args => { picked = args[0]; return Welririx.Core.Result.Success; }, 2).IsSuccess);
            VisualApplet popup = PlanTrackingTests.Child(applet);
            GridState contacts = Markup.Grid(popup, "~/CDR/PlanCopyApplicantPopup.aspx", "gdSearch");
            Assert.NotEqual(0, contacts.Data.Rows.Count);
            string name = contacts.Data.Rows[0]["Identity.FullName"].ToString();

            popup.SetControlValue("eblastName", "no such name");
            popup.InvokeHandler("OnSearch");
            Assert.Equal(0, Markup.Grid(popup, "~/CDR/PlanCopyApplicantPopup.aspx", "gdSearch").Data.Rows.Count);

            // The last word of the first listed full name is used as the last-name search.
            popup.SetControlValue("eblastName", name.Split(' ').Last());
            popup.InvokeHandler("OnSearch");
            contacts = Markup.Grid(popup, "~/CDR/PlanCopyApplicantPopup.aspx", "gdSearch");
            contacts.SelectedKeys.Add(contacts.Data.Rows[0]["ContactKey"]);
            Assert.True(popup.InvokeHandler("OnSelect").IsSuccess);
            Assert.Equal(contacts.Data.Rows[0]["ContactKey"], ((GridState)picked).SelectedKey);
        }
    }
}
