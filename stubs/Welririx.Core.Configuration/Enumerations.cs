// Part of the replacement of the platform, written from its callers.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using System.Text;

namespace Welririx.Core.Configuration
{
    /// <summary>
    /// Marks an enumeration whose values are character codes (Confirmed = 'C'): the database
    /// stores such a value as one character of text, not as its number.
    /// </summary>
    [AttributeUsage(AttributeTargets.Enum)]
    public sealed class CharacterCodedAttribute : Attribute
    {
    }

    /// <summary>
    /// The enumerations the application shows to users: one EnumerationUtil each.
    /// </summary>
    public class EnumerationsConfig
    {
        private readonly ConcurrentDictionary<Type, EnumerationUtil> m_Utils = new ConcurrentDictionary<Type, EnumerationUtil>();

        /// <summary>The helper of an enumeration type; throws for a type that is no enumeration.</summary>
        public EnumerationUtil GetEnumerationUtil(Type enumType)
        {
            if (enumType == null || !enumType.IsEnum)
                throw new ArgumentException((enumType == null ? "null" : enumType.FullName) + " is no enumeration.");
            return m_Utils.GetOrAdd(enumType, t => new EnumerationUtil(t));
        }
    }

    /// <summary>
    /// Texts of the values of one enumeration.
    /// </summary>
    public class EnumerationUtil
    {
        internal EnumerationUtil(Type enumType)
        {
            EnumerationType = enumType;
        }

        public Type EnumerationType { get; private set; }

        /// <summary>
        /// The text a user sees for a value (the enumeration's value, its number, its character
        /// code or its name): the localized string under the member's name when there is one
        /// ("CdrPayment" gives "CDR Payment"), else the name in words ("BusinessLicense" gives
        /// "Business License", "CDRUseApplication" "CDR Use Application"). Null, DBNull and a
        /// value the enumeration does not name give "".
        /// </summary>
        public string GetDisplayText(object value)
        {
            object member = ToMember(value);
            if (member == null)
                return "";
            string name = member.ToString();
            string text = null;
            if (ServerApplication.Strings.LoadLocalString(ref text, name).IsSuccess && !string.IsNullOrEmpty(text))
                return text;
            return Words(name);
        }

        private object ToMember(object value)
        {
            if (value == null || value is DBNull)
                return null;
            try
            {
                object member;
                string text = value as string;
                if (text != null)
                {
                    text = text.Trim();
                    long number;
                    if (text.Length == 0)
                        return null;
                    if (long.TryParse(text, out number))
                        member = Enum.ToObject(EnumerationType, number);
                    else
                        member = Enum.Parse(EnumerationType, text, true);
                }
                else
                    member = Enum.ToObject(EnumerationType, Convert.ToInt64(value));
                return Enum.IsDefined(EnumerationType, member) ? member : null;
            }
            catch (Exception ex) when (ex is ArgumentException || ex is InvalidCastException || ex is FormatException || ex is OverflowException)
            {
                return null;
            }
        }

        /// <summary>A member name as words: a space before each word and number; "Cdr" is written CDR.</summary>
        private static string Words(string name)
        {
            StringBuilder text = new StringBuilder();
            for (int i = 0; i < name.Length; i++)
            {
                char c = name[i];
                if (i > 0 && c != '_' && name[i - 1] != '_')
                {
                    char before = name[i - 1];
                    bool next = i + 1 < name.Length && char.IsLower(name[i + 1]);
                    if ((char.IsUpper(c) && (char.IsLower(before) || char.IsDigit(before) || (char.IsUpper(before) && next))) ||
                        (char.IsDigit(c) && char.IsLetter(before)))
                        text.Append(' ');
                }
                text.Append(c == '_' ? ' ' : c);
            }
            return string.Join(" ", text.ToString().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(w => w == "Cdr" ? "CDR" : w));
        }

        /// <summary>
        /// The enumeration a drop-down's values belong to, and whether it is character-coded
        /// ([CharacterCoded]). valTypeName is the enumeration's type name, full
        /// ("Welririx.Resources.EscrowTransactionType") or short ("EscrowTransactionType"); a short
        /// name is looked up in the namespace tableQualifier names ("Resources" or
        /// "Welririx.Resources"), then among all enumerations of the application. Fails when no
        /// enumeration or more than one fits.
        /// </summary>
        public static Result GetEnumerationTypeInfo(string valTypeName, string tableQualifier, out Type dataType, out bool isChar)
        {
            dataType = null;
            isChar = false;
            string name = (valTypeName ?? "").Trim();
            if (name.Length == 0)
                return Result.Fail("No enumeration named.");
            string qualifier = (tableQualifier ?? "").Trim();
            Type[] enums = Enumerations();
            string[] fullNames = qualifier.Length == 0 ? new[] { name }
                : new[] { name, qualifier + "." + name, "Welririx." + qualifier + "." + name };
            dataType = fullNames.Select(n => enums.FirstOrDefault(t => t.FullName == n)).FirstOrDefault(t => t != null);
            if (dataType == null)
            {
                Type[] byName = enums.Where(t => t.Name == name).ToArray();
                if (byName.Length != 1)
                    return Result.Fail(byName.Length == 0 ? "No enumeration " + name + "." : "More than one enumeration " + name + ".");
                dataType = byName[0];
            }
            isChar = dataType.IsDefined(typeof(CharacterCodedAttribute), false);
            return Result.Success;
        }

        private static Type[] Enumerations()
        {
            return AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => !a.IsDynamic && a.GetName().Name.StartsWith("Welririx", StringComparison.OrdinalIgnoreCase))
                .SelectMany(a =>
                {
                    try { return a.GetTypes(); }
                    catch (ReflectionTypeLoadException ex) { return ex.Types.Where(t => t != null).ToArray(); }
                })
                .Where(t => t.IsEnum && t.FullName != null && t.FullName.StartsWith("Welririx.", StringComparison.Ordinal))
                .ToArray();
        }
    }
}
