// Part of the replacement of the platform, written from its callers.
using System;
using System.Data;
using System.Linq;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.Search
{
    /// <summary>
    /// A search screen: criteria controls, a result grid "gdSearch", and search, clear, select
    /// and close. A criteria control's id names what it searches:
    /// "SearchEdit_Family_Table_Property" searches Table.Property of the family by its start.
    /// </summary>
    public abstract class SearchApplet : ChildVisualApplet
    {
        private const string m_SearchEditPrefix = "SearchEdit_";
        private const string m_GridName = "gdSearch";

        public string DefaultTitle { get; set; }

        /// <summary>Rows repeated through joins are listed once.</summary>
        public bool UseDistinctSelect { get; set; }

        /// <summary>The applet's context: its user.</summary>
        public Applet Context
        {
            get { return this; }
        }

        /// <summary>
        /// Opens the search with criteria of the caller: each goes into its criteria control, so
        /// the first search uses it.
        /// </summary>
        public Result InitView(bool modal, bool searchOnLoad, string url, DBOperativeCollection criteria)
        {
            foreach (IDOperativeByCommonID criterion in criteria.OfType<IDOperativeByCommonID>())
                SetControlValue(m_SearchEditPrefix + criterion.Family + "_" + criterion.CommonId.Replace('.', '_'),
                    Convert.ToString(criterion.Value));
            return InitView(modal, searchOnLoad, url);
        }

        public Result InitView(bool modal, string url)
        {
            return InitView(modal, true, url);
        }

        public Result InitView(bool modal, bool searchOnLoad, string url)
        {
            if (modal && ParentApplet != null)
                return OpenModalWindow(url, 760, 520, DefaultTitle);
            return SetViewPage(url);
        }

        /// <summary>The first showing runs the search.</summary>
        protected override Result InitialLoad()
        {
            return PerformSearch();
        }

        public string GetGridName()
        {
            return m_GridName;
        }

        /// <summary>Searches with the criteria the user entered.</summary>
        public Result PerformSearch()
        {
            var wheres = new DBOperativeCollection();
            foreach (string id in VContext.ControlValues.Keys.Cast<object>().Select(k => k.ToString())
                .Where(k => k.StartsWith(m_SearchEditPrefix)).OrderBy(k => k))
            {
                string value = Convert.ToString(VContext.ControlValues[id]);
                string[] parts = id.Substring(m_SearchEditPrefix.Length).Split('_');
                if (value.Trim().Length > 0 && parts.Length >= 3)
                    wheres.Add(new IDOperativeByCommonID(parts[0], string.Join(".", parts.Skip(1)),
                        ComparisonOperator.StartsWith, value.Trim()));
            }
            return PerformSearch(wheres, false);
        }

        /// <summary>
        /// Lists the rows of the criteria's table that meet them in the result grid.
        /// </summary>
        protected virtual Result PerformSearch(DBOperativeCollection wheres, bool substitute)
        {
            return PerformSearch(this, wheres);
        }

        protected Result PerformSearch(DBOperativeCollection wheres, bool substitute, SqlBuilder builder)
        {
            foreach (DBOperative criterion in builder.Wheres)
                wheres.Add(criterion);
            return SearchApplet.PerformSearch(this, wheres);
        }

        /// <summary>Adds criteria of the screen's own to the query of a search.</summary>
        protected virtual Result AddWhereCriteria(SqlBuilder builder, ref System.Collections.ArrayList componentCollection)
        {
            return Result.Success;
        }

        /// <summary>Leaves the search without a pick.</summary>
        public virtual Result QuitSearch()
        {
            return CloseModalView();
        }

        private static Result PerformSearch(SearchApplet applet, DBOperativeCollection wheres)
        {
            var builder = new SqlBuilder(applet.CurrentUser.UsersDefaultProvider);
            var components = new System.Collections.ArrayList();
            Result added = applet.AddWhereCriteria(builder, ref components);
            if (!added.IsSuccess) return added;
            foreach (DBOperative criterion in builder.Wheres)
                wheres.Add(criterion);
            IDOperativeByCommonID first = ComponentSearch.FirstCriterion(wheres);
            if (first == null)
                return new Result(-1L, ResultSeverity.Error, "The search has no criteria");
            string table = first.CommonId.Split('.')[0];
            DataTable data = ComponentSearch.Search(first.Family, table, null, wheres, null, applet.CurrentUser);
            return applet.GridStateOf(m_GridName).AddData(data, false);
        }

        /// <summary>
        /// Empties the criteria and the results; a control whose OnClearingControlValue answers
        /// true keeps its value.
        /// </summary>
        public Result ForcedClearForm()
        {
            // The applets the search embeds, such as the address search, are cleared as well.
            foreach (VisualApplet applet in new[] { (VisualApplet)this }.Concat(HostedApplets.Values))
                foreach (string id in applet.VContext.ControlValues.Keys.Cast<object>().Select(k => k.ToString()).ToList())
                {
                    object value = applet.VContext.ControlValues[id];
                    if (id == m_GridName || OnClearingControlValue(id, value)) continue;
                    applet.VContext.ControlValues[id] = value is bool ? (object)false : "";
                }
            var state = GetControlValue(m_GridName) as GridState;
            return state == null ? Result.Success : state.AddData(new DataTable(), false);
        }

        /// <summary>True keeps the control's value when the form is cleared.</summary>
        protected virtual bool OnClearingControlValue(string controlId, object currentValue)
        {
            return false;
        }

        public Result OnSearch()
        {
            return PerformSearch();
        }

        public Result OnClear()
        {
            return ForcedClearForm();
        }

        /// <summary>Hands the grid's state with the selected row to the parent and closes.</summary>
        public Result OnSelect()
        {
            return CloseModalView(GetControlValue(m_GridName));
        }

        public Result OnClose()
        {
            return CloseModalView();
        }
    }
}
