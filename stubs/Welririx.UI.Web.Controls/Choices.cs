// Part of the replacement of the platform, written from its callers.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Web;
using System.Web.UI;

namespace Welririx.UI.Web.Controls
{
    /// <summary>A check box; its value is a bool. A click calls ChangeHandler when it has one.</summary>
    public class CheckBox : WxControl
    {
        public string ChangeHandler { get; set; }

        private bool m_Checked;

        /// <summary>Set in markup, the box's first state; set by an applet, its state now.</summary>
        public bool Checked
        {
            set
            {
                m_Checked = value;
                if (Applet != null) Applet.SetControlValue(ID, value);
            }
        }

        public override void RegisterDefault()
        {
            if (!Applet.VContext.ControlValues.ContainsKey(ID) && string.IsNullOrEmpty(Bind))
                Applet.VContext.ControlValues[ID] = m_Checked;
        }

        public override object GetValue()
        {
            return Convert.ToBoolean(base.GetValue() ?? false);
        }

        /// <summary>An unticked box posts nothing; the hidden field says it was on the page.</summary>
        public override void ReadPosted(NameValueCollection form)
        {
            if (Applet == null || form[ID + "$shown"] == null || !IsEnabled) return;
            Applet.VContext.ControlValues[ID] = form[ID] != null;
            Applet.ExplicitValues.Remove(ID);
            WriteBound(form[ID] != null);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            if (!IsShown) return;
            writer.Write("<span class=\"wx-field\"><input type=\"hidden\" name=\"{0}$shown\" value=\"1\"/>"
                + "<input type=\"checkbox\" id=\"{0}\" name=\"{0}\" value=\"1\"{1}{2}{3}/>",
                ID, (bool)GetValue() ? " checked" : "", IsEnabled ? "" : " disabled",
                string.IsNullOrEmpty(ChangeHandler) ? "" : " onclick=\"wxPost(this, '" + ID + "|" + ChangeHandler + "|')\"");
            RenderLabel(writer);
            writer.Write("</span>");
        }
    }

    /// <summary>A choice of a drop-down box.</summary>
    public class DropDownItem : Control
    {
        public string Value { get; set; }
        public string Text { get; set; }
    }

    /// <summary>
    /// A drop-down box; its value is the chosen item's Value. A change calls ChangeHandler.
    /// Items added by the applet stay with it.
    /// </summary>
    public class DropDownBox : WxControl, ISearchableControl
    {
        /// <summary>"SearchCombo_", unless the id has it already.</summary>
        public string SearchPrefix
        {
            get { return ID != null && ID.StartsWith("SearchCombo_") ? "" : "SearchCombo_"; }
        }

        /// <summary>The enumeration a search box's values come from, and its table qualifier.</summary>
        public string EnumType { get; set; }
        public string TableQualifier { get; set; }

        public string ChangeHandler { get; set; }

        /// <summary>The chosen item's value.</summary>
        public string SelectedValue
        {
            get { return Format(GetValue()); }
            set { if (Applet != null) Applet.SetControlValue(ID, value); }
        }

        /// <summary>Without a value, the box shows its first item; an empty box has the value "".</summary>
        public override void RegisterDefault()
        {
            List<DropDownItem> items = AllItems().ToList();
            DropDownItem first = items.FirstOrDefault();
            // A box that was empty when its value was first set takes the first item the applet added since.
            bool unset = !Applet.VContext.ControlValues.ContainsKey(ID)
                || ("".Equals(Applet.VContext.ControlValues[ID]) && first != null && items.All(i => i.Value != ""));
            if (unset && string.IsNullOrEmpty(Bind))
                Applet.VContext.ControlValues[ID] = first == null ? "" : first.Value;
        }

        public void AddItem(DropDownItem item)
        {
            Items.Add(item);
        }

        /// <summary>The items of the markup and those the applet added.</summary>
        public DropDownItemList Items
        {
            get { return new DropDownItemList(this); }
        }

        internal IEnumerable<DropDownItem> AllItems()
        {
            IEnumerable<DropDownItem> added = Applet == null ? Enumerable.Empty<DropDownItem>()
                : Applet.AddedItems(ID).Select(i => new DropDownItem { ID = i[0], Value = i[1], Text = i[2] });
            return Controls.OfType<DropDownItem>().Concat(added)
                .Where(i => Applet == null || !(Applet.RemovedItems(ID).Contains(i.Value) || Applet.RemovedItems(ID).Contains(i.Text)));
        }

        protected override void Render(HtmlTextWriter writer)
        {
            if (!IsShown) return;
            string value = Format(GetValue());
            writer.Write("<span class=\"wx-field\">");
            RenderLabel(writer);
            writer.Write("<select id=\"{0}\" name=\"{0}\"{1}{2}>", ID, IsEnabled ? "" : " disabled",
                string.IsNullOrEmpty(ChangeHandler) ? "" : " onchange=\"wxPost(this, '" + ID + "|" + ChangeHandler + "|')\"");
            foreach (DropDownItem item in AllItems())
                writer.Write("<option value=\"{0}\"{1}>{2}</option>", HttpUtility.HtmlAttributeEncode(item.Value ?? ""),
                    item.Value == value ? " selected" : "", HttpUtility.HtmlEncode(item.Text));
            writer.Write("</select></span>");
        }
    }

    /// <summary>The items of a drop-down box.</summary>
    public class DropDownItemList
    {
        private readonly DropDownBox m_Box;

        internal DropDownItemList(DropDownBox box)
        {
            m_Box = box;
        }

        public void Add(DropDownItem item)
        {
            if (m_Box.Applet != null)
                m_Box.Applet.AddedItems(m_Box.ID).Add(new[] { item.ID, item.Value, item.Text });
        }

        public int Count
        {
            get { return m_Box.AllItems().Count(); }
        }
    }
}
