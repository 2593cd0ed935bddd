// Part of the replacement of the platform, written from its callers.
using System;
using System.Web;
using System.Web.UI;
using Welririx.UI.Web.Events;

namespace Welririx.UI.Web.Controls
{
    /// <summary>
    /// Something an applet asks its page to do after the handler has run.
    /// </summary>
    public abstract class Command
    {
        /// <summary>Applies the command's effect on the applet's state when it is queued.</summary>
        public virtual void Apply(VisualApplet applet)
        {
        }

        /// <summary>Writes what the command shows at the end of the page.</summary>
        public virtual void Render(HtmlTextWriter writer, Page page)
        {
        }
    }

    /// <summary>
    /// Shows a child applet's view as a modal window over the page.
    /// </summary>
    public class CmdOpenModalWindow : Command
    {
        public CmdOpenModalWindow(VisualApplet child)
        {
            Child = child;
        }

        public VisualApplet Child { get; private set; }

        /// <summary>Set when the window is the applet's own modal page over its main view.</summary>
        internal bool OwnPage { get; set; }

        /// <summary>A child's view is open until it closes; an applet's own modal page until CloseModalView.</summary>
        public bool IsOpen
        {
            get { return !Child.IsClosed && (Child.ModalUrl != null || Child.ParentApplet != null && !OwnPage); }
        }

        public override void Render(HtmlTextWriter writer, Page page)
        {
            // The applet's own modal page does not show itself again.
            if (!IsOpen || string.Equals(page.AppRelativeVirtualPath, Child.ModalUrl, StringComparison.OrdinalIgnoreCase)) return;
            writer.Write("<div class=\"wx-overlay\"><div class=\"wx-modal\" style=\"width:{0}px\"><div class=\"wx-title\">{1}</div>"
                + "<iframe src=\"{2}\" style=\"width:100%;height:{3}px;border:0\"></iframe></div></div>",
                Child.ModalWidth, HttpUtility.HtmlEncode(Child.ViewTitle),
                HttpUtility.HtmlAttributeEncode(AppletManager.ViewAddress(Child, Child.ModalUrl ?? Child.ViewUrl)), Child.ModalHeight);
        }
    }

    /// <summary>
    /// A message box; with a callback, the text of the pressed button goes back to it.
    /// </summary>
    public class CmdShowMessageBox : Command
    {
        public enum MessageBoxType
        {
            OkOnly,
            OK = OkOnly,
            Error,
            OkCancel,
            YesNo,
            YesNoCancel
        }

        public enum MessageBoxButton
        {
            Ok,
            Cancel,
            Yes,
            No
        }

        public CmdShowMessageBox(string message, MessageBoxType type, EventDelegate callback, MessageBoxButton defaultButton)
        {
            Message = message;
            Type = type;
            Callback = callback;
            DefaultButton = defaultButton;
            ReplyId = Guid.NewGuid().ToString("N");
        }

        public string Message { get; private set; }
        public MessageBoxType Type { get; private set; }
        public EventDelegate Callback { get; private set; }
        public MessageBoxButton DefaultButton { get; private set; }
        public string ReplyId { get; private set; }

        public override void Apply(VisualApplet applet)
        {
            if (Callback != null)
                applet.Replies[ReplyId] = Callback;
        }

        public string[] Buttons
        {
            get
            {
                switch (Type)
                {
                    case MessageBoxType.OkCancel: return new[] { "Ok", "Cancel" };
                    case MessageBoxType.YesNo: return new[] { "Yes", "No" };
                    case MessageBoxType.YesNoCancel: return new[] { "Yes", "No", "Cancel" };
                    default: return new[] { "Ok" };
                }
            }
        }

        public override void Render(HtmlTextWriter writer, Page page)
        {
            writer.Write("<div class=\"wx-overlay wx-msgbox\"><div class=\"wx-modal\"><p class=\"wx-message\">{0}</p>",
                HttpUtility.HtmlEncode(Message));
            foreach (string button in Buttons)
            {
                if (Callback == null)
                    writer.Write("<button type=\"button\" onclick=\"this.parentNode.parentNode.style.display='none'\">{0}</button>", button);
                else
                    writer.Write("<button type=\"submit\" name=\"__event\" value=\"__reply|{0}|{1}\"{2}>{1}</button>",
                        ReplyId, button, button == DefaultButton.ToString() ? " autofocus" : "");
            }
            writer.Write("</div></div>");
        }
    }

    /// <summary>
    /// Sets an attribute ("enabled", "IsVisible", …) of a control.
    /// </summary>
    public class CmdSetControlAttribute : Command
    {
        public CmdSetControlAttribute(string controlId, string attribute, object value)
        {
            ControlId = controlId;
            Attribute = attribute;
            Value = value;
        }

        public string ControlId { get; private set; }
        public string Attribute { get; private set; }
        public object Value { get; private set; }

        public override void Apply(VisualApplet applet)
        {
            applet.SetControlAttribute(ControlId, Attribute, Value);
        }
    }
}

namespace Welririx.UI.Web.Controls
{
    /// <summary>Shows a validation message beside a control.</summary>
    public class CmdSetValidationMsg : Command
    {
        private readonly string m_ControlId;
        private readonly string m_Message;

        public CmdSetValidationMsg(string controlId, string message)
        {
            m_ControlId = controlId;
            m_Message = message;
        }

        public override void Apply(VisualApplet applet)
        {
            applet.ValidationMessages[m_ControlId] = m_Message;
        }
    }

    /// <summary>Disables or enables a button of the page.</summary>
    public class CmdSetInternalButtonDisabled : Command
    {
        private readonly string m_ButtonId;
        private readonly bool m_Disabled;

        public CmdSetInternalButtonDisabled(string buttonId, bool disabled)
        {
            m_ButtonId = buttonId;
            m_Disabled = disabled;
        }

        public override void Apply(VisualApplet applet)
        {
            applet.SetControlAttribute(m_ButtonId, "enabled", !m_Disabled);
        }
    }
}

namespace Welririx.UI.Web.Controls
{
    /// <summary>Runs a script in the page.</summary>
    public class CmdRenderScript : Command
    {
        private readonly string m_Script;

        public CmdRenderScript(string script)
        {
            m_Script = script;
        }

        public override void Render(System.Web.UI.HtmlTextWriter writer, Page page)
        {
            writer.Write("<script>{0}</script>", m_Script);
        }
    }

    /// <summary>Puts a two-state button (Edit / Editing) in its alternate state or back.</summary>
    public class CmdSetInternalButtonAlternateState : Command
    {
        private readonly string m_ButtonId;
        private readonly bool m_Alternate;

        public CmdSetInternalButtonAlternateState(string viewId, string buttonId, bool alternate)
        {
            m_ButtonId = buttonId;
            m_Alternate = alternate;
        }

        public override void Apply(VisualApplet applet)
        {
            applet.SetControlAttribute(m_ButtonId, "alternate", m_Alternate);
        }
    }

    /// <summary>The base of the commands that swap a page's content.</summary>
    public class CmdSwapContentBase : Command
    {
        public string ContainerId { get; protected set; }
        public string Url { get; protected set; }
    }

    /// <summary>Swaps the user control of a container.</summary>
    public class CmdSwapView : CmdSwapContentBase
    {
        public CmdSwapView(string containerId, string url)
        {
            ContainerId = containerId;
            Url = url;
        }
    }

    /// <summary>Client script helpers.</summary>
    public static class ControlUtils
    {
        /// <summary>A script that binds a variable to the element with the given id.</summary>
        public static string GetFindControlScript(string variableName, string clientId)
        {
            return string.Format("var {0} = document.getElementById('{1}');", variableName, clientId);
        }
    }
}
