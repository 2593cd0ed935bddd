// Part of the replacement of the platform, written from its callers.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Globalization;
using System.Web;
using System.Web.UI;
using Welririx.Core.Business;

namespace Welririx.UI.Web.Controls
{
    /// <summary>
    /// The base of the platform controls. A control's value lives in the applet's control
    /// values under its id; with a Bind path ("BillType.EffectiveDate": a CompList id, then a
    /// property path) it is read from and written to that component.
    /// </summary>
    public abstract class WxControl : Control
    {
        /// <summary>Set in markup, or by an applet for the while its view is shown.</summary>
        public string Bind
        {
            get { return (string)GetAttribute("bind", m_Bind); }
            set
            {
                m_Bind = value;
                if (Applet != null) Applet.SetControlAttribute(ID, "bind", value);
            }
        }

        private string m_Bind;
        public string Label { get; set; }

        /// <summary>The applet the control belongs to: a contained child's inside its container.</summary>
        protected internal VisualApplet Applet
        {
            get
            {
                if (!(Page is Page)) return null;
                for (Control parent = Parent; parent != null; parent = parent.Parent)
                {
                    var container = parent as UserControlContainer;
                    if (container != null && container.HostedApplet != null) return container.HostedApplet;
                }
                return ((Page)Page).Applet;
            }
        }

        /// <summary>The control's current value.</summary>
        public virtual object GetValue()
        {
            if (Applet == null) return null;
            IComponent component;
            string property;
            // A value the applet set wins over the bound component's.
            if (!Applet.ExplicitValues.Contains(ID) && ResolveBind(out component, out property))
                return component.GetProperty(property);
            return Applet.VContext.ControlValues[ID];
        }

        /// <summary>Puts the control's markup default into the control values when it has none yet.</summary>
        public virtual void RegisterDefault()
        {
            // A disabled bound control posts nothing; its value is what it shows.
            if (Applet != null && Bind != null && !IsEnabled && !Applet.ExplicitValues.Contains(ID))
                Applet.VContext.ControlValues[ID] = GetValue();
        }

        /// <summary>
        /// Prepares the control for an event it raised; returns the argument for the handler, or
        /// null when the handler takes none.
        /// </summary>
        public virtual object PrepareEvent(string argument)
        {
            return argument.Length > 0 ? argument : null;
        }

        /// <summary>Takes the posted value into the control values and the bound component.</summary>
        public virtual void ReadPosted(NameValueCollection form)
        {
            if (Applet == null || form[ID] == null || !IsEnabled) return;
            object value = ConvertPosted(form[ID]);
            Applet.VContext.ControlValues[ID] = value;
            // The page's applet sees the values of the applets it embeds as well.
            VisualApplet host = ((Page)Page).Applet;
            if (host != Applet) host.VContext.ControlValues[ID] = value;
            Applet.ExplicitValues.Remove(ID);
            WriteBound(value);
        }

        /// <summary>Writes a value into the bound component.</summary>
        protected void WriteBound(object value)
        {
            IComponent component;
            string property;
            if (ResolveBind(out component, out property))
                component.SetProperty(property, value);
        }

        /// <summary>Hiding a control lasts while its applet shows it.</summary>
        public override bool Visible
        {
            get { return base.Visible && IsShown; }
            set
            {
                base.Visible = value;
                if (Applet != null) Applet.SetControlAttribute(ID, "IsVisible", value);
            }
        }

        public bool IsVisible
        {
            set { Visible = value; }
        }

        /// <summary>Set in markup when the page may not be saved with the control empty.</summary>
        public bool Required { get; set; }

        /// <summary>A required control, shown and enabled, whose value is empty.</summary>
        internal bool LacksRequiredValue
        {
            get
            {
                object value = Required && IsShown && IsEnabled ? GetValue() : "x";
                return Format(value).Length == 0 || value is DateTime && (DateTime)value == DateTime.MinValue;
            }
        }

        /// <summary>"int" or "decimal" when the control's value is a number.</summary>
        public string ValueType { get; set; }

        protected virtual object ConvertPosted(string text)
        {
            if (ValueType == "int")
            {
                int number;
                return int.TryParse(text, out number) ? number : 0;
            }
            if (ValueType == "decimal")
            {
                decimal number;
                return decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out number) ? number : 0m;
            }
            return text;
        }

        private bool ResolveBind(out IComponent component, out string property)
        {
            component = null;
            property = null;
            if (string.IsNullOrEmpty(Bind) || Bind.IndexOf('.') < 0) return false;
            int dot = Bind.IndexOf('.');
            component = Applet.CompList.GetByID(Bind.Substring(0, dot)) as IComponent;
            property = Bind.Substring(dot + 1);
            return component != null;
        }

        /// <summary>An attribute the applet set on this control, or the fallback.</summary>
        protected object GetAttribute(string name, object fallback)
        {
            Dictionary<string, object> attributes;
            object value;
            if (Applet != null && ID != null && Applet.ControlAttributes.TryGetValue(ID, out attributes) && attributes.TryGetValue(name, out value))
                return value;
            // A contained applet's page commands go to the page, which is its host's.
            VisualApplet host = Page is Page ? ((Page)Page).Applet : null;
            if (host != null && host != Applet && ID != null && host.ControlAttributes.TryGetValue(ID, out attributes) && attributes.TryGetValue(name, out value))
                return value;
            return fallback;
        }

        private bool m_Enabled = true;

        /// <summary>Set in markup, the first state; set by an applet, the state while the view is shown.</summary>
        public bool Enabled
        {
            get { return m_Enabled; }
            set
            {
                m_Enabled = value;
                if (Applet != null) Applet.SetControlAttribute(ID, "enabled", value);
            }
        }

        protected bool IsEnabled
        {
            get { return Convert.ToBoolean(GetAttribute("InfoViewerEnable", GetAttribute("enabled", Enabled))); }
        }

        protected bool IsShown
        {
            get { return Convert.ToBoolean(GetAttribute("IsVisible", true)); }
        }

        protected static string Encode(object value)
        {
            return HttpUtility.HtmlAttributeEncode(Format(value));
        }

        protected static string Format(object value)
        {
            if (value == null || value is DBNull) return "";
            // A reference read as its component stands for its key.
            if (value is IComponent) return Format(((IComponent)value).PrimaryKey);
            if (value is DateTime) return ((DateTime)value).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        protected void RenderLabel(HtmlTextWriter writer)
        {
            if (!string.IsNullOrEmpty(Label))
                writer.Write("<label for=\"{0}\">{1}</label> ", ID, HttpUtility.HtmlEncode(Label));
        }
    }

    /// <summary>A control of a search screen: its id gets the prefix that tells its kind.</summary>
    public interface ISearchableControl
    {
        string SearchPrefix { get; }
    }

    /// <summary>A text box; as a search criterion its ids start with "SearchEdit_".</summary>
    public class EditBox : WxControl, ISearchableControl
    {
        public enum TextFormats
        {
            Text,
            Number,
            Date,
            DateTime
        }

        public TextFormats FormatType { get; set; }

        /// <summary>The box's text.</summary>
        public string Text
        {
            get { return Format(GetValue()); }
            set { if (Applet != null) Applet.SetControlValue(ID, value); }
        }

        /// <summary>The business object the box's popup looks up.</summary>
        public string Moniker { get; set; }

        /// <summary>"SearchEdit_", unless the id has it already.</summary>
        public virtual string SearchPrefix
        {
            get { return ID != null && ID.StartsWith("SearchEdit_") ? "" : "SearchEdit_"; }
        }

        /// <summary>The applet handler of the box's popup button, if it has one.</summary>
        public string PopupHandler { get; set; }

        private bool m_ShowPopupWhenDisabled;

        /// <summary>The popup button stays usable while the box is disabled; lasts while the view is shown.</summary>
        public bool ShowPopupWhenDisabled
        {
            get { return Convert.ToBoolean(GetAttribute("ShowPopupWhenDisabled", m_ShowPopupWhenDisabled)); }
            set
            {
                m_ShowPopupWhenDisabled = value;
                if (Applet != null) Applet.SetControlAttribute(ID, "ShowPopupWhenDisabled", value);
            }
        }

        /// <summary>A hidden box holds a value the page posts back, such as a picked key.</summary>
        public bool Hidden { get; set; }

        protected virtual string InputType
        {
            get { return Hidden ? "hidden" : "text"; }
        }

        protected override void Render(HtmlTextWriter writer)
        {
            if (!IsShown) return;
            if (Hidden)
            {
                writer.Write("<input type=\"hidden\" id=\"{0}\" name=\"{0}\" value=\"{1}\"/>", ID, Encode(GetValue()));
                return;
            }
            writer.Write("<span class=\"wx-field\">");
            RenderLabel(writer);
            writer.Write("<input type=\"{0}\" id=\"{1}\" name=\"{1}\" value=\"{2}\"{3}/>",
                InputType, ID, Encode(GetValue()), IsEnabled ? "" : " disabled");
            if (!string.IsNullOrEmpty(PopupHandler))
                writer.Write("<button type=\"submit\" name=\"__event\" value=\"{0}|{1}|\"{2}>...</button>",
                    ID, PopupHandler, IsEnabled || ShowPopupWhenDisabled ? "" : " disabled");
            if (!string.IsNullOrEmpty(Moniker) && Bind != null)
                RenderLookup(writer);
            string message;
            if (Applet != null && Applet.ValidationMessages.TryGetValue(ID, out message))
                writer.Write(" <span class=\"wx-message\">{0}</span>", HttpUtility.HtmlEncode(message));
            writer.Write("</span>");
        }

        /// <summary>The lookup of a box pointed at a business object: the values of its Bind over that object's rows; a pick goes into the box.</summary>
        private void RenderLookup(HtmlTextWriter writer)
        {
            MetaTable table = Metadata.FindTable(Moniker);
            if (table == null) return;
            writer.Write(" <select id=\"{0}_lookup\" onchange=\"document.getElementById('{0}').value = this.value\"><option value=\"\"></option>", ID);
            foreach (string value in ComponentSearch.Search(table.Family.Name, table.CommonId, new[] { Bind }, null, Bind, Applet.CurrentUser)
                .Rows.Cast<System.Data.DataRow>().Select(r => Format(r[0])).Distinct())
                writer.Write("<option value=\"{0}\">{1}</option>", HttpUtility.HtmlAttributeEncode(value), HttpUtility.HtmlEncode(value));
            writer.Write("</select>");
        }
    }

    /// <summary>A date box; posts its value as a date.</summary>
    public class DateBox : EditBox
    {
        protected override string InputType
        {
            get { return "date"; }
        }

        protected override object ConvertPosted(string text)
        {
            DateTime date;
            if (!DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                return null;
            // The box shows the day only: the same day keeps the time of day held.
            object held = GetValue();
            return held is DateTime && ((DateTime)held).Date == date ? held : date;
        }
    }

    /// <summary>A comments box: a text area bound like an edit box.</summary>
    public class HTMLComments : WxControl
    {
        protected override void Render(HtmlTextWriter writer)
        {
            if (!IsShown) return;
            writer.Write("<span class=\"wx-field\">");
            RenderLabel(writer);
            writer.Write("<textarea id=\"{0}\" name=\"{0}\" rows=\"3\" cols=\"50\"{1}>{2}</textarea></span>",
                ID, IsEnabled ? "" : " disabled", HttpUtility.HtmlEncode(Format(GetValue())));
        }
    }

    /// <summary>The asset of a work order or service request, shown as text.</summary>
    public class AssetControl : Label
    {
    }

    /// <summary>A text shown as it is.</summary>
    public class Label : WxControl
    {
        public string Text { get; set; }

        protected override void Render(HtmlTextWriter writer)
        {
            if (!IsShown) return;
            object value = Bind != null || (Applet != null && Applet.VContext.ControlValues.ContainsKey(ID)) ? GetValue() : Text;
            writer.Write("<span id=\"{0}\" class=\"wx-label\">{1}</span>", ID, HttpUtility.HtmlEncode(Format(value)));
        }
    }

    /// <summary>A button that calls the applet handler named by Handler.</summary>
    public class Button : WxControl
    {
        public string Text { get; set; }

        /// <summary>The text in the button's alternate state.</summary>
        public string AlternateText { get; set; }
        public string Handler { get; set; }

        public override void ReadPosted(NameValueCollection form)
        {
        }

        protected override void Render(HtmlTextWriter writer)
        {
            if (!IsShown) return;
            writer.Write("<button type=\"submit\" id=\"{0}\" name=\"__event\" value=\"{0}|{1}|\"{2}>{3}</button> ",
                ID, Handler, IsEnabled ? "" : " disabled",
                HttpUtility.HtmlEncode(Convert.ToBoolean(GetAttribute("alternate", false)) && AlternateText != null ? AlternateText : Text));
        }
    }

    /// <summary>A bar of buttons.</summary>
    public class NavigationBar : WxControl
    {
        public override void ReadPosted(NameValueCollection form)
        {
        }

        protected override void Render(HtmlTextWriter writer)
        {
            if (!IsShown) return;
            writer.Write("<div id=\"{0}\" class=\"wx-navbar\">", ID);
            RenderChildren(writer);
            writer.Write("</div>");
        }
    }
}
