/*
 * Adds two new building applications to an application group from an existing application's
 * viewer, and checks what each new application carries. AddTwo walks from the viewer to the group
 * add screen to the group popup, selects the group row by name, sets the count to 2 and creates.
 * Details flattens an application's stored details into one string that can be compared. One test
 * uses a source application with details and the other uses one with none.
 */
using System;
using System.Data;
using System.Linq;
using Welririx.Core;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Xunit;

namespace Welririx.CDR.Tests
{
    /// <summary>
    /// Adding applications to a Building application group from the Building application viewer.
    /// </summary>
    public class ApplicationGroupAddTests
    {
        /// <summary>
        /// Page path of the group add screen, whose gApplications grid lists the created
        /// applications.
        /// </summary>
        private const string View = "~/CDR/Building/BldgApplicationGroupAdd.aspx";

        /// <summary>Opens the group add from the viewer of the building application, picks the group in the popup and adds two applications.</summary>
        private static VisualApplet AddTwo(int buildingApplicationKey, string group)
        {
            VisualApplet viewer;
            Assert.True(AppletManager.Open("Welririx.CDR.Building.BldgApplicationViewerApplet", out viewer, buildingApplicationKey, false).IsSuccess);
            Assert.True(viewer.InvokeHandler("OnAddApplicationGroup").IsSuccess);
            VisualApplet add = PlanTrackingTests.Child(viewer);
            Assert.True(add.InvokeHandler("OnPickGroup").IsSuccess);
            VisualApplet popup = PlanTrackingTests.Child(add);
            GridState groups = Markup.Grid(popup, "~/CDR/ApplicationGroupPopup.ascx", "gdSearch");
            // The group row is found by its name column and selected by its key column; First
            // throws if no row has that name.
            groups.SelectRowByKey(groups.Data.Rows.Cast<DataRow>().First(r => (string)r["ApplicationGroup.ApplicationGroupName"] == group)["ApplicationGroup.ApplicationGroupKey"], true);
            Assert.True(popup.InvokeHandler("OnSelect").IsSuccess);
            // ebCount sets how many applications the create makes, and the tests expect that many
            // rows in gApplications.
            add.SetControlValue("ebCount", 2);
            Result added = add.InvokeHandler("OnCreateApplicationGroup");
            // The exception is added to the failure text so a failed create shows its cause.
            Assert.True(added.IsSuccess, added.Description + added.Exception);
            return add;
        }

        private static string Details(object buildingApplicationKey)
        {
            // Each detail becomes 'type:value:comments', with null comments written as empty,
            // joined by commas in type order; COALESCE turns the NULL that string_agg gives for no
            // rows into '', so an application without details equals the empty string, while one
            // Site detail 'Corner lot' with no comment gives 'Site:Corner lot:'.
            return (string)PlanTrackingTests.Scalar("SELECT COALESCE(string_agg(T.DESCRIPTION || ':' || D.DETAILVALUE || ':' || COALESCE(D.COMMENTS, ''), ',' ORDER BY T.DESCRIPTION), '')" +
                " FROM CDR_BUILDING.APPLICATIONDETAIL D JOIN CDR_BUILDING.APPLDETAILTYPE T ON T.APPLDETAILTYPEKEY = D.APPLDETAILTYPEKEY WHERE D.BUILDINGAPPLICATIONKEY = " + buildingApplicationKey);
        }

        [Fact]
        public void Two_applications_join_the_group_with_the_type_details_and_primary_applicant_and_open_in_their_viewers()
        {
            VisualApplet add = AddTwo(3, "Commercial");
            GridState added = Markup.Grid(add, View, "gApplications");
            Assert.Equal(2, added.Data.Rows.Count);
            foreach (DataRow row in added.Data.Rows)
            {
                object key = row["BuildingApplicationKey"];
                Assert.Equal("NEW", row["TypeCode"]);
                // Construction is not on the start screen: its data and comments are copied; Site is: a new detail, with its comments.
                Assert.Equal("Construction:Wood frame, 480 sq ft:Slab on grade,Site:Corner lot, 0.2 acre:Survey on file", Details(key));
                // Each new application must have an applicant whose last name is Evans, joined
                // through contact and identity.
                Assert.Equal("Evans", PlanTrackingTests.Scalar("SELECT I.LASTNAME FROM CDR_BUILDING.APPLICANT A JOIN RESOURCES.CONTACT C ON C.CONTACTKEY = A.CONTACTKEY" +
                    " JOIN RESOURCES.IDENTITY I ON I.IDENTITYKEY = C.IDENTITYKEY WHERE A.BUILDINGAPPLICATIONKEY = " + key));
            }
            // The second row is opened so the check shows that the viewer follows the selected
            // row, not the first.
            added.SelectRowByKey(added.Data.Rows[1]["BuildingApplicationKey"], true);
            Assert.True(add.InvokeHandler("OnOpenApplication").IsSuccess);
            VisualApplet viewer = PlanTrackingTests.Child(add);
            Assert.Equal(added.Data.Rows[1]["ApplicationNumber"], ((IFamilyApplication)viewer.CompList.GetByID("FamilyApplication")).ApplicationNumber);
        }

        [Fact]
        public void A_source_without_details_adds_applications_with_none()
        {
            GridState added = Markup.Grid(AddTwo(2, "Residential"), View, "gApplications");
            Assert.Equal(2, added.Data.Rows.Count);
            // Both new applications have no detail rows at all.
            Assert.All(added.Data.Rows.Cast<DataRow>(), r => Assert.Equal("", Details(r["BuildingApplicationKey"])));
        }
    }
}
