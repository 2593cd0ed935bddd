// Part of the replacement of the platform, written from its callers.
using System.Collections.Generic;
using Welririx.Core.AccessControl;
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
        /// <summary>A node offers to expand until it is told it has no children.</summary>
        public bool MightHaveChildren { get; set; } = true;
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

        /// <summary>The access right needed to see the entry; 0 for none.</summary>
        public int ViewAccessId { get; set; }
    }

    /// <summary>A list of context menu entries.</summary>
    public class MenuCommandCollection : List<MenuCommand>
    {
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
        public string ActionNodeId { get; set; }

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

    /// <summary>Puts a new node in the place of an old one, keeping its children.</summary>
    public class CmdTreeReplaceNode : Command
    {
        private readonly string m_TreeId;
        private readonly string m_OldNodeId;
        private readonly TreeNodeWeb m_Node;

        public CmdTreeReplaceNode(string treeId, string oldNodeId, TreeNodeWeb node)
        {
            m_TreeId = treeId;
            m_OldNodeId = oldNodeId;
            m_Node = node;
        }

        public override void Apply(VisualApplet applet)
        {
            var nodes = TreeSelectionState.Of(applet, m_TreeId).Nodes;
            int index = nodes.FindIndex(n => n.NodeId == m_OldNodeId);
            if (index < 0) return;
            m_Node.ParentId = nodes[index].ParentId;
            nodes[index] = m_Node;
            foreach (TreeNodeWeb child in nodes.Where(n => n.ParentId == m_OldNodeId))
                child.ParentId = m_Node.NodeId;
        }
    }

    /// <summary>Removes a node and everything under it.</summary>
    public class CmdTreeDeleteNode : Command
    {
        private readonly string m_TreeId;
        private readonly string m_NodeId;

        public CmdTreeDeleteNode(string treeId, string nodeId)
        {
            m_TreeId = treeId;
            m_NodeId = nodeId;
        }

        public override void Apply(VisualApplet applet)
        {
            TreeSelectionState state = TreeSelectionState.Of(applet, m_TreeId);
            CmdResetNode.RemoveChildren(state, m_NodeId);
            state.Nodes.RemoveAll(n => n.NodeId == m_NodeId);
        }
    }

    /// <summary>Removes the children of a node, so they can be loaded again.</summary>
    public class CmdResetNode : Command
    {
        private readonly string m_TreeId;
        private readonly string m_NodeId;

        public CmdResetNode(string treeId, string nodeId)
        {
            m_TreeId = treeId;
            m_NodeId = nodeId;
        }

        public override void Apply(VisualApplet applet)
        {
            RemoveChildren(TreeSelectionState.Of(applet, m_TreeId), m_NodeId);
        }

        internal static void RemoveChildren(TreeSelectionState state, string nodeId)
        {
            foreach (TreeNodeWeb child in state.Nodes.Where(n => n.ParentId == nodeId).ToList())
            {
                RemoveChildren(state, child.NodeId);
                state.Nodes.Remove(child);
            }
        }
    }

    /// <summary>Tells that a node has no children to load.</summary>
    public class CmdNoMoreTreeNodes : Command
    {
        private readonly string m_TreeId;
        private readonly string m_NodeId;

        public CmdNoMoreTreeNodes(string treeId, string nodeId)
        {
            m_TreeId = treeId;
            m_NodeId = nodeId;
        }

        public override void Apply(VisualApplet applet)
        {
            TreeNodeWeb node = TreeSelectionState.Of(applet, m_TreeId).Nodes.FirstOrDefault(n => n.NodeId == m_NodeId);
            if (node != null) node.MightHaveChildren = false;
        }
    }

    /// <summary>Gives a node its context menu entries.</summary>
    public class CmdAddTreeContextMenuCommands : Command
    {
        private readonly string m_TreeId;
        private readonly string m_NodeId;
        private readonly MenuCommandCollection m_Commands;

        public CmdAddTreeContextMenuCommands(string treeId, string nodeId, bool replace, MenuCommandCollection commands)
        {
            m_TreeId = treeId;
            m_NodeId = nodeId;
            m_Commands = commands;
        }

        public override void Apply(VisualApplet applet)
        {
            TreeNodeWeb node = TreeSelectionState.Of(applet, m_TreeId).Nodes.FirstOrDefault(n => n.NodeId == m_NodeId);
            if (node == null) return;
            node.ContextMenu.Clear();
            node.ContextMenu.AddRange(m_Commands);
        }
    }

    /// <summary>
    /// A tree; clicking a node calls SelectHandler, a context menu entry its own handler, with
    /// the node as the state's ActionNodeId.
    /// </summary>
    public class Tree : WxControl
    {
        public string SelectHandler { get; set; }

        /// <summary>The handler that loads the children of a node that might have some.</summary>
        public string ExpandHandler { get; set; }

        public override object GetValue()
        {
            return TreeSelectionState.Of(Applet, ID);
        }

        public override void ReadPosted(System.Collections.Specialized.NameValueCollection form)
        {
        }

        public override object PrepareEvent(string argument)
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
                bool current = state.ActionNodeId == node.NodeId;
                writer.Write("<li><button type=\"submit\" class=\"wx-node{0}\" name=\"__event\" value=\"{1}|{2}|sel:{3}\">{4}</button>",
                    current ? " wx-current" : "", ID, SelectHandler, nodeArg, HttpUtility.HtmlEncode(node.Text));
                if (node.MightHaveChildren && !string.IsNullOrEmpty(ExpandHandler) && !state.Nodes.Any(n => n.ParentId == node.NodeId))
                    writer.Write(" <button type=\"submit\" class=\"wx-menu\" name=\"__event\" value=\"{0}|{1}|sel:{2}\">+</button>",
                        ID, ExpandHandler, nodeArg);
                foreach (MenuCommand command in node.ContextMenu.Where(c => c.ViewAccessId == 0 || Applet.CurrentUser.HasAccess(c.ViewAccessId)))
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
