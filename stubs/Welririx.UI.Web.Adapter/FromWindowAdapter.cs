// Part of the replacement of the platform, written from its callers.
using System.Collections.Specialized;
using Welririx.Core;

namespace Welririx.UI.Web.Adapter
{
    /// <summary>
    /// Takes a window's posted values into an applet; the page has already read them into the
    /// controls and their bound components, so only values of no control are left to copy.
    /// </summary>
    public static class FromWindowAdapter
    {
        public static Result PopulateControlValuesAndCompList(VisualApplet applet, NameValueCollection values, bool copyToComponents)
        {
            foreach (string key in values.AllKeys)
                if (key != null && !key.StartsWith("__") && !applet.VContext.ControlValues.ContainsKey(key))
                    applet.VContext.ControlValues[key] = values[key];
            return Result.Success;
        }
    }
}
