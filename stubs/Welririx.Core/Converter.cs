// Part of the replacement of the platform, written from its callers.
using System;
using System.Globalization;

namespace Welririx.Core
{
    /// <summary>
    /// Conversions of values that may be null or DBNull.
    /// </summary>
    public static class Converter
    {
        /// <summary>The value as text; null and DBNull give "".</summary>
        public static string CastToString(object value)
        {
            return value == null || value is DBNull ? "" : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        /// <summary>The value as a number; null, DBNull, "" and a text that is not a number give 0.</summary>
        public static int CastToInt(object value)
        {
            int number;
            if (value is string) return int.TryParse((string)value, NumberStyles.Integer, CultureInfo.InvariantCulture, out number) ? number : 0;
            return CastToString(value).Length == 0 ? 0 : Convert.ToInt32(value, CultureInfo.InvariantCulture);
        }

        /// <summary>The value as a long number; null, DBNull, "" and a text that is not a number give 0.</summary>
        public static long CastToLong(object value)
        {
            long number;
            if (value is string) return long.TryParse((string)value, NumberStyles.Integer, CultureInfo.InvariantCulture, out number) ? number : 0;
            return CastToString(value).Length == 0 ? 0 : Convert.ToInt64(value, CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// The values that stand for "nothing" in place of null.
    /// </summary>
    public static class NullDefault
    {
        public const string StringDefault = "";

        /// <summary>A date never set: DateTime.MinValue, what an empty date column reads as.</summary>
        public static readonly DateTime DateTimeDefault = DateTime.MinValue;
    }
}
