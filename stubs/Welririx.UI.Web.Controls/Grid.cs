// Part of the replacement of the platform, written from its callers.
using System;
using System.Collections;
using System.Collections.Specialized;
using Welririx.Core.Business;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using Welririx.Core;

namespace Welririx.UI.Web.Controls
{
    /// <summary>
    /// A column of a grid: the data column named by Bind, shown under Header.
    /// </summary>
    public class GridColumn : Control
    {
        public string Bind { get; set; }
        public string Header { get; set; }
    }

    /// <summary>
    /// A grid of rows with selection; its value is a GridState. Select, add and delete call
    /// the applet handlers named by SelectHandler, AddHandler and DeleteHandler.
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
        public string DeleteHandler { get; set; }
        public string EditHandler { get; set; }
        public string NewHandler { get; set; }

        /// <summary>
        /// A bind path to a component collection ("FeeTypes", "FeeType.FeeTypeVersions"); the rows
        /// are built from its components, the columns' Bind being their properties.
        /// </summary>
        public string DataSource { get; set; }

        private bool m_CanAdd = true, m_CanEdit = true, m_CanDelete = true;
        public bool CanAdd { get { return Right("CanAdd", m_CanAdd); } set { m_CanAdd = value; KeepRight("CanAdd", value); } }
        public bool CanEdit { get { return Right("CanEdit", m_CanEdit); } set { m_CanEdit = value; KeepRight("CanEdit", value); } }
        public bool CanDelete { get { return Right("CanDelete", m_CanDelete); } set { m_CanDelete = value; KeepRight("CanDelete", value); } }

        private bool Right(string name, bool fallback)
        {
            return Convert.ToBoolean(GetAttribute(name, fallback));
        }

        private void KeepRight(string name, bool value)
        {
            if (Applet != null) Applet.SetControlAttribute(ID, name, value);
        }

        /// <summary>Builds the rows from the data source's components.</summary>
        private void LoadFromDataSource(GridState state)
        {
            var rows = Applet.GetComponentProperty(DataSource) as IEnumerable;
            var data = new DataTable();
            var binds = Controls.OfType<GridColumn>().Select(c => c.Bind).Where(b => b != null)
                .Concat(new[] { KeyColumn }).Where(b => b != null).Distinct().ToList();
            foreach (string bind in binds)
                data.Columns.Add(bind, typeof(object));
            if (rows != null)
                foreach (IComponent component in rows.OfType<IComponent>())
                    data.Rows.Add(binds.Select(b => component.GetProperty(b) ?? DBNull.Value).ToArray());
            object[] selected = state.SelectedKeys.ToArray();
            state.AddData(data, false);
            state.SelectedKeys.AddRange(selected);
        }
        public int AddAccessID { get; set; }
        public int EditAccessID { get; set; }
        public int DeleteAccessID { get; set; }

        /// <summary>The grid's state, kept in the applet's control values.</summary>
        public GridState State
        {
            get
            {
                var state = Applet.VContext.ControlValues[ID] as GridState;
                if (state == null)
                    Applet.VContext.ControlValues[ID] = state = new GridState(ID);
                if (KeyColumn != null)
                    state.KeyColumn = KeyColumn;
                return state;
            }
        }

        public Result AddData(DataTable data)
        {
            return State.AddData(data, false);
        }

        public override object GetValue()
        {
            return State;
        }

        /// <summary>The rows ticked in the page become the selection.</summary>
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
        }

        /// <summary>
        /// A row button posts "sel:key", "del:key" or "edit:key"; the edit handler gets the row's key.
        /// </summary>
        public override object PrepareEvent(string argument)
        {
            GridState state = State;
            if (argument.StartsWith("edit:")) return state.FindKey(argument.Substring(5));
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
            if (!string.IsNullOrEmpty(DataSource))
                LoadFromDataSource(state);
            GridColumn[] columns = Controls.OfType<GridColumn>().ToArray();
            writer.Write("<div class=\"wx-grid\" id=\"{0}\"><div class=\"wx-title\"></div>", ID);
            writer.Write("<script>document.getElementById('{0}').setTitle = function (t) {{ this.firstChild.textContent = t; }};</script>", ID);
            if (!string.IsNullOrEmpty(AddHandler) && CanAdd)
                writer.Write("<button type=\"submit\" name=\"__event\" value=\"{0}|{1}|\">Add</button>", ID, AddHandler);
            if (!string.IsNullOrEmpty(NewHandler) && CanAdd)
                writer.Write("<button type=\"submit\" name=\"__event\" value=\"{0}|{1}|\">New</button>", ID, NewHandler);
            writer.Write("<table><tr><th></th>");
            foreach (GridColumn column in columns)
                writer.Write("<th>{0}</th>", HttpUtility.HtmlEncode(column.Header ?? column.Bind));
            writer.Write("<th></th></tr>");
            foreach (DataRow row in state.Data.Rows)
            {
                string key = Format(state.RowKey(row));
                bool selected = state.SelectedKeys.Cast<object>().Any(k => Format(k) == key);
                writer.Write("<tr><td><input type=\"checkbox\" name=\"{0}$sel\" value=\"{1}\"{2}/></td>",
                    ID, HttpUtility.HtmlAttributeEncode(key), selected ? " checked" : "");
                foreach (GridColumn column in columns)
                    writer.Write("<td>{0}</td>", HttpUtility.HtmlEncode(
                        column.Bind != null && state.Data.Columns.Contains(column.Bind) ? Format(row[column.Bind]) : ""));
                writer.Write("<td>");
                if (!string.IsNullOrEmpty(SelectHandler))
                    writer.Write("<button type=\"submit\" name=\"__event\" value=\"{0}|{1}|sel:{2}\">Select</button>",
                        ID, SelectHandler, HttpUtility.HtmlAttributeEncode(key));
                if (!string.IsNullOrEmpty(EditHandler) && CanEdit)
                    writer.Write("<button type=\"submit\" name=\"__event\" value=\"{0}|{1}|edit:{2}\">Edit</button>",
                        ID, EditHandler, HttpUtility.HtmlAttributeEncode(key));
                if (!string.IsNullOrEmpty(DeleteHandler) && CanDelete)
                    writer.Write("<button type=\"submit\" name=\"__event\" value=\"{0}|{1}|del:{2}\" onclick=\"return confirm('Delete?')\">Delete</button>",
                        ID, DeleteHandler, HttpUtility.HtmlAttributeEncode(key));
                writer.Write("</td></tr>");
            }
            writer.Write("</table></div>");
        }
    }
}
