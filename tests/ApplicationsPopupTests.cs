/*
 * Opens the building application search popup from the transaction lookup and checks two things: a
 * search that finds nothing shows a message, and a picked number is written back into the lookup
 * field. The popup is opened with SourceID already naming that field, which is where OnSelect
 * returns the number.
 */
using System.Data;
using System.Linq;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Xunit;

namespace Welririx.CDR.Tests
{
    /// <summary>The application search popups of the families, as the screens that pick a number open them.</summary>
    public class ApplicationsPopupTests
    {
        private static VisualApplet Search(VisualApplet popup, string number)
        {
            popup.SetControlValue("ebNumber", number);
            Assert.True(popup.InvokeHandler("OnSearch").IsSuccess);
            return popup;
        }

        [Fact]
        public void A_number_picked_in_the_building_popup_stands_in_the_lookup_and_a_search_that_finds_nothing_says_so()
        {
            VisualApplet lookup;
            Assert.True(AppletManager.Open("Welririx.CDR.LookupTransactionsApplet", out lookup).IsSuccess);
            lookup.SetControlValue("SearchCombo_ddb_FAMILY", "Building");
            // SourceID names the field the pick returns to, and the family combo set to Building
            // gives the building popup.
            lookup.VContext.SourceID = "SearchEdit_eb_APNO";
            Assert.True(lookup.InvokeHandler("OnAPNumberPopup").IsSuccess);
            VisualApplet popup = PlanTrackingTests.Child(lookup);

            Search(popup, "zzz");
            Assert.Equal("No applications found.", popup.Commands.OfType<CmdShowMessageBox>().Last().Message);
            // The partial number '24-0002' matches only BLD-24-0002 in this popup.
            GridState grid = Markup.Grid(Search(popup, "24-0002"), "~/CDR/ApplicationsPopup.ascx", "gdSearch");
            Assert.Equal(new[] { "BLD-24-0002" }, grid.Data.Rows.Cast<DataRow>().Select(r => r["ApplicationNumber"].ToString()).ToArray());
            // The row is selected through the grid's key for that number, then OnSelect closes the
            // popup and fills the field.
            grid.SelectedKeys.Add(grid.FindKey("BLD-24-0002"));
            Assert.True(popup.InvokeHandler("OnSelect").IsSuccess);
            Assert.True(popup.IsClosed);
            Assert.Equal("BLD-24-0002", lookup.GetControlValue("SearchEdit_eb_APNO"));
        }
    }
}
