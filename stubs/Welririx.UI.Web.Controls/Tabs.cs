// Part of the replacement of the platform, written from its callers.
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Web;
using System.Web.UI;
using Welririx.Core;

namespace Welririx.UI.Web.Controls
{
    /// <summary>
    /// Tab pages of which one shows at a time. Choosing a tab calls its Method (rule) the first
    /// time, then the pane's SelectHandler of the tab, if any.
    /// </summary>
    public class TabPane : WxControl
    {
        /// <summary>Only tab pages are children of a pane.</summary>
        protected override void AddParsedSubObject(object obj)
        {
            if (obj is TabPage) base.AddParsedSubObject(obj);
        }

        public string CurrentTab
        {
            get { return Convert.ToString(GetAttribute("current", Controls.OfType<TabPage>().Select(t => t.ID).FirstOrDefault())); }
        }

        /// <summary>The pane's tab pages.</summary>
        public TabPage[] Pages
        {
            get { return Controls.OfType<TabPage>().ToArray(); }
        }

        /// <summary>The tab shown.</summary>
        public TabPage Current
        {
            get { return Pages.FirstOrDefault(t => t.ID == CurrentTab); }
            set { Applet.SetControlAttribute(ID, "current", value.ID); }
        }

        public override void ReadPosted(NameValueCollection form)
        {
        }

        /// <summary>A tab button posts "tab:pageId".</summary>
        public override object PrepareEvent(string argument)
        {
            if (!argument.StartsWith("tab:")) return null;
            string pageId = argument.Substring(4);
            Applet.SetControlAttribute(ID, "current", pageId);
            TabPage page = Controls.OfType<TabPage>().FirstOrDefault(t => t.ID == pageId);
            if (page != null && !string.IsNullOrEmpty(page.Method) && page.ContentUrl == null)
                Applet.InvokeHandler(page.Method, pageId);
            return null;
        }

        protected override void Render(HtmlTextWriter writer)
        {
            if (!IsShown) return;
            string current = CurrentTab;
            writer.Write("<div class=\"wx-tabs\" id=\"{0}\"><div class=\"wx-tabbar\">", ID);
            foreach (TabPage page in Controls.OfType<TabPage>().Where(t => t.Visible))
                writer.Write("<button type=\"submit\" name=\"__event\" value=\"{0}|{1}|tab:{2}\"{3}>{4}</button>", ID,
                    page.SelectHandler, page.ID, page.ID == current ? " class=\"wx-current\"" : "", HttpUtility.HtmlEncode(page.Text ?? page.ID));
            writer.Write("</div>");
            foreach (TabPage page in Controls.OfType<TabPage>().Where(t => t.Visible && t.ID == current))
                page.RenderControl(writer);
            writer.Write("</div>");
        }
    }

    /// <summary>A tab of a tab pane; its content is a user control loaded into it.</summary>
    public class TabPage : WxControl
    {
        public string Text { get; set; }

        /// <summary>The applet whose rule fills the tab.</summary>
        public string Moniker { get; set; }

        /// <summary>The rule that fills the tab.</summary>
        public string Method { get; set; }

        /// <summary>The pane's handler to call when the tab is chosen.</summary>
        public string SelectHandler { get; set; }

        public string AppletId { get; set; }

        public string Title
        {
            get { return Text; }
        }

        public string TabId
        {
            get { return ID; }
        }

        /// <summary>The user control shown in the tab.</summary>
        public string ContentUrl
        {
            get { return GetAttribute("content", null) as string; }
        }

        public override void ReadPosted(NameValueCollection form)
        {
        }

        /// <summary>Shows the user control in the tab, now and on every later showing.</summary>
        public Result LoadContent(string url)
        {
            Applet.SetControlAttribute(ID, "content", url);
            Show(url);
            foreach (WxControl control in Welririx.UI.Web.Controls.Page.WxControls(this))
                control.RegisterDefault();
            // The new view's first showing, with the id of the tab that shows it.
            return Applet.RunInitialLoad(Parent.ID + "_" + ID);
        }

        internal void Show(string url)
        {
            Controls.Clear();
            Controls.Add(Page.LoadControl(url));
        }

        protected override void Render(HtmlTextWriter writer)
        {
            writer.Write("<div id=\"{0}\" class=\"wx-tabpage\">", ID);
            RenderChildren(writer);
            writer.Write("</div>");
        }
    }

    /// <summary>Shows or hides a tab of a tab pane.</summary>
    public class CmdShowTab : Command
    {
        private readonly string m_PageId;
        private readonly bool m_Visible;

        public CmdShowTab(string tabPaneId, string tabPageId, bool visible)
        {
            m_PageId = tabPageId;
            m_Visible = visible;
        }

        public override void Apply(VisualApplet applet)
        {
            applet.SetControlAttribute(m_PageId, "IsVisible", m_Visible);
        }
    }

    /// <summary>Makes a tab the one shown.</summary>
    public class CmdSetCurrentTab : Command
    {
        private readonly string m_PaneId;
        private readonly string m_PageId;

        public CmdSetCurrentTab(string tabPaneId, string tabPageId)
        {
            m_PaneId = tabPaneId;
            m_PageId = tabPageId;
        }

        public override void Apply(VisualApplet applet)
        {
            applet.SetControlAttribute(m_PaneId, "current", m_PageId);
        }
    }

    /// <summary>Adds a choice to a drop-down box.</summary>
    public class CmdAddDropDownSelection : Command
    {
        private readonly string m_BoxId, m_Text, m_Value;

        public CmdAddDropDownSelection(string dropDownId, string text, string value)
        {
            m_BoxId = dropDownId;
            m_Text = text;
            m_Value = value;
        }

        public override void Apply(VisualApplet applet)
        {
            applet.RemovedItems(m_BoxId).Remove(m_Value);
            if (!applet.AddedItems(m_BoxId).Any(i => i[1] == m_Value))
                applet.AddedItems(m_BoxId).Add(new[] { m_Value, m_Value, m_Text });
        }
    }

    /// <summary>Removes the choice with the given text from a drop-down box.</summary>
    public class CmdRemoveDropDownSelection : Command
    {
        private readonly string m_BoxId, m_Text;

        public CmdRemoveDropDownSelection(string dropDownId, string text)
        {
            m_BoxId = dropDownId;
            m_Text = text;
        }

        public override void Apply(VisualApplet applet)
        {
            applet.AddedItems(m_BoxId).RemoveAll(i => i[2] == m_Text);
            applet.RemovedItems(m_BoxId).Add(m_Text);
        }
    }
}
