using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.CDR.Tests
{
    /// <summary>
    /// Does for a test what a page's grid does when it renders: takes the grid's columns, key
    /// and data source from its markup under web/ and builds its rows.
    /// </summary>
    internal static class Markup
    {
        private static readonly string Web = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "web"));

        private static string Attribute(string tag, string name)
        {
            Match match = Regex.Match(tag, "\\b" + name + "=\"([^\"]*)\"");
            return match.Success ? match.Groups[1].Value : null;
        }

        /// <summary>Shows the grid of the view (a url like "~/CDR/PlanTracking.ascx") for the applet.</summary>
        public static GridState Grid(VisualApplet applet, string view, string gridId)
        {
            string markup = File.ReadAllText(Path.Combine(Web, view.Substring(2)));
            Match grid = Regex.Match(markup, "<wx:Grid ID=\"" + gridId + "\"[^>]*>(.*?)</wx:Grid>", RegexOptions.Singleline);
            var state = applet.GetControlValue(gridId) as GridState;
            if (state == null)
                applet.SetControlValue(gridId, state = new GridState(gridId));
            string tag = grid.Value.Substring(0, grid.Value.IndexOf('>'));
            state.KeyColumn = Attribute(tag, "KeyColumn");
            state.SourceBind = Attribute(tag, "DataSource");
            if (state.Columns.Count == 0)
                foreach (Match column in Regex.Matches(grid.Groups[1].Value, "<wx:GridColumn[^>]*>"))
                    state.Columns.Add(new GridColumn
                    {
                        ID = Attribute(column.Value, "ID") ?? Attribute(column.Value, "ColumnName"),
                        Bind = Attribute(column.Value, "Bind"),
                        Editable = Attribute(column.Value, "Editable") == "true",
                        SortProviderAs = Attribute(column.Value, "SortProviderAs"),
                        DataType = Attribute(column.Value, "DataType") == "DropDown" ? DataType.DropDown : DataType.Text
                    });
            state.Fill(applet);
            return state;
        }
    }
}
