// Part of the replacement of the platform, written from its callers.
using System.Collections.Specialized;
using System.Web;
using System.Web.UI;

namespace Welririx.UI.Web.Controls
{
    /// <summary>A text with controls in it, shown or hidden as one.</summary>
    public class TextTemplate : WxControl
    {
        public string Text { get; set; }

        public override void ReadPosted(NameValueCollection form)
        {
        }

        protected override void Render(HtmlTextWriter writer)
        {
            if (!IsShown) return;
            writer.Write("<span id=\"{0}\" class=\"wx-label\">{1} ", ID, HttpUtility.HtmlEncode(Text));
            RenderChildren(writer);
            writer.Write("</span>");
        }
    }

    /// <summary>Folds a group box up or open.</summary>
    public class CmdCollapseGroupBox : Command
    {
        private readonly string m_BoxId;
        private readonly bool m_Collapse;

        public CmdCollapseGroupBox(string groupBoxId, bool collapse)
        {
            m_BoxId = groupBoxId;
            m_Collapse = collapse;
        }

        public override void Apply(VisualApplet applet)
        {
            applet.SetControlAttribute(m_BoxId, "IsVisible", !m_Collapse);
        }
    }

    /// <summary>Shows or hides a column of a grid.</summary>
    public class CmdChangeGridColumnVisibility : Command
    {
        private readonly string m_GridId, m_ColumnId;
        private readonly bool m_Hidden;

        public CmdChangeGridColumnVisibility(string gridId, string columnId, bool hidden)
        {
            m_GridId = gridId;
            m_ColumnId = columnId;
            m_Hidden = hidden;
        }

        public override void Apply(VisualApplet applet)
        {
            var grid = applet.GetControlValue(m_GridId) as GridState;
            GridColumn column = grid == null ? null : grid.Columns[m_ColumnId];
            if (column != null) column.HideAlways = m_Hidden;
        }
    }
}
