// Part of the replacement of the platform, written from its callers.
using System.Linq;
using System.Reflection;
using Welririx.Core;

namespace Welririx.UI.Web
{
    /// <summary>
    /// An applet opened by another applet, mostly as a modal window; on closing it hands its
    /// values back to the parent.
    /// </summary>
    public abstract class ChildVisualApplet : VisualApplet
    {
        /// <summary>
        /// Hands the values to the parent's callback, or, when the first value names a method of
        /// the parent, calls that method with the rest; then closes the view.
        /// </summary>
        public Result CloseModalView(params object[] returnValues)
        {
            Result result = Result.Success;
            if (returnValues == null) returnValues = new object[0];
            string parentMethod = returnValues.Length > 0 ? returnValues[0] as string : null;
            if (ParentApplet != null && parentMethod != null && HasPublicMethod(ParentApplet, parentMethod))
                result += ParentApplet.InvokeHandler(parentMethod, returnValues.Skip(1).ToArray());
            else if (ParentDelegate != null)
                result += ParentDelegate(returnValues);
            result += CloseView();
            return result;
        }

        /// <summary>
        /// Calls a public method of the parent applet by name.
        /// </summary>
        public Result CallParentDelegate(string methodName, params object[] args)
        {
            if (ParentApplet == null) return Result.Success;
            return ParentApplet.InvokeHandler(methodName, args);
        }

        private static bool HasPublicMethod(object target, string name)
        {
            return target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance).Any(m => m.Name == name);
        }
    }

    /// <summary>
    /// An applet whose view sits inside another applet's page.
    /// </summary>
    public abstract class ContainedVisualApplet : VisualApplet
    {
        /// <summary>The key of the record the host shows.</summary>
        public object ContainerKey { get; private set; }

        /// <summary>
        /// Shows the applet's view inside its host for the record with the given key.
        /// </summary>
        public Result InitViewEx(object key, string id)
        {
            ContainerKey = key;
            return SetViewPage(PageUrl);
        }

        public virtual Result OnValidate()
        {
            return Result.Success;
        }
    }
}
