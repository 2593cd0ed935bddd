// Part of the replacement of the platform, written from its callers.
using System;
using System.Linq;
using System.Reflection;
using System.Resources;

namespace Welririx.Core
{
    /// <summary>
    /// Localized strings by key, from the resource files compiled into the product.
    /// </summary>
    public class StringTable
    {
        /// <summary>The string, or the key itself when no resource holds it.</summary>
        public string LoadLocalString(string resId)
        {
            return Find(resId) ?? resId;
        }

        /// <summary>Replaces the text when the string is found; fails otherwise.</summary>
        public Result LoadLocalString(ref string text, object owner, string resId)
        {
            return LoadLocalString(ref text, resId);
        }

        public Result LoadLocalString(ref string text, string resId)
        {
            string found = Find(resId);
            if (found == null)
                return new Result(-1L, ResultSeverity.Error, "No string " + resId);
            text = found;
            return Result.Success;
        }

        /// <summary>The string of the namespace's resource files; the product's files are one set.</summary>
        public Result LoadStringFromResourceFile(ref string text, string resId, string resourceNamespace)
        {
            return LoadLocalString(ref text, resId);
        }

        private static string Find(string resId)
        {
            Assembly assembly = typeof(StringTable).Assembly;
            foreach (string name in assembly.GetManifestResourceNames().Where(n => n.EndsWith(".resources")))
            {
                string value = new ResourceManager(name.Substring(0, name.Length - ".resources".Length), assembly).GetString(resId);
                if (value != null) return value;
            }
            return null;
        }
    }
}
