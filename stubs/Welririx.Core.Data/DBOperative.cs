// Part of the replacement of the platform, written from its callers.
using System.Collections;
using System.Collections.Generic;

namespace Welririx.Core.Data
{
    /// <summary>
    /// One search criterion.
    /// </summary>
    public abstract class DBOperative
    {
        public abstract object Value { get; }
    }

    /// <summary>
    /// Compares the column a path names with a value. The path starts at a table of the family
    /// and may step through references: "BillType.ExpireDate",
    /// "BillTypeLineItemSetup.BillType.BillType".
    /// </summary>
    public class IDOperativeByCommonID : DBOperative
    {
        private readonly object m_Value;

        public IDOperativeByCommonID(string family, string commonIdPath, ComparisonOperator op, object value)
        {
            Family = family;
            CommonId = commonIdPath;
            Operator = op;
            m_Value = value;
        }

        public string Family { get; private set; }
        /// <summary>The path: "Table.Prop" or "Table.Ref.Prop".</summary>
        public string CommonId { get; private set; }
        public ComparisonOperator Operator { get; private set; }

        public override object Value
        {
            get { return m_Value; }
        }
    }

    /// <summary>
    /// A bracketed group: its items are joined with Inner, and the group is joined to the criterion
    /// before it with Outer (None means And). The items are copied, so the caller may clear and
    /// reuse its collection.
    /// </summary>
    public class IDOpNestCollection : DBOperative
    {
        public IDOpNestCollection(DBOperativeCollection items, Concatinator inner, Concatinator outer)
        {
            Items = new DBOperativeCollection();
            if (items != null)
                foreach (DBOperative item in items)
                    Items.Add(item);
            Inner = inner;
            Outer = outer;
        }

        public DBOperativeCollection Items { get; private set; }
        public Concatinator Inner { get; private set; }
        public Concatinator Outer { get; private set; }

        public override object Value
        {
            get { return null; }
        }
    }

    /// <summary>
    /// Search criteria; the items are joined with And (a nested group with its own Outer).
    /// </summary>
    public class DBOperativeCollection : IEnumerable<DBOperative>
    {
        private readonly List<DBOperative> m_Items = new List<DBOperative>();

        public int Count
        {
            get { return m_Items.Count; }
        }

        public DBOperative this[int index]
        {
            get { return m_Items[index]; }
        }

        public void Add(DBOperative item)
        {
            m_Items.Add(item);
        }

        public void RemoveAt(int index)
        {
            m_Items.RemoveAt(index);
        }

        public void Clear()
        {
            m_Items.Clear();
        }

        public IEnumerator<DBOperative> GetEnumerator()
        {
            return m_Items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
