// Part of the replacement of the platform, written from its callers.
namespace Welririx.Core.Data
{
    /// <summary>
    /// How a criterion compares a column with its value. Names written in more than one form
    /// share one value; ComparisonOperatorText gives each value its one name and its SQL.
    /// </summary>
    public enum ComparisonOperator
    {
        /// <summary>= value; a null value tests IS NULL.</summary>
        Equal = 0,
        Equals = Equal,
        EqualTo = Equal,
        EqualsTo = Equal,
        /// <summary>&gt; value.</summary>
        Greater = 1,
        GreaterThan = Greater,
        /// <summary>&gt;= value.</summary>
        GreaterOrEqual = 2,
        /// <summary>&lt;= value.</summary>
        LessOrEqual = 3,
        LessThanOrEqual = LessOrEqual,
        LessThanEqualTo = LessOrEqual,
        /// <summary>&lt; value.</summary>
        Less = 4,
        /// <summary>LIKE with the value used as given (no % is added).</summary>
        Like = 5,
        IsLike = Like,
        /// <summary>LIKE value% (the value's own % and _ match literally).</summary>
        StartsWith = 6,
        /// <summary>LIKE %value%.</summary>
        Contains = 7,
        /// <summary>IS NULL; the value is ignored.</summary>
        IsNull = 8,
        /// <summary>&lt;&gt; value; a null value tests IS NOT NULL.</summary>
        IsNot = 9,
        /// <summary>IN (…); the value is an IEnumerable of values.</summary>
        In = 10
    }

    /// <summary>
    /// How criteria are joined: None counts as And.
    /// </summary>
    public enum Concatinator
    {
        None,
        And,
        Or
    }

    /// <summary>
    /// The database product behind a provider.
    /// </summary>
    public enum PlatformVendor
    {
        SQLServer,
        Oracle,
        PostgreSQL
    }

    /// <summary>
    /// Text for a ComparisonOperator. Enum.ToString() of a value that several names share may give
    /// any of them; Name() always gives the first form.
    /// </summary>
    public static class ComparisonOperatorText
    {
        private static readonly string[] m_Names =
        {
            "Equal", "Greater", "GreaterOrEqual", "LessOrEqual", "Less",
            "Like", "StartsWith", "Contains", "IsNull", "IsNot", "In"
        };

        public static string Name(this ComparisonOperator op)
        {
            int i = (int)op;
            return i >= 0 && i < m_Names.Length ? m_Names[i] : i.ToString();
        }
    }
}
