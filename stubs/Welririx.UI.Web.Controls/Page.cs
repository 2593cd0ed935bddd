// Part of the replacement of the platform, written from its callers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.UI;
using Welririx.Core;

namespace Welririx.UI.Web.Controls
{
    /// <summary>
    /// The platform page: finds its applet by the "vid" of the url, runs InitialLoad on the
    /// view's first showing, reads posted values into controls and components, calls the applet
    /// handler the clicked control names, and shows the commands the applet queued.
    /// </summary>
    public class Page : System.Web.UI.Page
    {
        public VisualApplet Applet { get; internal set; }

        /// <summary>The title over the page.</summary>
        public string HeaderTitle { get; set; }

        /// <summary>A page outside any request, for an applet run on its own.</summary>
        internal static Page Detached(VisualApplet applet)
        {
            // A contained applet's commands go to its host, as they do on the host's page.
            return new Page { Applet = applet.HostApplet ?? applet };
        }

        /// <summary>The posted values of a postback, by control id; null on a first showing.</summary>
        public System.Collections.Specialized.NameValueCollection DataValues
        {
            get
            {
                HttpContext context = HttpContext.Current;
                return context == null || context.Request.HttpMethod != "POST" ? null : context.Request.Form;
            }
        }

        /// <summary>The moniker of the applet the page shows.</summary>
        public string PrimaryAppletMoniker
        {
            get { return Applet == null ? "" : Applet.AppletMoniker; }
        }

        public Result AddCommand(Command command)
        {
            return Applet == null ? Result.Success : Applet.AddCommand(command);
        }

        private string m_OpenError;

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // "?open=<moniker>" opens an applet with no parent and goes to its view; "&args=a,b"
            // hands texts to its InitView, "&key=<n>" shows a contained applet for a record.
            string open = Request.QueryString["open"];
            if (open != null)
            {
                VisualApplet opened;
                int key;
                // "&key=<n>" opens a contained applet for that record, as a host would.
                string texts = Request.QueryString["args"];
                Result opening = texts != null ? AppletManager.Open(open, texts.Split(','), out opened)
                    : int.TryParse(Request.QueryString["key"], out key)
                    ? AppletManager.OpenContained(open, key, out opened)
                    : AppletManager.Open(open, out opened);
                if (opening.IsSuccess)
                {
                    Response.Redirect(AppletManager.ViewAddress(opened), false);
                    return;
                }
                m_OpenError = opening.Description;
            }
            Applet = AppletManager.Get(Request.QueryString["vid"]);
            if (Applet == null) return;
            Applet.Page = this;
            Applet.VContext.Page = this;
            // A user control view is shown inside the platform's view page.
            Control holder = FindControl("phView");
            if (holder != null && Applet.ViewUrl != null && Applet.ViewUrl.EndsWith(".ascx", StringComparison.OrdinalIgnoreCase))
                holder.Controls.Add(LoadControl(Applet.ViewUrl));
            // Applets the markup embeds are created on the view's first showing.
            foreach (UserControlContainer embedding in WxControls(this).OfType<UserControlContainer>().Where(c => c.Applet != null).ToList())
                if (!Applet.HostedApplets.ContainsKey(embedding.ID))
                    Applet.AddChildApplet(embedding.Applet, embedding.ID, null, null, false);
            // Swapped user controls, tab contents and contained applets come back before posted
            // values are read.
            // (a tab's content may hold tabs of its own).
            var shownTabs = new HashSet<TabPage>();
            for (TabPage tab; (tab = WxControls(this).OfType<TabPage>().FirstOrDefault(t => !shownTabs.Contains(t))) != null; shownTabs.Add(tab))
                if (tab.ContentUrl != null) tab.Show(tab.ContentUrl);
            ShowViews(Applet);
            foreach (var hosted in Applet.HostedApplets)
            {
                ShowHosted(hosted.Key, hosted.Value);
                ShowViews(hosted.Value);
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (Applet == null) return;
            foreach (WxControl control in WxControls(this))
                control.RegisterDefault();
            Result result = Applet.RunRetrieveStateSettings();
            string evt = Request.Form["__event"];
            if (evt != null)
            {
                foreach (WxControl control in WxControls(this))
                    control.ReadPosted(Request.Form);
                result += Dispatch(evt);
            }
            else
            {
                // Each view of the applet runs InitialLoad on its first showing.
                string view = FindControl("phView") != null ? Applet.ViewUrl : AppRelativeVirtualPath;
                if (Applet.LoadedViews.Add(view))
                    result += Applet.RunInitialLoad();
            }
            if (!result.IsSuccess && !string.IsNullOrEmpty(result.Description))
                Applet.OpenMessageBox(result.Description);
            if (!Applet.IsClosed)
                Applet.RunSaveStateSettings(false);
        }

        /// <summary>
        /// Runs an event posted as "sourceId|handler|argument".
        /// </summary>
        private Result Dispatch(string evt)
        {
            string[] parts = evt.Split(new[] { '|' }, 3);
            string source = parts[0];
            string handler = parts.Length > 1 ? parts[1] : "";
            string argument = parts.Length > 2 ? parts[2] : "";
            if (source == "__reply")
            {
                var callback = Applet.Replies.ContainsKey(handler) ? Applet.Replies[handler] : null;
                Applet.Replies.Remove(handler);
                return callback == null ? Result.Success : callback(argument);
            }
            WxControl control = FindWxControl(source);
            (control != null ? control.Applet : Applet).VContext.SourceID = source;
            object handlerArgument = control != null ? control.PrepareEvent(argument) : (argument.Length > 0 ? argument : null);
            if (handler.Length == 0) return Result.Success;
            VisualApplet target = control != null ? control.Applet : Applet;
            if (handler == "__save" || handler == "__delete")
                return target.SaveGridChanges(((Grid)control).State);
            if (handler == "__sort" || handler == "__page")
                return ((Grid)control).Turn(argument);
            Result result = handlerArgument == null ? target.InvokeHandler(handler) : target.InvokeHandler(handler, handlerArgument);
            // Rows the handler deleted leave the grid, unless it reloaded the grid itself.
            if (control is Grid && result.IsSuccess)
                ((Grid)control).State.DropDeletedRows();
            return result;
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (m_OpenError != null && Form != null)
                Form.Controls.AddAt(0, new LiteralControl("<p class=\"wx-message\">" + HttpUtility.HtmlEncode(m_OpenError) + "</p>"));
            if (Applet == null || Applet.IsClosed || Form == null) return;
            // A tab pane's current tab is filled and chosen on its first showing; a current tab that
            // was hidden gives way to the first tab shown, chosen as a click would choose it.
            foreach (TabPane pane in WxControls(this).OfType<TabPane>().ToList())
            {
                TabPage current = pane.Controls.OfType<TabPage>().FirstOrDefault(t => t.ID == pane.CurrentTab);
                bool hidden = current != null && !current.Visible;
                if (hidden) current = pane.Controls.OfType<TabPage>().FirstOrDefault(t => t.Visible);
                if (current == null || !hidden && (current.ContentUrl != null || string.IsNullOrEmpty(current.Method))) continue;
                pane.PrepareEvent("tab:" + current.ID);
                if (!string.IsNullOrEmpty(current.SelectHandler))
                    pane.Applet.InvokeHandler(current.SelectHandler);
            }
            // The controls this view shows, to start them anew when it opens again.
            Applet.ViewControls[AppRelativeVirtualPath] = WxControls(this).Where(c => c.ID != null && c.Applet == Applet).Select(c => c.ID).ToList();
            var writer = new StringWriter();
            var html = new HtmlTextWriter(writer);
            // Controls that post on change (check boxes, drop-down boxes) use this.
            html.Write("<script>function wxPost(el, v) { var i = document.createElement('input'); i.type = 'hidden';"
                + " i.name = '__event'; i.value = v; el.form.appendChild(i); el.form.submit(); }</script>");
            foreach (Command command in Applet.Commands)
                command.Render(html, this);
            // A contained child has its first showing; its commands show with the host's.
            foreach (VisualApplet hosted in Applet.HostedApplets.Values.ToList())
            {
                if (hosted.LoadedViews.Add(hosted.ViewUrl ?? ""))
                    hosted.RunInitialLoad();
                foreach (Command command in hosted.Commands)
                    command.Render(html, this);
                hosted.Commands.RemoveAll(c => !(c is CmdOpenModalWindow) || !((CmdOpenModalWindow)c).IsOpen);
            }
            // A modal child stays shown over its parent until it closes.
            Applet.Commands.RemoveAll(c => !(c is CmdOpenModalWindow) || !((CmdOpenModalWindow)c).IsOpen);
            Form.Controls.Add(new LiteralControl(writer.ToString()));
        }

        protected override void OnUnload(EventArgs e)
        {
            base.OnUnload(e);
            Welririx.Core.Business.ComponentTransaction.RollBackAll();
            if (Applet == null) return;
            foreach (VisualApplet applet in Applet.HostedApplets.Values.Concat(new[] { Applet }))
            {
                applet.ValidationMessages.Clear();
                applet.Page = null;
            }
        }

        protected override void Render(HtmlTextWriter writer)
        {
            if (Applet != null && Applet.ModalJustClosed)
            {
                // The applet's own modal page closed: its main page shows again.
                Applet.ModalJustClosed = false;
                writer.Write("<html><body><script>window.parent.location.href = {0};</script></body></html>",
                    HttpUtility.JavaScriptStringEncode(AppletManager.ViewAddress(Applet), true));
                return;
            }
            if (Applet != null && Applet.IsClosed)
            {
                // A closed modal view reloads its parent's page; any other goes back to the start.
                bool toParent = Applet.ParentApplet != null && !Applet.ParentApplet.IsClosed;
                // A child opened from its parent's own modal page goes back to that page.
                string target = !toParent ? ResolveUrl("~/Default.aspx")
                    : AppletManager.ViewAddress(Applet.ParentApplet, Applet.ParentApplet.ModalUrl ?? Applet.ParentApplet.ViewUrl);
                writer.Write("<html><body><script>window.{0}.location.href = {1};</script></body></html>",
                    toParent ? "parent" : "top", HttpUtility.JavaScriptStringEncode(target, true));
                return;
            }
            base.Render(writer);
        }

        private void ShowViews(VisualApplet applet)
        {
            foreach (var view in applet.ContainerViews)
            {
                var container = FindWxControl(view.Key) as UserControlContainer;
                if (container != null) container.Show(view.Value);
            }
        }

        /// <summary>Shows a contained child applet's view in a container of this page.</summary>
        internal void ShowHosted(string containerId, VisualApplet child)
        {
            var container = FindWxControl(containerId) as UserControlContainer;
            if (container == null) return;
            child.Page = this;
            container.Show(child.ViewUrl);
            foreach (WxControl control in WxControls(container))
                control.RegisterDefault();
        }

        /// <summary>Any control of the page with the id.</summary>
        public Control FindById(string id)
        {
            return FindById(this, id);
        }

        private static Control FindById(Control parent, string id)
        {
            foreach (Control child in parent.Controls)
            {
                if (child.ID == id) return child;
                Control found = FindById(child, id);
                if (found != null) return found;
            }
            return null;
        }

        /// <summary>The platform control with the id, or whose client id ends in "_" and its id.</summary>
        public WxControl FindWxControl(string id)
        {
            return WxControls(this).FirstOrDefault(c => c.ID == id)
                ?? WxControls(this).FirstOrDefault(c => c.ID != null && id != null && id.EndsWith("_" + c.ID));
        }

        /// <summary>The platform control whose id ends in "_" and the given id.</summary>
        public WxControl FindWxControlEndingIn(string id)
        {
            return WxControls(this).FirstOrDefault(c => c.ID != null && c.ID.EndsWith("_" + id));
        }

        /// <summary>Swaps a container's user control; the controls of the old one lose their values.</summary>
        internal void SwapContainer(string containerId, string url)
        {
            var container = FindWxControl(containerId) as UserControlContainer;
            if (container == null) return;
            foreach (WxControl control in WxControls(container))
            {
                Applet.VContext.ControlValues.Remove(control.ID);
                Applet.ControlAttributes.Remove(control.ID);
                Applet.ExplicitValues.Remove(control.ID);
            }
            container.Show(url);
            foreach (WxControl control in WxControls(container))
                control.RegisterDefault();
        }

        internal static IEnumerable<WxControl> WxControls(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                if (child is WxControl) yield return (WxControl)child;
                foreach (WxControl inner in WxControls(child))
                    yield return inner;
            }
        }
    }
}
