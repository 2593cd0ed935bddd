// Part of the replacement of the platform, written from its callers.
using System.Collections.Specialized;
using System.Web;
using System.Web.UI;

namespace Welririx.UI.Web.Controls
{
    /// <summary>
    /// A place in a page whose user control the applet swaps with SwapView.
    /// </summary>
    public class UserControlContainer : WxControl
    {
        /// <summary>The moniker of a contained applet the page embeds in this container.</summary>
        public string Applet { get; set; }

        /// <summary>The contained child applet this container shows, if any.</summary>
        public VisualApplet HostedApplet
        {
            get
            {
                var page = Page as Page;
                VisualApplet hosted;
                return page != null && page.Applet != null && page.Applet.HostedApplets.TryGetValue(ID, out hosted) ? hosted : null;
            }
        }

        /// <summary>Shows the user control at the url in place of the one before.</summary>
        public void Show(string url)
        {
            Controls.Clear();
            if (!string.IsNullOrEmpty(url))
                Controls.Add(Page.LoadControl(url));
        }

        public override void ReadPosted(NameValueCollection form)
        {
        }

        protected override void Render(HtmlTextWriter writer)
        {
            writer.Write("<div id=\"{0}\" class=\"wx-container\">", ID);
            RenderChildren(writer);
            writer.Write("</div>");
        }
    }

    /// <summary>A framed group of controls with a caption.</summary>
    public class GroupBox : WxControl
    {
        public string Text { get; set; }

        public override void ReadPosted(NameValueCollection form)
        {
        }

        protected override void Render(HtmlTextWriter writer)
        {
            if (!IsShown) return;
            writer.Write("<fieldset id=\"{0}\" class=\"wx-group\"><legend>{1}</legend>", ID, HttpUtility.HtmlEncode(Text));
            RenderChildren(writer);
            writer.Write("</fieldset>");
        }
    }

    /// <summary>An area of controls.</summary>
    public class GroupArea : GroupBox
    {
    }

    /// <summary>Lays its two halves side by side.</summary>
    public class Splitter : WxControl
    {
        public override void ReadPosted(NameValueCollection form)
        {
        }

        protected override void Render(HtmlTextWriter writer)
        {
            writer.Write("<div id=\"{0}\" class=\"wx-splitter\">", ID);
            RenderChildren(writer);
            writer.Write("</div>");
        }
    }
}

namespace Welririx.UI.Web.Controls
{
    /// <summary>The layout around a search screen's criteria and result grid.</summary>
    public class SearchGridLayout : GroupBox
    {
    }
}
