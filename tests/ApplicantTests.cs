/*
 * Drives the building start screen and its change-applicants screen through handler names, and
 * checks the applicants stored on the application the viewer shows. Start sets the type and adds
 * each applicant through EnterApplicant before OnCreate. ChangeApplicants opens the change screen
 * from that viewer. Applicants reads the names back with an asterisk on the primary one. The tests
 * cover the refusals for a missing type or primary applicant, and for deleting or unflagging the
 * primary. They also cover the confirm step when a second primary is saved.
 */
using System;
using System.Linq;
using Welririx.CDR.Building;
using Welririx.Core;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Xunit;

namespace Welririx.CDR.Tests
{
    /// <summary>
    /// Starting a building application with its applicants, and changing them from its viewer.
    /// </summary>
    public class ApplicantTests
    {
        /// <summary>
        /// Page path whose gApplicants grid the delete test reads its applicant keys from.
        /// </summary>
        private const string ChangeView = "~/CDR/Building/BldgChangeApplicants.aspx";

        /// <summary>Types the last name into the screen's contact control and ticks it primary or not.</summary>
        private static void EnterApplicant(VisualApplet screen, string lastName, bool primary)
        {
            // The last name goes into the identity inside the hosted uccContact applet, but the
            // primary flag sits on the screen's own Applicant component, so both component lists
            // have to be reached.
            screen.HostedApplets["uccContact"].CompList.GetById<Welririx.Resources.IIdentity>("Identity").LastName = lastName;
            screen.CompList.GetById<ICommonApplicant>("Applicant").IsPrimary = primary;
        }

        /// <summary>Starts a building application with the applicants (the first primary) and opens its viewer.</summary>
        private static VisualApplet Start(params string[] lastNames)
        {
            VisualApplet start;
            Assert.True(AppletManager.Open("Welririx.CDR.Building.BldgStartApplicationApplet", out start).IsSuccess);
            start.RunInitialLoad();
            // The type key is looked up by the 'NEW' code rather than written as a number, so the
            // test does not depend on key values; without a type OnCreate is refused, as the
            // refusal test shows.
            start.CompList.GetById<BuildingApplication>("Application").SetProperty("ApplicationType",
                PlanTrackingTests.Scalar("SELECT BLDGAPPLTYPEKEY FROM CDR_BUILDING.BLDGAPPLTYPE WHERE APPLTYPE = 'NEW'"));
            foreach (string name in lastNames)
            {
                // Only the first name is ticked primary, though a later entry with the same text
                // as the first would be ticked too, since the check compares strings.
                EnterApplicant(start, name, name == lastNames[0]);
                // Each entry is added with OnAddApplicant before the next name is typed over the
                // same controls.
                Assert.True(start.InvokeHandler("OnAddApplicant").IsSuccess);
            }
            Result created = start.InvokeHandler("OnCreate");
            Assert.True(created.IsSuccess, created.Description);
            // The applet PlanTrackingTests.Child returns for the start screen is what the tests
            // treat as the new application's viewer.
            return PlanTrackingTests.Child(start);
        }

        private static string[] Applicants(VisualApplet viewer)
        {
            var application = (ICommonApplication)viewer.CompList.GetByID("FamilyApplication");
            // Each applicant becomes its last name with '*' appended when primary, in ContactLinks
            // order; Ames as primary plus Brook gives { "Ames*", "Brook" }.
            return application.ContactLinks.Cast<ICommonApplicant>()
                .Select(a => a.Contact.Identity.LastName + (a.IsPrimary ? "*" : "")).ToArray();
        }

        private static VisualApplet ChangeApplicants(VisualApplet viewer)
        {
            Assert.True(viewer.InvokeHandler("OnChangeApplicants").IsSuccess);
            return PlanTrackingTests.Child(viewer);
        }

        [Fact]
        public void A_started_application_is_stored_with_its_applicants_and_opens_in_its_viewer()
        {
            VisualApplet viewer = Start("Ames", "Brook");
            Assert.IsType<BldgApplicationViewerApplet>(viewer);
            Assert.Equal(new[] { "Ames*", "Brook" }, Applicants(viewer));
        }

        [Fact]
        public void A_start_without_type_or_primary_applicant_is_refused()
        {
            VisualApplet start;
            AppletManager.Open("Welririx.CDR.Building.BldgStartApplicationApplet", out start);
            EnterApplicant(start, "Cole", false);
            start.InvokeHandler("OnAddApplicant");
            // The refusals come in order: with no type the type message is returned even though no
            // primary applicant exists either, and only once the type is set is the missing
            // primary reported.
            Assert.Equal(start.LoadLocalString("BldgStartApplication_NoType"), start.InvokeHandler("OnCreate").Description);
            start.CompList.GetById<BuildingApplication>("Application").SetProperty("ApplicationType",
                PlanTrackingTests.Scalar("SELECT BLDGAPPLTYPEKEY FROM CDR_BUILDING.BLDGAPPLTYPE WHERE APPLTYPE = 'NEW'"));
            Assert.Equal(start.LoadLocalString("BldgStartApplication_NoPrimaryApplicant"), start.InvokeHandler("OnCreate").Description);
            // Neither refused create opened a modal window.
            Assert.Empty(start.Commands.OfType<CmdOpenModalWindow>());
        }

        [Fact]
        public void A_new_primary_applicant_is_asked_about_yes_moves_the_flag_and_no_keeps_it()
        {
            VisualApplet viewer = Start("Dunn", "Ely");
            VisualApplet change = ChangeApplicants(viewer);
            EnterApplicant(change, "Ford", true);
            Assert.True(change.InvokeHandler("OnSaveApplicant").IsSuccess);
            // Saving a primary applicant when the application already has one opens the confirm
            // page instead of finishing; OK moves the flag to Ford and clears ModalUrl.
            Assert.Equal("~/CDR/ChangeApplicantCheck.aspx", change.ModalUrl);
            Assert.True(change.InvokeHandler("OnCheckApplicantOk").IsSuccess);
            Assert.Null(change.ModalUrl);

            EnterApplicant(change, "Gale", true);
            change.InvokeHandler("OnSaveApplicant");
            // Cancel on the second confirm keeps Ford primary, yet Gale is still stored, without
            // the flag, as the final list shows.
            Assert.True(change.InvokeHandler("OnCheckApplicantCancel").IsSuccess);
            change.InvokeHandler("CloseModalView");
            Assert.Equal(new[] { "Dunn", "Ely", "Ford*", "Gale" }, Applicants(viewer));
        }

        [Fact]
        public void Deleting_removes_an_applicant_and_keeps_the_primary_one()
        {
            VisualApplet viewer = Start("Hale", "Irwin");
            VisualApplet change = ChangeApplicants(viewer);
            GridState grid = Markup.Grid(change, ChangeView, "gApplicants");
            object[] keys = grid.Data.Rows.Cast<System.Data.DataRow>().Select(r => r["ApplicantKey"]).ToArray();
            // keys[0] is the primary applicant's row, as the refusal message that follows shows.
            grid.DeletedKeys.Add(keys[0]);
            Assert.Equal(change.LoadLocalString("CannotDeletePrimaryApplicant"), change.InvokeHandler("OnDeleteApplicant").Description);
            // Clearing the flag on the primary row through edit and save is refused as well.
            change.InvokeHandler("OnEditApplicant", keys[0]);
            change.CompList.GetById<ICommonApplicant>("Applicant").IsPrimary = false;
            Assert.Equal(change.LoadLocalString("CannotUpdatePrimaryToNonPrimaryApplicant"), change.InvokeHandler("OnSaveApplicant").Description);
            // DeletedKeys is cleared first so the next delete holds only the non-primary key.
            grid.DeletedKeys.Clear();
            grid.DeletedKeys.Add(keys[1]);
            Assert.True(change.InvokeHandler("OnDeleteApplicant").IsSuccess);
            change.InvokeHandler("CloseModalView");
            Assert.Equal(new[] { "Hale*" }, Applicants(viewer));
        }
    }
}
