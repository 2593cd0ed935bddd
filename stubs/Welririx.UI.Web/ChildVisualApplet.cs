// Part of the replacement of the platform, written from its callers.
using Welririx.Core;

namespace Welririx.UI.Web
{
    /// <summary>
    /// An applet opened by another applet, mostly as a modal window; on closing it hands its
    /// values back to the parent.
    /// </summary>
    public abstract class ChildVisualApplet : VisualApplet
    {
        /// <summary>Opens the view for a record; without an override, as InitView() does.</summary>
        public virtual Result InitView(object key)
        {
            return InitView();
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
        public virtual Result InitViewEx(object key, string id)
        {
            ContainerKey = key;
            return SetViewPage(PageUrl);
        }

        public virtual Result InitViewEx(object key, Welririx.UI.Web.Controls.UserControlContainer container)
        {
            return InitViewEx(key, container == null ? null : container.ID);
        }

        public virtual Result OnValidate()
        {
            return Result.Success;
        }
    }
}
