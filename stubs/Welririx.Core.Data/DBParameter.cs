// Part of the replacement of the platform, written from its callers.
namespace Welririx.Core.Data
{
    /// <summary>
    /// A named value for a parameter marker in SQL text; the name may be given with or without
    /// its leading "@" or ":".
    /// </summary>
    public class DBParameter
    {
        public DBParameter(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; set; }
        public object Value { get; set; }
    }
}
