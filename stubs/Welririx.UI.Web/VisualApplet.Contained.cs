// Part of the replacement of the platform, written from its callers.
using Welririx.Core;

namespace Welririx.UI.Web
{
    public abstract partial class VisualApplet
    {
        /// <summary>Runs InitialLoad(id) on the first showing of a view inside the page (a tab's).</summary>
        public Result RunInitialLoad(string id)
        {
            return InitialLoad(id);
        }

        /// <summary>Sets an attribute of the control whose id contains the given part.</summary>
        public Result SetControlAttributeContaining(string idPart, string attribute, object value)
        {
            return SetControlAttribute(FindControlId(idPart) ?? idPart, attribute, value);
        }
    }
}
