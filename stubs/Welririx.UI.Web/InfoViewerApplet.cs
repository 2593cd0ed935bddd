// Part of the replacement of the platform, written from its callers.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.Core.Data.Paging;
using Welririx.UI.Web.Controls;

namespace Welririx.UI.Web
{
    /// <summary>
    /// A viewer of one record of a business object, with tabs and next and previous buttons that
    /// step through the rows of the list it was opened from.
    /// </summary>
    public abstract class InfoViewerApplet : VisualApplet
    {
        /// <summary>The key of the record shown and the moniker of its business object.</summary>
        public object InfoKey { get; private set; }
        public string InfoMoniker { get; private set; }

        /// <summary>Set when the viewer should be brought to the front.</summary>
        public bool PerformToWindow { get; set; }

        public virtual Result InitView(object key)
        {
            InfoKey = key;
            return SetViewPage(PageUrl);
        }

        public Result InitInfoViewer(object key, string moniker)
        {
            InfoKey = key;
            InfoMoniker = moniker;
            return Result.Success;
        }

        /// <summary>Shows the viewer: over its parent's page when it has one, else on its own.</summary>
        public Result OpenWindow(string url, int width, int height)
        {
            return ParentApplet != null ? OpenModalWindow(url, width, height, ViewTitle) : SetViewPage(url);
        }

        public virtual Result InfoNextButtonClicked(object key, bool windowClosed)
        {
            InfoKey = key;
            return Result.Success;
        }

        public virtual Result InfoPreviousButtonClicked(object key, bool windowClosed)
        {
            InfoKey = key;
            return Result.Success;
        }

        /// <summary>The Next button: the key of the next row of the opener's list; empty after the last.</summary>
        public Result OnInfoNext()
        {
            object key = Neighbour(1);
            if (!"".Equals(key)) InfoKey = key;
            return InfoNextButtonClicked(key, false);
        }

        /// <summary>The Previous button.</summary>
        public Result OnInfoPrevious()
        {
            object key = Neighbour(-1);
            if (!"".Equals(key)) InfoKey = key;
            return InfoPreviousButtonClicked(key, false);
        }

        /// <summary>
        /// The key of the row next to the shown one in the opener's grid that lists it; past either
        /// end of a page the opener's pager turns to the next or previous page of its whole result.
        /// </summary>
        private object Neighbour(int step)
        {
            if (ParentApplet == null || InfoKey == null) return "";
            string shown = Convert.ToString(InfoKey);
            foreach (GridState grid in ParentApplet.VContext.ControlValues.Values.OfType<GridState>())
            {
                List<DataRow> rows = grid.Data.Rows.Cast<DataRow>().ToList();
                int index = rows.FindIndex(r => Convert.ToString(grid.RowKey(r)) == shown);
                if (index < 0) continue;
                index += step;
                var pager = grid.DataSource as DataViewPager;
                int page = pager == null ? -1 : pager.PageIndex + step;
                if ((index < 0 || index >= rows.Count) && page >= 0 && page * pager.MaxRecords < pager.RecordCount)
                {
                    pager.LoadPage(page, pager.MaxRecords);
                    rows = grid.Data.Rows.Cast<DataRow>().ToList();
                    index = step > 0 ? 0 : rows.Count - 1;
                }
                return index >= 0 && index < rows.Count ? grid.RowKey(rows[index]) : "";
            }
            return "";
        }

        /// <summary>Loads a user control into a tab page.</summary>
        public Result FillTab(string tabPaneId, string tabPageId, string userControlUrl)
        {
            var tab = FindControl(tabPageId) as TabPage;
            if (tab != null) return tab.LoadContent(userControlUrl);
            return SetControlAttribute(tabPageId, "content", userControlUrl);
        }

        public Result ShowControl(string id, bool visible)
        {
            return SetControlAttribute(id, "IsVisible", visible);
        }
    }
}

namespace Welririx.UI.Web.Controls
{
    /// <summary>The page of an info viewer applet.</summary>
    public class InfoViewerPage : Page
    {
    }
}
