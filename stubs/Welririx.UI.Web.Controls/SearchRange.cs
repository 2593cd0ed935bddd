// Part of the replacement of the platform, written from its callers.
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Web.UI;

namespace Welririx.UI.Web.Controls
{
    /// <summary>
    /// A from-to pair of boxes of a search screen; its value is the range itself, whose boxes
    /// hold the typed texts.
    /// </summary>
    public class SearchRange : WxControl, ISearchableControl
    {
        public string FromControlOperation { get; set; }
        public string ToControlOperation { get; set; }

        public string SearchPrefix
        {
            get { return ID != null && ID.StartsWith("SearchRange_") ? "" : "SearchRange_"; }
        }

        /// <summary>The from and to boxes.</summary>
        public List<EditBox> Items
        {
            get { return Controls.OfType<EditBox>().ToList(); }
        }

        public string ToDate
        {
            get { return Items.Count > 1 ? Items[1].Text : ""; }
        }

        public override void RegisterDefault()
        {
            Applet.VContext.ControlValues[ID] = this;
        }

        public override void ReadPosted(NameValueCollection form)
        {
            Applet.VContext.ControlValues[ID] = this;
        }

        protected override void Render(HtmlTextWriter writer)
        {
            if (!IsShown) return;
            writer.Write("<span class=\"wx-range\">");
            RenderLabel(writer);
            RenderChildren(writer);
            writer.Write("</span>");
        }
    }
}
