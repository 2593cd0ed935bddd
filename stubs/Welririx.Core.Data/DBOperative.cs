// Part of the replacement of the platform, written from its callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;
using Welririx.Core.Business;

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

        /// <summary>The column a path names, as a column to select.</summary>
        public IDOperativeByCommonID(string family, string commonIdPath)
            : this(family, commonIdPath, ComparisonOperator.Equal, null)
        {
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

        /// <summary>Adds another collection's criteria as one group joined with And.</summary>
        public void Add(DBOperativeCollection items)
        {
            Add(new IDOpNestCollection(items, Concatinator.And, Concatinator.And));
        }

        public void Add(DBOperative item)
        {
            m_Items.Add(item);
        }

        /// <summary>
        /// Adds the criteria a predicate on a component interface states:
        /// <c>x =&gt; x.FeeTransactionType == tranType</c> compares the column FeeTransactionType of
        /// the table of the component class implementing T. Comparisons (==, !=, &lt;, &lt;=, &gt;,
        /// &gt;=) of a property (or property path) of x with a value, bare bool properties (x.Flag,
        /// !x.Flag) and &amp;&amp; are understood; the value side is evaluated now, an enum giving
        /// its number. Anything else throws NotSupportedException.
        /// </summary>
        public void Add<T>(Expression<Func<T, bool>> predicate)
        {
            Component component = ComponentFactory.Create(typeof(T), null) as Component;
            if (component == null)
                throw new ArgumentException("No component class implements " + typeof(T) + ".");
            PredicateCriteria.Add(this, component.Table, predicate.Parameters[0], predicate.Body);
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

    /// <summary>
    /// Turns the body of a predicate into IDOperativeByCommonID criteria on a table.
    /// </summary>
    internal static class PredicateCriteria
    {
        public static void Add(DBOperativeCollection criteria, MetaTable table, ParameterExpression x, Expression body)
        {
            string path;
            switch (body.NodeType)
            {
                case ExpressionType.AndAlso:
                    Add(criteria, table, x, ((BinaryExpression)body).Left);
                    Add(criteria, table, x, ((BinaryExpression)body).Right);
                    return;
                case ExpressionType.Not:
                    path = PathOf(((UnaryExpression)body).Operand, x);
                    if (path == null)
                        break;
                    criteria.Add(Criterion(table, path, ComparisonOperator.Equal, false));
                    return;
                case ExpressionType.Equal:
                case ExpressionType.NotEqual:
                case ExpressionType.LessThan:
                case ExpressionType.LessThanOrEqual:
                case ExpressionType.GreaterThan:
                case ExpressionType.GreaterThanOrEqual:
                    BinaryExpression binary = (BinaryExpression)body;
                    bool flipped = false;
                    Expression value = binary.Right;
                    path = PathOf(binary.Left, x);
                    if (path == null)
                    {
                        flipped = true;
                        value = binary.Left;
                        path = PathOf(binary.Right, x);
                    }
                    if (path == null)
                        break;
                    criteria.Add(Criterion(table, path, Operator(body.NodeType, flipped), Evaluate(value, body)));
                    return;
                default:
                    path = body.Type == typeof(bool) ? PathOf(body, x) : null;
                    if (path == null)
                        break;
                    criteria.Add(Criterion(table, path, ComparisonOperator.Equal, true));
                    return;
            }
            throw new NotSupportedException("The criterion " + body + " is not supported.");
        }

        private static IDOperativeByCommonID Criterion(MetaTable table, string path, ComparisonOperator op, object value)
        {
            return new IDOperativeByCommonID(table.Family.Name, table.CommonId + "." + path, op, value);
        }

        /// <summary>
        /// "Prop" or "Ref.Prop" when the expression reads properties of x; else null.
        /// </summary>
        private static string PathOf(Expression expression, ParameterExpression x)
        {
            string path = null;
            expression = StripConvert(expression);
            while (expression is MemberExpression)
            {
                MemberExpression member = (MemberExpression)expression;
                path = path == null ? member.Member.Name : member.Member.Name + "." + path;
                expression = StripConvert(member.Expression);
            }
            return expression == x ? path : null;
        }

        private static Expression StripConvert(Expression expression)
        {
            while (expression != null && (expression.NodeType == ExpressionType.Convert ||
                                          expression.NodeType == ExpressionType.ConvertChecked))
                expression = ((UnaryExpression)expression).Operand;
            return expression;
        }

        /// <summary>
        /// The value of an expression that does not read x; an enum gives its number.
        /// </summary>
        private static object Evaluate(Expression expression, Expression criterion)
        {
            object value;
            Expression inner = StripConvert(expression);
            MemberExpression member = inner as MemberExpression;
            if (inner is ConstantExpression)
                value = ((ConstantExpression)inner).Value;
            else if (member != null && member.Member is FieldInfo && member.Expression is ConstantExpression)
                value = ((FieldInfo)member.Member).GetValue(((ConstantExpression)member.Expression).Value);
            else
            {
                try
                {
                    value = Expression.Lambda(expression).Compile().DynamicInvoke();
                }
                catch (InvalidOperationException ex)
                {
                    throw new NotSupportedException("The criterion " + criterion + " is not supported.", ex);
                }
            }
            return value is Enum ? Convert.ChangeType(value, Enum.GetUnderlyingType(value.GetType())) : value;
        }

        private static ComparisonOperator Operator(ExpressionType type, bool flipped)
        {
            switch (type)
            {
                case ExpressionType.NotEqual: return ComparisonOperator.IsNot;
                case ExpressionType.LessThan: return flipped ? ComparisonOperator.Greater : ComparisonOperator.Less;
                case ExpressionType.LessThanOrEqual: return flipped ? ComparisonOperator.GreaterOrEqual : ComparisonOperator.LessOrEqual;
                case ExpressionType.GreaterThan: return flipped ? ComparisonOperator.Less : ComparisonOperator.Greater;
                case ExpressionType.GreaterThanOrEqual: return flipped ? ComparisonOperator.LessOrEqual : ComparisonOperator.GreaterOrEqual;
                default: return ComparisonOperator.Equal;
            }
        }
    }
}
