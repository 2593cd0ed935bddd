/*
 * Opens the building fee library and each popup its version editor can launch: the formula, rate
 * code, business object moniker and bind editor popups. Open sets the clicked control as SourceID,
 * which is the box each pick fills. Popup takes the child of the last modal command, and Column
 * and Pick read and select grid rows by trimmed text. Each test checks what the popup lists,
 * selects a row, and checks both the box text and the fee type version value the pick sets.
 */
using System.Data;
using System.Linq;
using Welririx.CDR;
using Welririx.Content.Editor;
using Welririx.EventMaintenance;
using Welririx.Resources.RateTable;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Xunit;

namespace Welririx.CDR.Tests
{
    /// <summary>
    /// The popups the Building fee library opens from its version editor, each opened and read back
    /// by the fee library's own handlers.
    /// </summary>
    public class FeeLibraryPopupsTests
    {
        /// <summary>The Building fee library, with the version editor's control sourceId clicked.</summary>
        private static FeeLibraryApplet Open(string sourceId)
        {
            VisualApplet applet;
            Assert.True(AppletManager.Open("Welririx.CDR.FeeLibraryBuildingApplet", out applet).IsSuccess);
            applet.VContext.SourceID = sourceId;
            return (FeeLibraryApplet)applet;
        }

        private static T Popup<T>(VisualApplet parent) where T : VisualApplet
        {
            // Takes the child of the most recent open-modal command and casts it, so a popup of
            // another type throws.
            return (T)parent.Commands.OfType<CmdOpenModalWindow>().Last().Child;
        }

        private static string[] Column(VisualApplet popup, string grid, string column)
        {
            // Values are trimmed so padded text columns compare equal to plain strings.
            return ((GridState)popup.GetControlValue(grid)).Data.Rows.Cast<DataRow>().Select(r => r[column].ToString().Trim()).ToArray();
        }

        /// <summary>Ticks the row whose column reads text and returns its key.</summary>
        private static object Pick(VisualApplet popup, string grid, string column, string text)
        {
            var state = (GridState)popup.GetControlValue(grid);
            // Single throws if no row, or more than one row, reads the text, and the key comes
            // from the grid's own key for that row.
            object key = state.RowKey(state.Data.Rows.Cast<DataRow>().Single(r => r[column].ToString().Trim() == text));
            // Earlier selections are cleared so OnSelect sees only this row.
            state.SelectedKeys.Clear();
            state.SelectedKeys.Add(key);
            return key;
        }

        private static IFeeTypeVersion Version(FeeLibraryApplet applet)
        {
            return (IFeeTypeVersion)applet.CompList.GetByID("FeeTypeVersion");
        }

        [Fact]
        public void The_formula_popup_lists_the_events_formulas_and_the_pick_fills_the_box_and_the_handler_key()
        {
            var applet = Open("ebMinBalanceFormula");
            Assert.True(applet.OnPopupFeeTypeVersionMinBalanceFormula().IsSuccess);
            var popup = Popup<FormulaPopupApplet>(applet);
            Assert.True(popup.RunInitialLoad().IsSuccess);
            Assert.Equal(new[] { "Ten Percent Of Deposit" }, Column(popup, "gFormulas", "dispName"));

            object key = Pick(popup, "gFormulas", "dispName", "Ten Percent Of Deposit");
            Assert.True(popup.OnSelect().IsSuccess);
            Assert.True(popup.IsClosed);
            Assert.Equal("Ten Percent Of Deposit", applet.GetControlValue("ebMinBalanceFormula"));
            // The box shows the formula's display name, while the version stores the picked key as
            // the handler key.
            Assert.Equal(key, Version(applet).MinimumBalanceFormula.HandlerKey);
        }

        [Fact]
        public void The_rate_code_popup_lists_the_familys_rate_codes_and_the_pick_becomes_the_versions_rate_code()
        {
            var applet = Open("ebValueRateCode");
            // The box already holds BUI-VAL when the popup opens, and the list shows it first,
            // then BUI-SQFT.
            applet.SetControlValue("ebValueRateCode", "BUI-VAL");
            Assert.True(applet.OnPopupFeeTypeVersionValueRateCode().IsSuccess);
            var popup = Popup<RateCodePopupApplet>(applet);
            Assert.True(popup.RunInitialLoad().IsSuccess);
            Assert.Equal(new[] { "BUI-VAL", "BUI-SQFT" }, Column(popup, "gRateCodes", "RateCode"));

            object key = Pick(popup, "gRateCodes", "RateCode", "BUI-SQFT");
            Assert.True(popup.OnSelect().IsSuccess);
            Assert.Equal("BUI-SQFT", applet.GetControlValue("ebValueRateCode"));
            Assert.Equal(key, Version(applet).ValueRateCode.RateCodeKey);
        }

        [Fact]
        public void The_moniker_popup_lists_the_tables_linked_to_the_application_and_the_pick_is_a_valid_version_date_moniker()
        {
            var applet = Open("ebVersionDateMoniker");
            Assert.True(applet.OnPopupVersionDateMoniker().IsSuccess);
            var popup = Popup<BusinessObjectMonikerPopupApplet>(applet);
            // This popup is given a page with the gBusObjectMonikers grid and its key column
            // before its initial load, which the other popups here do not need.
            var page = new BusinessObjectMonikerPopupPage();
            page.Controls.Add(new Grid { ID = "gBusObjectMonikers", KeyColumn = "GdColTableKey" });
            popup.Page = page;
            Assert.True(popup.RunInitialLoad().IsSuccess);
            Assert.Equal(new[] { "Building.BuildingApplication", "Building.ApplicationDetail" },
                Column(popup, "gBusObjectMonikers", "GdColMoniker"));

            Pick(popup, "gBusObjectMonikers", "GdColMoniker", "Building.ApplicationDetail");
            Assert.True(popup.OnSelect().IsSuccess);
            Assert.True(popup.IsClosed);
            // The box receives the moniker with 'CDR.' in front, and IsMonikerValid accepts that
            // form.
            Assert.Equal("CDR.Building.ApplicationDetail", applet.GetControlValue("ebVersionDateMoniker"));
            Assert.True(applet.IsMonikerValid());
        }

        [Fact]
        public void The_bind_editor_lists_the_monikers_properties_refuses_a_non_date_and_binds_a_date()
        {
            var applet = Open("ebVersionDateProperty");
            // The editor lists the properties of the moniker already in ebVersionDateMoniker, and
            // ApplicationDate is among them.
            applet.SetControlValue("ebVersionDateMoniker", "Welririx.CDR.Building.BuildingApplication");
            Assert.True(applet.OnPopupVersionDateProperty().IsSuccess);
            var editor = Popup<BindEditorApplet>(applet);
            Assert.True(editor.RunInitialLoad().IsSuccess);
            Assert.Contains("ApplicationDate", Column(editor, "gProperties", "Property"));
            // The Type is read at the same row index as ApplicationDate in the Property column, so
            // the two columns line up by row.
            Assert.Equal("System.DateTime", Column(editor, "gProperties", "Type")[System.Array.IndexOf(Column(editor, "gProperties", "Property"), "ApplicationDate")]);

            Pick(editor, "gProperties", "Property", "ApplicationType");
            // ApplicationType is not a date, so the pick is refused with a message and the editor
            // stays open; picking ApplicationDate afterwards closes it and fills the box.
            editor.OnSelect();
            Assert.False(editor.IsClosed);
            Assert.Equal("The property selected must be a date.", editor.Commands.OfType<CmdShowMessageBox>().Last().Message);

            Pick(editor, "gProperties", "Property", "ApplicationDate");
            Assert.True(editor.OnSelect().IsSuccess);
            Assert.True(editor.IsClosed);
            Assert.Equal("ApplicationDate", applet.GetControlValue("ebVersionDateProperty"));
        }
    }
}
