// Part of the replacement of the platform, written from its callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Welririx.Core;

namespace Welririx.UI.Web.Controls
{
    /// <summary>
    /// The value of a grid: its rows, key column, and the rows the user selected or deleted.
    /// Keys are the key column's values as the rows hold them.
    /// </summary>
    public class GridState
    {
        public GridState(string gridId)
        {
            GridID = gridId;
            Data = new DataTable();
            SelectedKeys = new ArrayList();
            DeletedKeys = new ArrayList();
            GridCommand = new GridCommand(this);
        }

        public string GridID { get; private set; }
        public DataTable Data { get; private set; }
        public string KeyColumn { get; set; }
        public ArrayList SelectedKeys { get; private set; }
        public ArrayList DeletedKeys { get; private set; }
        public GridCommand GridCommand { get; private set; }

        public object SelectedKey
        {
            get { return SelectedKeys.Count > 0 ? SelectedKeys[0] : null; }
        }

        public List<GridRow> SelectedRows
        {
            get { return SelectedKeys.Cast<object>().Select(FindRow).Where(r => r != null).Select(r => new GridRow(this, r)).ToList(); }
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

        private DataRow FindRow(object key)
        {
            return Data.Rows.Cast<DataRow>().FirstOrDefault(r => Equals(RowKey(r), key) || Convert.ToString(RowKey(r)) == Convert.ToString(key));
        }

        public object RowKey(DataRow row)
        {
            string column = KeyColumn != null && Data.Columns.Contains(KeyColumn) ? KeyColumn : Data.Columns[0].ColumnName;
            return row[column];
        }

        /// <summary>One row of the grid.</summary>
        public class GridRow
        {
            internal GridRow(GridState state, DataRow row)
            {
                Row = row;
                Cells = new GridCellCollection(row);
            }

            public DataRow Row { get; private set; }
            public GridCellCollection Cells { get; private set; }
        }

        /// <summary>The cells of a row, by column id.</summary>
        public class GridCellCollection : IEnumerable
        {
            private readonly DataRow m_Row;

            internal GridCellCollection(DataRow row)
            {
                m_Row = row;
            }

            public GridCell this[string columnId]
            {
                get { return new GridCell(new GridColumn { ID = columnId, Bind = columnId }, m_Row[columnId]); }
            }

            public IEnumerator GetEnumerator()
            {
                return m_Row.Table.Columns.Cast<DataColumn>().Select(c => this[c.ColumnName]).GetEnumerator();
            }
        }

        /// <summary>One cell: its column and value.</summary>
        public class GridCell
        {
            internal GridCell(GridColumn column, object value)
            {
                Column = column;
                Value = value;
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
