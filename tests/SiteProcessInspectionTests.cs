/*
 * Tests for the screens the building viewer opens: change site, clone and inspection schedule.
 * Opened loads the viewer for an application key, presses one button handler and returns the modal
 * it opened. Shown reads the FamilyApplication component to check what a viewer displays. Update
 * selects inspection rows by type, fills the shared Template component and presses Update. Its
 * result is the last message box, and Inspections renders each row as text so whole lists can be
 * compared.
 */
using System;
using System.Data;
using System.Linq;
using Welririx.CDR.Building;
using Welririx.Core.Business;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Xunit;

namespace Welririx.CDR.Tests
{
    /// <summary>
    /// The building viewer's change site, clone (process manager) and inspection schedule screens.
    /// </summary>
    public class SiteProcessInspectionTests
    {
        private const string Schedule = "~/CDR/Building/BldgInspectionSchedule.aspx";

        /// <summary>The building viewer of the key and the screen its button opens.</summary>
        private static VisualApplet Opened(int key, string handler, out VisualApplet viewer)
        {
            // The viewer takes the application key and false as its arguments. The handler must
            // open a modal, since PlanTrackingTests.Child takes the last one.
            Assert.True(AppletManager.Open("Welririx.CDR.Building.BldgApplicationViewerApplet", out viewer, key, false).IsSuccess);
            Assert.True(viewer.InvokeHandler(handler).IsSuccess);
            return PlanTrackingTests.Child(viewer);
        }

        private static IFamilyApplication Shown(VisualApplet viewer)
        {
            return (IFamilyApplication)viewer.CompList.GetByID("FamilyApplication");
        }

        /// <summary>The inspections listed: type, inspector, scheduled date, whether scheduled.</summary>
        private static string[] Inspections(VisualApplet schedule)
        {
            // Fields are joined with single spaces. An empty scheduled date leaves two spaces, as
            // in "Final RLEE  False".
            return Markup.Grid(schedule, Schedule, "gInspections").Data.Rows.Cast<DataRow>()
                .Select(r => r["InspectionType"] + " " + r["AssignedTo.EmployeeID"] + " " + r["ScheduledDateTime"] + " " + r["IsScheduled"]).ToArray();
        }

        /// <summary>Ticks the inspections of the types, fills the template and presses Update; the message shown.</summary>
        private static string Update(VisualApplet schedule, string inspector, DateTime? called, DateTime scheduled, params string[] types)
        {
            GridState grid = Markup.Grid(schedule, Schedule, "gInspections");
            // The selection is cleared so that only the rows of the given types are ticked; types
            // absent from the grid select nothing.
            grid.SelectedKeys.Clear();
            foreach (DataRow row in grid.Data.Rows.Cast<DataRow>().Where(r => types.Contains(r["InspectionType"])))
                grid.SelectedKeys.Add(grid.RowKey(row));
            var template = (IComponent)schedule.CompList.GetByID("Template");
            template.SetProperty("AssignedTo.EmployeeID", inspector);
            // The call date may be null; the template's values apply to every ticked row.
            template.SetProperty("CallDateTime", called);
            template.SetProperty("ScheduledDateTime", scheduled);
            // OnUpdate returns success even when it refuses, so callers tell the outcome from the
            // message.
            Assert.True(schedule.InvokeHandler("OnUpdate").IsSuccess);
            return schedule.Commands.OfType<CmdShowMessageBox>().Last().Message;
        }

        [Fact]
        public void A_site_found_through_the_property_search_shows_in_the_viewer()
        {
            VisualApplet viewer;
            VisualApplet change = Opened(3, "OnChangeSite", out viewer);
            Assert.True(change.InvokeHandler("OnFindProperty").IsSuccess);
            VisualApplet search = PlanTrackingTests.Child(change);
            GridState found = Markup.Grid(search, "~/CDR/PropertySearchPopup.ascx", "gdSearch");
            // The property PR-2002 is picked in the search popup, and saving the change site modal
            // moves application 3 to it. The viewer then shows 22 Oak Avenue and property key 2.
            found.SelectedKeys.Add(found.RowKey(found.Data.Rows.Cast<DataRow>().Single(r => r["PropertyInformation.PropertyID"].Equals("PR-2002"))));
            Assert.True(search.InvokeHandler("OnSelect").IsSuccess);
            Assert.True(change.InvokeHandler("OnSave").IsSuccess);
            Assert.True(change.IsClosed);
            Assert.Equal("22 Oak Avenue", Shown(viewer).Location);
            Assert.Equal(2, Shown(viewer).Property.PropertyKey);
        }

        [Fact]
        public void A_clone_opens_in_its_own_viewer_with_a_new_number_and_both_applicants()
        {
            VisualApplet viewer;
            VisualApplet process = Opened(2, "OnCloneApplication", out viewer);
            Assert.True(process.InvokeHandler("OnClone").IsSuccess);
            VisualApplet copy = PlanTrackingTests.Child(process);
            // The clone gets a new BLD-24- number different from the source. Both clone and source
            // have two contact links, and the source keeps its own number.
            Assert.StartsWith("BLD-24-", Shown(copy).ApplicationNumber);
            Assert.NotEqual("BLD-24-0001", Shown(copy).ApplicationNumber);
            Assert.Equal(2, ((BuildingApplication)Shown(copy)).ContactLinks.Count);
            Assert.Equal(2, ((BuildingApplication)Shown(viewer)).ContactLinks.Count);
            Assert.Equal("BLD-24-0001", Shown(viewer).ApplicationNumber);
        }

        [Fact]
        public void Inspections_are_scheduled_at_once_and_one_before_its_call_date_stays_unscheduled()
        {
            VisualApplet viewer;
            VisualApplet schedule = Opened(2, "OnScheduleInspections", out viewer);
            Assert.Equal(schedule.LoadLocalString("UpdateSuccess"),
                Update(schedule, "RLEE", new DateTime(2024, 5, 15), new DateTime(2024, 5, 17), "Footing", "Framing", "Electrical"));
            // The date is concatenated in the same way as in Inspections, so both sides use the
            // same culture format.
            string scheduled = " RLEE " + new DateTime(2024, 5, 17) + " True";
            Assert.Equal(new[] { "Footing", "Framing", "Electrical" }.Select(t => t + scheduled), Inspections(schedule).Take(3));
            // Final, with no call date and 18 May, stays unscheduled with an empty date. The
            // message returned names its InspectionKey.
            string message = Update(schedule, "RLEE", null, new DateTime(2024, 5, 18), "Final");
            Assert.Equal("Final RLEE  False", Inspections(schedule).Last());
            Assert.Contains(Markup.Grid(schedule, Schedule, "gInspections").Data.Rows.Cast<DataRow>()
                .Single(r => r["InspectionType"].Equals("Final"))["InspectionKey"].ToString(), message);
        }

        [Fact]
        public void An_employee_who_is_no_inspector_is_refused_and_nothing_changes()
        {
            VisualApplet viewer;
            VisualApplet schedule = Opened(2, "OnScheduleInspections", out viewer);
            string[] before = Inspections(schedule);
            Assert.Equal(schedule.LoadLocalString("NotInspector"),
                Update(schedule, "JSMITH", null, new DateTime(2024, 6, 1), "Footing", "Framing", "Electrical", "Final"));
            Assert.Equal(before, Inspections(schedule));
        }
    }
}
