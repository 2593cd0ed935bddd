// Part of the replacement of the platform, written from its callers.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using Welririx.Core;

namespace Welririx.UI.Web.Controls
{
    /// <summary>What a grid column shows.</summary>
    public enum DataType
    {
        Text,
        DropDown
    }

    /// <summary>
    /// A column of a grid: the data column or row property named by Bind, shown under Header.
    /// An editable column takes input in added and changed rows; a column with a ZoomRule shows
    /// its value as a link that calls that applet handler with it. Changes an applet makes to a
    /// shown column last while the grid is shown.
    /// </summary>
    public class GridColumn : Control
    {
        private string m_Bind;

        public string Bind
        {
            get { return m_Bind; }
            set
            {
                m_Bind = value;
                GridColumn kept = Kept();
                if (kept != null) kept.m_Bind = value;
            }
        }

        public string Header { get; set; }
        public bool Editable { get; set; }

        /// <summary>Kept out of the grid whatever the user chooses.</summary>
        public bool HideAlways { get; set; }

        /// <summary>The column's id where it is no valid control id ("ApplicationGroup.ApplicationGroupName").</summary>
        public string ColumnName { get; set; }

        /// <summary>The query column to sort by when the user sorts on this column.</summary>
        public string SortProviderAs { get; set; }

        public DataType DataType { get; set; }
        public string Moniker { get; set; }

        private string m_ZoomRule;

        public string ZoomRule
        {
            get { return m_ZoomRule; }
            set
            {
                m_ZoomRule = value;
                GridColumn kept = Kept();
                if (kept != null) kept.m_ZoomRule = value;
            }
        }

        /// <summary>The column as the grid's state keeps it.</summary>
        private GridColumn Kept()
        {
            var grid = Parent as Grid;
            if (grid == null || grid.Applet == null) return null;
            GridColumn kept = grid.State.Columns[ID];
            return kept == this ? null : kept;
        }

        internal GridColumn Copy()
        {
            return new GridColumn { ID = ColumnName ?? ID, m_Bind = m_Bind, Header = Header, Editable = Editable, Moniker = Moniker, m_ZoomRule = m_ZoomRule,
                SortProviderAs = SortProviderAs, DataType = DataType };
        }
    }

    /// <summary>
    /// A grid of rows with selection; its value is a GridState. Select, add, edit and delete
    /// call the applet handlers named by SelectHandler, AddHandler, EditHandler and
    /// DeleteHandler; without them, a grid with editable columns saves added and changed rows
    /// through the applet's AddGridRows and UpdateGridRows, and deletes through DeleteGridRows.
    /// </summary>
    public class Grid : WxControl
    {
        private string m_KeyColumn;

        /// <summary>The data column whose values are the row keys.</summary>
        public string KeyColumn
        {
            get { return m_KeyColumn; }
            set
            {
                m_KeyColumn = value;
                if (Applet != null) State.KeyColumn = value;
            }
        }

        public string SelectHandler { get; set; }
        public string AddHandler { get; set; }

        private string m_Title;

        /// <summary>The caption over the grid: the markup's, or the applet's while the grid is shown.</summary>
        public string Title
        {
            get { return Convert.ToString(GetAttribute("Title", m_Title)); }
            set { if (Applet != null) Applet.SetControlAttribute(ID, "Title", value); else m_Title = value; }
        }
        public string DeleteHandler { get; set; }
        public string EditHandler { get; set; }
        public string NewHandler { get; set; }

        /// <summary>The handler that saves the changed rows; without one, the applet's UpdateGridRows.</summary>
        public string UpdateHandler { get; set; }

        /// <summary>
        /// A bind path to a component collection ("FeeTypes", "FeeType.FeeTypeVersions"); the rows
        /// are built from its components, the columns' Bind being their properties.
        /// </summary>
        public string DataSource { get; set; }

        private bool m_CanAdd = true, m_CanEdit = true, m_CanDelete = true;
        public bool CanAdd { get { return Right("CanAdd", m_CanAdd); } set { m_CanAdd = value; KeepRight("CanAdd", value); } }
        public bool CanEdit { get { return Right("CanEdit", m_CanEdit); } set { m_CanEdit = value; KeepRight("CanEdit", value); } }
        public bool CanDelete { get { return Right("CanDelete", m_CanDelete); } set { m_CanDelete = value; KeepRight("CanDelete", value); } }
        public int AddAccessID { get; set; }
        public int EditAccessID { get; set; }
        public int DeleteAccessID { get; set; }

        private bool Right(string name, bool fallback)
        {
            return Convert.ToBoolean(GetAttribute(name, fallback));
        }

        private void KeepRight(string name, bool value)
        {
            if (Applet != null) Applet.SetControlAttribute(ID, name, value);
        }

        public GridState.GridColumnList Columns
        {
            get { return State.Columns; }
        }

        /// <summary>The grid's state, kept in the applet's control values with its columns.</summary>
        public GridState State
        {
            get
            {
                GridState state = Applet.GridStateOf(ID);
                if (state.Columns.Count == 0)
                    state.Columns.AddRange(Controls.OfType<GridColumn>().Select(c => c.Copy()));
                if (KeyColumn != null) state.KeyColumn = KeyColumn;
                if (DataSource != null) state.SourceBind = DataSource;
                return state;
            }
        }

        private bool IsEditable
        {
            get { return State.Columns.Any(c => c.Editable); }
        }

        public Result AddData(DataTable data)
        {
            return State.AddData(data, false);
        }

        public override object GetValue()
        {
            return State;
        }

        /// <summary>The rows ticked in the page become the selection; typed cells the added and changed rows.</summary>
        public override void ReadPosted(NameValueCollection form)
        {
            if (Applet == null) return;
            GridState state = State;
            state.SelectedKeys.Clear();
            foreach (string text in form.GetValues(ID + "$sel") ?? new string[0])
            {
                object key = state.FindKey(text);
                if (key != null) state.SelectedKeys.Add(key);
            }
            state.DeletedKeys.Clear();
            state.AcceptEdits();
            if (!IsEditable) return;
            List<GridColumn> editable = state.Columns.Where(c => c.Editable).ToList();
            var added = editable.ToDictionary(c => c.ID, c => (object)form[ID + "$new$" + c.ID]);
            if (added.Values.Any(v => !string.IsNullOrEmpty(v as string)))
                state.AddedRows.Add(new GridState.GridRow(state, null, added));
            foreach (DataRow row in state.Data.Rows)
            {
                string key = Format(state.RowKey(row));
                var values = state.Columns.ToDictionary(c => c.ID, c => row.Table.Columns.Contains(state.DataColumnOf(c.ID)) ? row[state.DataColumnOf(c.ID)] : null);
                bool changed = false;
                foreach (GridColumn column in editable)
                {
                    string posted = form[ID + "$" + key + "$" + column.ID];
                    if (posted == null || posted == Format(values[column.ID])) continue;
                    values[column.ID] = posted;
                    changed = true;
                }
                if (changed)
                    state.UpdatedRows.Add(new GridState.GridRow(state, state.RowKey(row), values));
            }
        }

        /// <summary>Sorts ("sort:field") or pages ("page:n") the rows of a pager.</summary>
        internal Result Turn(string argument)
        {
            var pager = State.DataSource as Welririx.Core.Data.Paging.DataViewPager;
            if (pager == null) return Result.Success;
            try
            {
                if (argument.StartsWith("sort:")) pager.Sort(argument.Substring(5));
                else pager.LoadPage(Math.Max(0, int.Parse(argument.Substring(5))), pager.MaxRecords);
                return Result.Success;
            }
            catch (ResultException ex)
            {
                return ex.Result;
            }
        }

        /// <summary>
        /// A row button posts "sel:key", "del:key", "edit:key" or "zoom:key:column"; the edit
        /// handler gets the row's key, the zoom rule the cell's value.
        /// </summary>
        public override object PrepareEvent(string argument)
        {
            GridState state = State;
            if (argument.StartsWith("edit:")) return state.FindKey(argument.Substring(5));
            if (argument.StartsWith("zoom:"))
            {
                string[] parts = argument.Split(':');
                DataRow row = state.FindRow(state.FindKey(parts[1]));
                return row == null ? null : new GridState.GridRow(state, row).Cells[parts[2]].Value;
            }
            if (argument.Length < 4) return null;
            object key = state.FindKey(argument.Substring(4));
            if (key == null) return null;
            if (argument.StartsWith("del:")) state.DeletedKeys.Add(key);
            if (argument.StartsWith("sel:"))
            {
                state.SelectedKeys.Clear();
                state.SelectedKeys.Add(key);
            }
            return null;
        }

        protected override void Render(HtmlTextWriter writer)
        {
            if (!IsShown) return;
            GridState state = State;
            state.Fill(Applet);
            List<GridColumn> columns = state.Columns;
            bool editable = IsEditable;
            writer.Write("<div class=\"wx-grid\" id=\"{0}\"><div class=\"wx-title\">{1}</div>", ID, HttpUtility.HtmlEncode(Title));
            writer.Write("<script>document.getElementById('{0}').setTitle = function (t) {{ this.firstChild.textContent = t; }};</script>", ID);
            if (!string.IsNullOrEmpty(AddHandler) && CanAdd)
                writer.Write("<button type=\"submit\" name=\"__event\" value=\"{0}|{1}|\">Add</button>", ID, AddHandler);
            if (!string.IsNullOrEmpty(NewHandler) && CanAdd)
                writer.Write("<button type=\"submit\" name=\"__event\" value=\"{0}|{1}|\">New</button>", ID, NewHandler);
            if (editable && (CanAdd || CanEdit))
                writer.Write("<button type=\"submit\" name=\"__event\" value=\"{0}|{1}|\">Save rows</button>", ID, UpdateHandler ?? "__save");
            foreach (var message in Applet.ValidationMessages.Where(m => m.Key == ID || m.Key.StartsWith(ID + "!")))
                writer.Write(" <span class=\"wx-message\">{0}</span>", HttpUtility.HtmlEncode(message.Value));
            var pager = state.DataSource as Welririx.Core.Data.Paging.DataViewPager;
            if (pager != null)
                writer.Write("<div class=\"wx-pager\">{0} rows <button type=\"submit\" name=\"__event\" value=\"{1}|__page|page:{2}\"{3}>&lt;</button>"
                    + " page {4} <button type=\"submit\" name=\"__event\" value=\"{1}|__page|page:{5}\"{6}>&gt;</button></div>",
                    pager.RecordCount, ID, pager.PageIndex - 1, pager.PageIndex > 0 ? "" : " disabled", pager.PageIndex + 1,
                    pager.PageIndex + 1, (pager.PageIndex + 1) * pager.MaxRecords < pager.RecordCount ? "" : " disabled");
            writer.Write("<table><tr><th></th>");
            foreach (GridColumn column in columns)
                if (pager != null && column.SortProviderAs != null)
                    writer.Write("<th><button type=\"submit\" class=\"wx-menu\" name=\"__event\" value=\"{0}|__sort|sort:{1}\">{2}</button></th>",
                        ID, HttpUtility.HtmlAttributeEncode(column.SortProviderAs), HttpUtility.HtmlEncode(column.Header ?? column.Bind));
                else
                    writer.Write("<th>{0}</th>", HttpUtility.HtmlEncode(column.Header ?? column.Bind));
            writer.Write("<th></th></tr>");
            foreach (DataRow row in state.Data.Rows)
            {
                string key = Format(state.RowKey(row));
                string keyArg = HttpUtility.HtmlAttributeEncode(key);
                bool selected = state.SelectedKeys.Cast<object>().Any(k => Format(k) == key);
                writer.Write("<tr><td><input type=\"checkbox\" name=\"{0}$sel\" value=\"{1}\"{2}{3}/></td>", ID, keyArg,
                    selected ? " checked" : "", string.IsNullOrEmpty(SelectHandler) ? "" : " onclick=\"wxPost(this, '" + ID + "|" + SelectHandler + "|')\"");
                foreach (GridColumn column in columns)
                {
                    string dataColumn = column.Bind ?? column.ID;
                    string text = row.Table.Columns.Contains(dataColumn) ? Format(row[dataColumn]) : "";
                    bool input = editable && column.Editable && CanEdit;
                    if (input)
                        writer.Write("<td><input name=\"{0}${1}${2}\" value=\"{3}\"/>", ID, keyArg, column.ID, HttpUtility.HtmlAttributeEncode(text));
                    // An editable cell with a zoom rule zooms from a button beside its box.
                    if (!string.IsNullOrEmpty(column.ZoomRule) && text.Length > 0)
                        writer.Write("{5}<button type=\"submit\" class=\"wx-menu\" name=\"__event\" value=\"{0}|{1}|zoom:{2}:{3}\">{4}</button></td>",
                            ID, column.ZoomRule, keyArg, column.ID, HttpUtility.HtmlEncode(input ? "..." : text), input ? "" : "<td>");
                    else if (input)
                        writer.Write("</td>");
                    else
                        writer.Write("<td>{0}</td>", HttpUtility.HtmlEncode(text));
                }
                writer.Write("<td>");
                if (!string.IsNullOrEmpty(SelectHandler))
                    writer.Write("<button type=\"submit\" name=\"__event\" value=\"{0}|{1}|sel:{2}\">Select</button>", ID, SelectHandler, keyArg);
                if (!string.IsNullOrEmpty(EditHandler) && CanEdit)
                    writer.Write("<button type=\"submit\" name=\"__event\" value=\"{0}|{1}|edit:{2}\">Edit</button>", ID, EditHandler, keyArg);
                if ((!string.IsNullOrEmpty(DeleteHandler) || editable) && CanDelete)
                    writer.Write("<button type=\"submit\" name=\"__event\" value=\"{0}|{1}|del:{2}\" onclick=\"return confirm('Delete?')\">Delete</button>",
                        ID, DeleteHandler ?? "__delete", keyArg);
                writer.Write("</td></tr>");
            }
            if (editable && CanAdd)
            {
                writer.Write("<tr><td>+</td>");
                foreach (GridColumn column in columns)
                    writer.Write(column.Editable ? "<td><input name=\"{0}$new${1}\"/></td>" : "<td></td>", ID, column.ID);
                writer.Write("<td></td></tr>");
            }
            writer.Write("</table></div>");
        }
    }
}
