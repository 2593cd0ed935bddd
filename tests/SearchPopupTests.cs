/*
 * Tests for the application group popup and the parcel, property and work group search popups.
 * Popups are opened by moniker with string arguments. Filters are set as control values, OnSearch
 * is invoked, and the result column is read from the gdSearch grid through Column. Group changes
 * are checked in the database with PlanTrackingTests.Scalar. The work group popup is reached as a
 * child of another applet, so its selection goes back through a callback.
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
    /// The application groups popup and the parcel, property and work group search popups.
    /// </summary>
    public class SearchPopupTests
    {
        private static VisualApplet Open(string moniker, params string[] args)
        {
            VisualApplet applet;
            Assert.True(AppletManager.Open(moniker, args, out applet).IsSuccess);
            return applet;
        }

        private static string[] Column(VisualApplet applet, string grid, string column)
        {
            // The grid is read through the control value, which holds its GridState.
            return ((GridState)applet.GetControlValue(grid)).Data.Rows.Cast<DataRow>().Select(r => r[column].ToString()).ToArray();
        }

        [Fact]
        public void Groups_are_searched_by_name_added_renamed_and_deleted_inline()
        {
            VisualApplet groups = Open("Welririx.CDR.ApplicationGroupPopupApplet", "false", "Planning");
            groups.RunInitialLoad();
            GridState grid = Markup.Grid(groups, "~/CDR/ApplicationGroupPopup.ascx", "gdSearch");
            int before = grid.Data.Rows.Count;

            // A new row with a null key carrying only the group name; OnApplicationGroupAdd
            // inserts it.
            grid.AddedRows.Add(new GridState.GridRow(grid, null, new Dictionary<string, object> { { "ApplicationGroup.ApplicationGroupName", "Riverside" } }));
            Assert.True(groups.InvokeHandler("OnApplicationGroupAdd").IsSuccess);
            Assert.Contains("Riverside", Column(groups, "gdSearch", "ApplicationGroup.ApplicationGroupName"));

            groups.SetControlValue("SearchEdit_CDR_ApplicationGroup_ApplicationGroupName", "River");
            groups.InvokeHandler("OnSearch");
            // The search for River must return exactly Riverside, so no other group name in the
            // data may contain that text.
            Assert.Equal(new[] { "Riverside" }, Column(groups, "gdSearch", "ApplicationGroup.ApplicationGroupName"));

            // The grid is fetched again after the search, so row 0 is Riverside and its key is the
            // new group's.
            grid = Markup.Grid(groups, "~/CDR/ApplicationGroupPopup.ascx", "gdSearch");
            object key = grid.Data.Rows[0]["ApplicationGroup.ApplicationGroupKey"];
            grid.UpdatedRows.Add(new GridState.GridRow(grid, key, new Dictionary<string, object>
                { { "ApplicationGroup.ApplicationGroupKey", key }, { "ApplicationGroup.ApplicationGroupName", "Riverbank" } }));
            var changed = groups.InvokeHandler("OnApplicationGroupChange");
            // The result's description and exception are the failure message if the rename fails.
            Assert.True(changed.IsSuccess, changed.Description + changed.Exception);
            Assert.Equal("Riverbank", PlanTrackingTests.Scalar("SELECT APPLICATIONGROUPNAME FROM CDR.APPLICATIONGROUP WHERE APPLICATIONGROUPKEY = " + key));

            grid.DeletedKeys.Add(key);
            Assert.True(groups.InvokeHandler("OnApplicationGroupDelete").IsSuccess);
            // After the delete the query finds no row, so Scalar returns null.
            Assert.Null(PlanTrackingTests.Scalar("SELECT APPLICATIONGROUPNAME FROM CDR.APPLICATIONGROUP WHERE APPLICATIONGROUPKEY = " + key));
        }

        [Fact]
        public void Parcels_and_properties_are_found_by_status()
        {
            VisualApplet parcels = Open("Welririx.CDR.ParcelSearchPopupApplet", "false");
            // The status is set before the initial load, so the first search lists Active parcels.
            parcels.SetControlValue("ddbParcelStatus", "Active");
            parcels.RunInitialLoad();
            string[] active = Column(parcels, "gdSearch", "Parcel.ParcelID");
            parcels.SetControlValue("ddbParcelStatus", "Expired");
            parcels.SetControlValue("SearchEdit_Property_Parcel_ParcelID", "P-");
            parcels.InvokeHandler("OnSearch");
            string[] expired = Column(parcels, "gdSearch", "Parcel.ParcelID");
            Assert.NotEmpty(active);
            Assert.NotEmpty(expired);
            // Both statuses find parcels and no parcel id appears in both lists.
            Assert.Empty(active.Intersect(expired));

            VisualApplet properties = Open("Welririx.CDR.PropertySearchPopupApplet", "false");
            properties.SetControlValue("ddbPropertyStatus", "Active");
            properties.RunInitialLoad();
            Assert.NotEmpty(Column(properties, "gdSearch", "PropertyInformation.PropertyID"));

            // The embedded address search narrows the properties to the ones at the street.
            Assert.True(properties.AddChildApplet("Welririx.Property.AddressSearchApplet", "uccPopupAddr", null, null, false).IsSuccess);
            properties.SetControlValue("ebStreetName", "Oak");
            properties.InvokeHandler("OnSearch");
            Assert.Equal(new[] { "PR-2002" }, Column(properties, "gdSearch", "PropertyInformation.PropertyID"));
        }

        [Fact]
        public void A_work_group_is_searched_and_picked()
        {
            VisualApplet picked = null;
            VisualApplet parent = Open("Welririx.CDR.BillTypePopupApplet");
            // BillTypePopupApplet only serves as a parent. The callback records that the popup
            // returned, and CDR.Building is passed to the popup as its argument.
            Assert.True(parent.CallChildApplet("Welririx.CDR.WorkGroupSearchPopupApplet", args => { picked = parent; return Welririx.Core.Result.Success; }, "CDR.Building").IsSuccess);
            VisualApplet popup = PlanTrackingTests.Child(parent);
            GridState groups = Markup.Grid(popup, "~/CDR/WorkGroupSearchPopup.aspx", "grdSearch");
            Assert.NotEmpty(groups.Data.Rows.Cast<DataRow>());
            // Selects the first listed group by its row key; OnSelect then closes the popup and
            // runs the callback, which sets picked.
            groups.SelectedKeys.Add(groups.RowKey(groups.Data.Rows[0]));
            Assert.True(popup.InvokeHandler("OnSelect").IsSuccess);
            Assert.True(popup.IsClosed);
            Assert.NotNull(picked);
        }
    }
}
