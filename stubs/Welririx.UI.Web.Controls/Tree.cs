// Part of the replacement of the platform, written from its callers.
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;

namespace Welririx.UI.Web.Controls
{
    /// <summary>
    /// A node of a tree: id, text, parent and context menu.
    /// </summary>
    public class TreeNodeWeb
    {
        public TreeNodeWeb(string nodeId, string text)
        {
            NodeId = nodeId;
            Text = text;
            ContextMenu = new List<MenuCommand>();
        }

        public string NodeId { get; set; }
        public string Text { get; set; }
        public string ParentId { get; set; }
        public string IconUrl { get; set; }
        public bool MightHaveChildren { get; set; }
        public List<MenuCommand> ContextMenu { get; private set; }
    }

    /// <summary>
    /// A context menu entry: its caption and the applet handler it calls.
    /// </summary>
    public class MenuCommand
    {
        public MenuCommand(string caption, string handler)
        {
            Caption = caption;
            Handler = handler;
        }

        public string Caption { get; private set; }
        public string Handler { get; private set; }
    }

    /// <summary>
    /// The value of a tree: its nodes and the node the last action was on.
    /// </summary>
    public class TreeSelectionState
    {
        public TreeSelectionState()
        {
            Nodes = new List<TreeNodeWeb>();
        }

        public List<TreeNodeWeb> Nodes { get; private set; }
        public object ActionNodeId { get; set; }

        /// <summary>The tree's state in the applet's control values.</summary>
        public static TreeSelectionState Of(VisualApplet applet, string treeId)
        {
            var state = applet.VContext.ControlValues[treeId] as TreeSelectionState;
            if (state == null)
                applet.VContext.ControlValues[treeId] = state = new TreeSelectionState();
            return state;
        }
    }

    /// <summary>Adds a node at the top of a tree.</summary>
    public class CmdAddRootTreeNode : Command
    {
        private readonly string m_TreeId;
        private readonly TreeNodeWeb m_Node;

        public CmdAddRootTreeNode(string treeId, TreeNodeWeb node)
        {
            m_TreeId = treeId;
            m_Node = node;
        }

        public override void Apply(VisualApplet applet)
        {
            m_Node.ParentId = null;
            TreeSelectionState.Of(applet, m_TreeId).Nodes.Add(m_Node);
        }
    }

    /// <summary>Adds a node under a parent node; a parent id that no node has puts it at the top.</summary>
    public class CmdAddTreeNode : Command
    {
        private readonly string m_TreeId;
        private readonly string m_ParentId;
        private readonly TreeNodeWeb m_Node;

        public CmdAddTreeNode(string treeId, string parentId, TreeNodeWeb node)
        {
            m_TreeId = treeId;
            m_ParentId = parentId;
            m_Node = node;
        }

        public CmdAddTreeNode(string treeId, string parentId, TreeNodeWeb node, bool expand)
            : this(treeId, parentId, node)
        {
        }

        public override void Apply(VisualApplet applet)
        {
            m_Node.ParentId = m_ParentId;
            TreeSelectionState.Of(applet, m_TreeId).Nodes.Add(m_Node);
        }
    }

    /// <summary>
    /// A tree; clicking a node calls SelectHandler, a context menu entry its own handler, with
    /// the node as the state's ActionNodeId.
    /// </summary>
    public class Tree : WxControl
    {
        public string SelectHandler { get; set; }

        public override object GetValue()
        {
            return TreeSelectionState.Of(Applet, ID);
        }

        public override void ReadPosted(System.Collections.Specialized.NameValueCollection form)
        {
        }

        public override string PrepareEvent(string argument)
        {
            if (argument.StartsWith("sel:"))
                TreeSelectionState.Of(Applet, ID).ActionNodeId = argument.Substring(4);
            return null;
        }

        protected override void Render(HtmlTextWriter writer)
        {
            if (!IsShown) return;
            TreeSelectionState state = TreeSelectionState.Of(Applet, ID);
            var ids = new HashSet<string>(state.Nodes.Select(n => n.NodeId));
            writer.Write("<div class=\"wx-tree\" id=\"{0}\">", ID);
            RenderNodes(writer, state, state.Nodes.Where(n => string.IsNullOrEmpty(n.ParentId) || !ids.Contains(n.ParentId)));
            writer.Write("</div>");
        }

        private void RenderNodes(HtmlTextWriter writer, TreeSelectionState state, IEnumerable<TreeNodeWeb> nodes)
        {
            writer.Write("<ul>");
            foreach (TreeNodeWeb node in nodes)
            {
                string nodeArg = HttpUtility.HtmlAttributeEncode(node.NodeId);
                bool current = state.ActionNodeId != null && state.ActionNodeId.ToString() == node.NodeId;
                writer.Write("<li><button type=\"submit\" class=\"wx-node{0}\" name=\"__event\" value=\"{1}|{2}|sel:{3}\">{4}</button>",
                    current ? " wx-current" : "", ID, SelectHandler, nodeArg, HttpUtility.HtmlEncode(node.Text));
                foreach (MenuCommand command in node.ContextMenu)
                    writer.Write(" <button type=\"submit\" class=\"wx-menu\" name=\"__event\" value=\"{0}|{1}|sel:{2}\">{3}</button>",
                        ID, command.Handler, nodeArg, HttpUtility.HtmlEncode(command.Caption));
                var children = state.Nodes.Where(n => n.ParentId == node.NodeId).ToList();
                if (children.Count > 0)
                    RenderNodes(writer, state, children);
                writer.Write("</li>");
            }
            writer.Write("</ul>");
        }
    }
}
