// Part of the replacement of the platform, written from its callers.
using System;
using System.Data;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.UI.Web.Controls;

namespace Welririx.UI.Web
{
    /// <summary>
    /// A viewer of one record of a business object, with tabs and next and previous buttons that
    /// step through the records of its table in key order.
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

        /// <summary>The Next button: the next record of the table, or an empty key after the last.</summary>
        public Result OnInfoNext()
        {
            return InfoNextButtonClicked(Neighbour(">", "MIN"), false);
        }

        /// <summary>The Previous button.</summary>
        public Result OnInfoPrevious()
        {
            return InfoPreviousButtonClicked(Neighbour("<", "MAX"), false);
        }

        private object Neighbour(string comparison, string aggregate)
        {
            MetaTable table = Metadata.FindTable(InfoMoniker);
            if (table == null || table.PrimaryKey == null) return "";
            DataSet ds;
            Result result = DataServices.ExecSQL(CurrentUser.GetProvider(),
                "SELECT " + aggregate + "(" + table.PrimaryKey.SqlName + ") FROM " + table.SqlName + " WHERE " + table.PrimaryKey.SqlName + " " + comparison + " @key",
                new[] { new DBParameter("key", Convert.ToInt64(InfoKey)) }, out ds);
            object next = result.IsSuccess ? ds.Tables[0].Rows[0][0] : null;
            return next == null || next is DBNull ? (object)"" : next;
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
