// Part of the replacement of the platform, written from its callers.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Welririx.Core;
using Welririx.Core.Data;

namespace Welririx.Core.Data.Paging
{
    public enum OrderByDirection
    {
        Ascending,
        Descending
    }

    /// <summary>A column a pager sorts by.</summary>
    public class SortItem
    {
        public SortItem(string field, OrderByDirection direction)
        {
            Field = field;
            Direction = direction;
        }

        public string Field { get; private set; }
        public OrderByDirection Direction { get; private set; }
    }

    public class PagerEventArgs : EventArgs
    {
        public PagerEventArgs(int pageIndex)
        {
            PageIndex = pageIndex;
        }

        public int PageIndex { get; private set; }
    }

    /// <summary>
    /// Pages of rows of a query, one page at a time, in a sort order the user can change.
    /// </summary>
    public abstract class DataViewPager
    {
        private readonly DataTable m_Table = new DataTable();

        protected DataViewPager(string orderBy, DataProvider provider)
        {
            Provider = provider;
            OrderBy = orderBy;
            CurrentSort = ParseSort(orderBy);
            MaxRecords = 25;
        }

        public DataProvider Provider { get; private set; }

        /// <summary>The rows of the page loaded last; the same table from page to page.</summary>
        public DataTable Table
        {
            get { return m_Table; }
        }

        public string OrderBy { get; set; }
        public SortItem[] CurrentSort { get; private set; }
        public int MaxRecords { get; set; }
        public int PageIndex { get; private set; }
        public int RecordCount { get; protected set; }

        public event EventHandler<PagerEventArgs> BeforePage;
        public event EventHandler<PagerEventArgs> AfterPage;

        /// <summary>Sorts by a column (again: the other way round) and shows the first page.</summary>
        public int Sort(string field)
        {
            OrderByDirection direction = CurrentSort.Length > 0 && CurrentSort[0].Field == field && CurrentSort[0].Direction == OrderByDirection.Ascending
                ? OrderByDirection.Descending : OrderByDirection.Ascending;
            CurrentSort = new[] { new SortItem(field, direction) };
            OrderBy = field + (direction == OrderByDirection.Ascending ? " ASC" : " DESC");
            return LoadPage(0, MaxRecords);
        }

        /// <summary>Loads a page of rows into the table; returns the number of rows of the whole query.</summary>
        public int LoadPage(int pageIndex, int count)
        {
            if (BeforePage != null) BeforePage(this, new PagerEventArgs(pageIndex));
            DataTable rows = Fetch(pageIndex * count, count);
            m_Table.Rows.Clear();
            foreach (DataColumn column in rows.Columns)
                if (!m_Table.Columns.Contains(column.ColumnName)) m_Table.Columns.Add(column.ColumnName, column.DataType);
            foreach (DataRow row in rows.Rows)
                m_Table.Rows.Add(rows.Columns.Cast<DataColumn>().Aggregate(m_Table.NewRow(), (r, c) => { r[c.ColumnName] = row[c]; return r; }));
            PageIndex = pageIndex;
            if (AfterPage != null) AfterPage(this, new PagerEventArgs(pageIndex));
            return RecordCount;
        }

        protected abstract DataTable Fetch(int offset, int count);

        private static SortItem[] ParseSort(string orderBy)
        {
            string[] parts = (orderBy ?? "").Trim().Split(' ');
            if (parts[0].Length == 0) return new SortItem[0];
            return new[] { new SortItem(parts[0], parts.Length > 1 && parts[1].ToUpper() == "DESC" ? OrderByDirection.Descending : OrderByDirection.Ascending) };
        }
    }

    /// <summary>Pages over a query written out in full (a union of selects), with its parameters.</summary>
    public class FreeFormPager : DataViewPager
    {
        public FreeFormPager(string union, string orderBy, DataProvider provider)
            : base(orderBy, provider)
        {
            Union = union ?? "";
            Params = new List<DBParameter>();
        }

        public string Union { get; private set; }
        public List<DBParameter> Params { get; private set; }

        public DataTable DataTable
        {
            get { return Table; }
        }

        protected override DataTable Fetch(int offset, int count)
        {
            DataSet ds;
            Result result = DataServices.ExecSQL(Provider, "SELECT COUNT(*) FROM (" + Union + ") U", Params, out ds);
            if (!result.IsSuccess) throw new ResultException(result);
            RecordCount = Convert.ToInt32(ds.Tables[0].Rows[0][0]);
            string order = string.IsNullOrWhiteSpace(OrderBy) ? "" : " ORDER BY " + OrderBy;
            result = DataServices.ExecSQL(Provider, "SELECT * FROM (" + Union + ") U" + order + " LIMIT " + count + " OFFSET " + offset, Params, out ds);
            if (!result.IsSuccess) throw new ResultException(result);
            return ds.Tables[0];
        }
    }
}
