// Part of the replacement of the platform, written from its callers.
using System;
using System.Globalization;

namespace Welririx.Core.Business
{
    /// <summary>
    /// Converts values read from the database or posted by forms.
    /// </summary>
    public static class ValueConverter
    {
        /// <summary>
        /// The value as a column of this METADATA DATATYPE stores it; null, DBNull and a blank
        /// string give DBNull. Throws FormatException when the value does not fit.
        /// </summary>
        public static object ToDataType(object value, string dataType)
        {
            if (IsNull(value))
                return DBNull.Value;
            switch (dataType)
            {
                case "int": return (int)To(value, typeof(int));
                case "long": return (long)To(value, typeof(long));
                case "decimal": return (decimal)To(value, typeof(decimal));
                case "bool": return (bool)To(value, typeof(bool));
                case "date": return ((DateTime)To(value, typeof(DateTime))).Date;
                case "datetime": return (DateTime)To(value, typeof(DateTime));
                case "string": return Convert.ToString(value, CultureInfo.InvariantCulture);
                default: return value;
            }
        }

        /// <summary>
        /// The value as T; null and DBNull give default(T).
        /// </summary>
        public static T To<T>(object value)
        {
            object result = To(value, typeof(T));
            return result == null ? default(T) : (T)result;
        }

        /// <summary>
        /// The value as the type (enums from their number or name, Nullable&lt;T&gt; as T, bools
        /// also from Y/N, 1/0, on/off); null and DBNull give null.
        /// </summary>
        public static object To(object value, Type type)
        {
            if (value == null || value is DBNull)
                return null;
            if (type.IsInstanceOfType(value))
                return value;
            Type target = Nullable.GetUnderlyingType(type) ?? type;
            string text = value as string;
            if (text != null)
            {
                text = text.Trim();
                if (text.Length == 0 && target != typeof(string))
                    return null;
            }
            if (target.IsEnum)
            {
                if (text != null && !IsNumber(text))
                    return Enum.Parse(target, text, true);
                return Enum.ToObject(target, Convert.ToInt64(text ?? value, CultureInfo.InvariantCulture));
            }
            if (target == typeof(bool))
            {
                if (text == null)
                    return Convert.ToDecimal(value, CultureInfo.InvariantCulture) != 0;
                switch (text.ToUpperInvariant())
                {
                    case "TRUE": case "Y": case "YES": case "1": case "ON": return true;
                    case "FALSE": case "N": case "NO": case "0": case "OFF": return false;
                }
                throw new FormatException("'" + text + "' is not a yes/no value.");
            }
            if (target == typeof(DateTime) && text != null)
            {
                DateTime date;
                if (DateTime.TryParse(text, CultureInfo.CurrentCulture, DateTimeStyles.None, out date) ||
                    DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                    return date;
                throw new FormatException("'" + text + "' is not a date.");
            }
            if (value is Enum)
                value = Convert.ToInt64(value, CultureInfo.InvariantCulture);
            if (value is bool && target != typeof(string))
                value = (bool)value ? 1 : 0;
            return Convert.ChangeType(text ?? value, target, CultureInfo.InvariantCulture);
        }

        internal static bool IsNull(object value)
        {
            return value == null || value is DBNull || (value is string && ((string)value).Trim().Length == 0);
        }

        private static bool IsNumber(string text)
        {
            long number;
            return long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out number);
        }
    }
}
