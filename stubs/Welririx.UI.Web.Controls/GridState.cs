// Part of the replacement of the platform, written from its callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Welririx.Core;
using Welririx.Core.Business;

namespace Welririx.UI.Web.Controls
{
    /// <summary>
    /// The value of a grid: its columns and rows, key column, the rows the user selected,
    /// added, changed or deleted. Keys are the key column's values as the rows hold them.
    /// </summary>
    public class GridState
    {
        public GridState(string gridId)
        {
            GridID = gridId;
            Data = new DataTable();
            Columns = new GridColumnList();
            SelectedKeys = new ArrayList();
            DeletedKeys = new ArrayList();
            AddedRows = new List<GridRow>();
            UpdatedRows = new List<GridRow>();
            RowComponents = new Dictionary<string, IComponent>();
            GridCommand = new GridCommand(this);
        }

        public string GridID { get; private set; }
        public string ID { get { return GridID; } }
        public DataTable Data { get; private set; }
        public string KeyColumn { get; set; }

        /// <summary>A bind path to the component collection the rows come from, if any.</summary>
        public string SourceBind { get; set; }

        /// <summary>What the rows were loaded from: a table or a pager over a query.</summary>
        public object DataSource { get; set; }

        /// <summary>The index of the column the rows are sorted by, and the direction.</summary>
        public int SortColumn { get; set; }

        private bool m_SortAscending = true;

        public bool SortAscending
        {
            get { return m_SortAscending; }
            set { m_SortAscending = value; }
        }

        /// <summary>Shows the page of rows a pager loaded; later pages and sorts go through it.</summary>
        public Result AddData(Welririx.Core.Data.Paging.DataViewPager pager)
        {
            DataSource = pager;
            Data = pager.Table;
            SelectedKeys.Clear();
            DeletedKeys.Clear();
            return Result.Success;
        }

        /// <summary>The grid's columns: id and Bind (a data column, or a property of a row's component).</summary>
        public GridColumnList Columns { get; private set; }
        public ArrayList SelectedKeys { get; private set; }
        public ArrayList DeletedKeys { get; private set; }
        public List<GridRow> AddedRows { get; private set; }
        public List<GridRow> UpdatedRows { get; private set; }
        public GridCommand GridCommand { get; private set; }

        /// <summary>The key column.</summary>
        public GridColumn PrimaryColumn
        {
            get { return Columns.FirstOrDefault(c => c.Bind == KeyColumn) ?? Columns.FirstOrDefault(); }
        }

        /// <summary>The component behind each row of a data source, by key text.</summary>
        public Dictionary<string, IComponent> RowComponents { get; private set; }

        public object SelectedKey
        {
            get { return SelectedKeys.Count > 0 ? SelectedKeys[0] : null; }
        }

        /// <summary>The position of the column with the id; -1 when there is none (or an exception when required).</summary>
        public int GetColumnIndex(string columnId, bool required)
        {
            int index = Columns.FindIndex(c => c.ID == columnId);
            if (index < 0 && required)
                throw new ArgumentException("The grid " + ID + " has no column " + columnId + ".");
            return index;
        }

        /// <summary>Selects the row with the key, alone when exclusive.</summary>
        public Result SelectRowByKey(object key, bool exclusive)
        {
            if (exclusive) SelectedKeys.Clear();
            SelectedKeys.Add(key);
            return Result.Success;
        }

        public GridRowList SelectedRows
        {
            get
            {
                var rows = new GridRowList(this);
                rows.AddRange(SelectedKeys.Cast<object>().Select(FindRow).Where(r => r != null).Select(r => new GridRow(this, r)));
                return rows;
            }
        }

        /// <summary>Rebuilds the rows from the data source's components.</summary>
        public void Fill(VisualApplet applet)
        {
            if (string.IsNullOrEmpty(SourceBind)) return;
            var rows = applet.GetComponentProperty(SourceBind) as IEnumerable;
            var data = new DataTable();
            var binds = Columns.Select(c => c.Bind).Concat(new[] { KeyColumn }).Where(b => b != null).Distinct().ToList();
            foreach (string bind in binds)
                data.Columns.Add(bind, typeof(object));
            RowComponents.Clear();
            if (rows != null)
                foreach (IComponent component in rows.OfType<IComponent>())
                {
                    DataRow row = data.Rows.Add(binds.Select(b => ValueAt(component, b)).ToArray());
                    RowComponents[Convert.ToString(RowKey(row))] = component;
                }
            object[] selected = SelectedKeys.ToArray();
            Data = data;
            SelectedKeys.Clear();
            SelectedKeys.AddRange(selected);
        }

        /// <summary>A row component's value at a bind path; empty when the path does not fit it.</summary>
        private static object ValueAt(IComponent component, string bind)
        {
            try
            {
                return component.GetProperty(bind) ?? DBNull.Value;
            }
            catch (ArgumentException)
            {
                return DBNull.Value;
            }
        }

        /// <summary>Replaces the rows, or appends to them.</summary>
        public Result AddData(DataTable data, bool append)
        {
            if (!append || Data.Columns.Count == 0)
            {
                Data = data.Copy();
                SelectedKeys.Clear();
            }
            else
                Data.Merge(data, false, MissingSchemaAction.Add);
            DeletedKeys.Clear();
            return Result.Success;
        }

        public Result AddData(DataTable data)
        {
            return AddData(data, false);
        }

        /// <summary>Asks the grid to show its rows anew; a grid with a data source rebuilds them.</summary>
        public Result Refresh(bool clearSelection)
        {
            if (clearSelection) SelectedKeys.Clear();
            return Result.Success;
        }

        public Result ClearSelections()
        {
            SelectedKeys.Clear();
            return Result.Success;
        }

        /// <summary>The added and changed rows are taken as saved.</summary>
        public Result AcceptEdits()
        {
            // New lists, so a handler may accept while it walks the rows.
            AddedRows = new List<GridRow>();
            UpdatedRows = new List<GridRow>();
            return Result.Success;
        }

        /// <summary>Removes the rows whose keys are in DeletedKeys.</summary>
        public void DropDeletedRows()
        {
            foreach (object key in DeletedKeys)
            {
                DataRow row = FindRow(key);
                if (row != null) Data.Rows.Remove(row);
            }
            DeletedKeys.Clear();
        }

        /// <summary>The key of the row whose key reads as the given text.</summary>
        public object FindKey(string text)
        {
            DataRow row = Data.Rows.Cast<DataRow>().FirstOrDefault(r => Convert.ToString(RowKey(r)) == text);
            return row == null ? null : RowKey(row);
        }

        internal DataRow FindRow(object key)
        {
            return Data.Rows.Cast<DataRow>().FirstOrDefault(r => Equals(RowKey(r), key) || Convert.ToString(RowKey(r)) == Convert.ToString(key));
        }

        public object RowKey(DataRow row)
        {
            string column = KeyColumn != null && row.Table.Columns.Contains(KeyColumn) ? KeyColumn : row.Table.Columns[0].ColumnName;
            return row[column];
        }

        /// <summary>The data column of a grid column: its Bind, or the id itself.</summary>
        internal string DataColumnOf(string columnId)
        {
            GridColumn column = Columns[columnId];
            return column != null && column.Bind != null ? column.Bind : columnId;
        }

        /// <summary>A grid's columns, by position or by id (null when there is none).</summary>
        public class GridColumnList : List<GridColumn>
        {
            public GridColumn this[string columnId]
            {
                get { return Find(c => c.ID == columnId); }
            }

            public new GridColumn this[int index]
            {
                get { return index >= 0 && index < Count ? base[index] : null; }
            }

            /// <summary>The column of an index or an id.</summary>
            public GridColumn this[object column]
            {
                get { return column is int ? this[(int)column] : this[Convert.ToString(column)]; }
            }
        }

        /// <summary>The selected rows; clearing them clears the selection.</summary>
        public class GridRowList : List<GridRow>
        {
            private readonly GridState m_State;

            internal GridRowList(GridState state)
            {
                m_State = state;
            }

            public new void Clear()
            {
                base.Clear();
                m_State.SelectedKeys.Clear();
            }
        }

        /// <summary>One row of the grid: a shown row, or one the user added or changed.</summary>
        public class GridRow
        {
            internal GridRow(GridState state, DataRow row)
            {
                Row = row;
                Key = state.RowKey(row);
                Cells = new GridCellCollection(state, id => row.Table.Columns.Contains(state.DataColumnOf(id)) ? row[state.DataColumnOf(id)] : null);
            }

            /// <summary>An added (key null) or changed row; an added row's cells are those the user filled.</summary>
            internal GridRow(GridState state, object key, IDictionary<string, object> values)
            {
                Key = key;
                Cells = new GridCellCollection(state, id => id != null && values.ContainsKey(id) ? values[id] : null,
                    key == null ? values.Where(v => !string.IsNullOrEmpty(Convert.ToString(v.Value))).Select(v => v.Key).ToList() : null);
            }

            public DataRow Row { get; private set; }
            public object Key { get; private set; }
            public GridCellCollection Cells { get; private set; }
        }

        /// <summary>The cells of a row, by column id.</summary>
        public class GridCellCollection : IEnumerable
        {
            private readonly GridState m_State;
            private readonly Func<string, object> m_Value;
            private readonly List<string> m_Filled;

            internal GridCellCollection(GridState state, Func<string, object> value, List<string> filled = null)
            {
                m_State = state;
                m_Value = value;
                m_Filled = filled;
            }

            public GridCell GetByInternalColumnID(string columnId)
            {
                return this[columnId];
            }

            public GridCell this[string columnId]
            {
                get
                {
                    GridColumn column = m_State.Columns[columnId]
                        ?? new GridColumn { ID = columnId, Bind = columnId };
                    return new GridCell(column, m_Value(columnId));
                }
            }

            public IEnumerator GetEnumerator()
            {
                IEnumerable<string> ids = m_Filled ?? (m_State.Columns.Count > 0 ? m_State.Columns.Select(c => c.ID)
                    : m_State.Data.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
                return ids.Select(id => this[id]).GetEnumerator();
            }
        }

        /// <summary>One cell: its column and value.</summary>
        public class GridCell
        {
            internal GridCell(GridColumn column, object value)
            {
                Column = column;
                Value = value is DBNull ? null : value;
            }

            public GridColumn Column { get; private set; }
            public object Value { get; private set; }
        }
    }

    /// <summary>Row commands on a grid's state.</summary>
    public class GridCommand
    {
        private readonly GridState m_State;

        internal GridCommand(GridState state)
        {
            m_State = state;
        }

        public bool ClearFirst { get; set; }

        public Result AppendRows(DataTable rows)
        {
            return m_State.AddData(rows, !ClearFirst);
        }
    }
}
