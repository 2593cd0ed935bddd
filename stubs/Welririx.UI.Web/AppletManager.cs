// Part of the replacement of the platform, written from its callers.
using System.Runtime.CompilerServices;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Welririx.Core;

[assembly: InternalsVisibleTo("Welririx.CDR.Tests")]

namespace Welririx.UI.Web
{
    /// <summary>
    /// Creates applets from their monikers and keeps the live ones per user session, under their
    /// instance ids.
    /// </summary>
    public static class AppletManager
    {
        private const string m_SessionKey = "Welririx.Applets";
        private static readonly Dictionary<string, VisualApplet> m_Local = new Dictionary<string, VisualApplet>();

        private static Dictionary<string, VisualApplet> Store
        {
            get
            {
                var session = HttpContext.Current == null ? null : HttpContext.Current.Session;
                if (session == null) return m_Local;
                var store = session[m_SessionKey] as Dictionary<string, VisualApplet>;
                if (store == null) session[m_SessionKey] = store = new Dictionary<string, VisualApplet>();
                return store;
            }
        }

        /// <summary>
        /// Finds the applet class by its moniker (full type name), creates it, keeps it and sets its
        /// default values.
        /// </summary>
        public static Result Create(string moniker, out VisualApplet applet)
        {
            applet = null;
            Type type = AppDomain.CurrentDomain.GetAssemblies()
                .Select(a => a.GetType(moniker, false))
                .FirstOrDefault(t => t != null && !t.IsAbstract && typeof(VisualApplet).IsAssignableFrom(t));
            // The fee operations of the family viewers are one stand-in under their names.
            if (type == null && FeeOperationApplet.Operation(moniker) != null)
                type = typeof(FeeOperationApplet);
            if (type == null)
                return new Result(-1L, ResultSeverity.Error, "The applet " + moniker + " is not available");
            applet = (VisualApplet)Activator.CreateInstance(type);
            if (applet is FeeOperationApplet)
                ((FeeOperationApplet)applet).Moniker = moniker;
            Store[applet.VContext.InstanceId] = applet;
            Result result = applet.RunSetDefaultValues();
            result += applet.RunRetrieveStateSettings();
            return result;
        }

        /// <summary>
        /// Creates an applet with no parent and opens its view.
        /// </summary>
        public static Result Open(string moniker, out VisualApplet applet, params object[] args)
        {
            Result result = Create(moniker, out applet);
            if (result.IsSuccess)
                result += applet.CallInitView(args);
            return result;
        }

        /// <summary>
        /// Opens the family viewer of the application with the key on the tab of the contained
        /// applet (its container uccX sits in tab tpgX); the contained applet comes back.
        /// </summary>
        public static Result OpenContained(string moniker, int key, out VisualApplet applet)
        {
            VisualApplet host;
            applet = null;
            string container = Welririx.CDR.FamilyApplicationViewerApplet.ContainerOf(moniker);
            var application = ServerApplication.NewComponent<Welririx.CDR.IApplication>();
            application.ApplicationKey = key;
            Result loaded = application.LoadByKey();
            string viewer = Welririx.CDR.FamilyApplicationViewerApplet.ViewerMoniker(application.CDRProductFamily);
            if (container == null || !loaded.IsSuccess || viewer == null)
                return new Result(-1L, ResultSeverity.Error, "No application " + key);
            loaded = Open(viewer, out host, application.CDRProductFamilyApplicationKey, false);
            if (loaded.IsSuccess && !host.HostedApplets.TryGetValue(container, out applet))
                return new Result(-1L, ResultSeverity.Error, "The viewer of application " + key + " shows no " + container.Substring(3));
            host.SetControlAttribute("tpApplInfo", "current", "tpg" + container.Substring(3));
            return loaded;
        }

        /// <summary>Creates an applet with no parent and opens its view with arguments given as texts.</summary>
        public static Result Open(string moniker, string[] texts, out VisualApplet applet)
        {
            Result result = Create(moniker, out applet);
            return result.IsSuccess ? result + applet.CallInitViewWithTexts(texts) : result;
        }

        public static VisualApplet Get(string instanceId)
        {
            VisualApplet applet;
            return instanceId != null && Store.TryGetValue(instanceId, out applet) ? applet : null;
        }

        public static void Remove(VisualApplet applet)
        {
            Store.Remove(applet.VContext.InstanceId);
        }

        /// <summary>
        /// The address of an applet's view: a page is shown itself, a user control inside the
        /// platform's view page.
        /// </summary>
        public static string ViewAddress(VisualApplet applet)
        {
            return ViewAddress(applet, applet.ViewUrl);
        }

        public static string ViewAddress(VisualApplet applet, string url)
        {
            // A contained applet is shown by the page of its host.
            if (applet.HostApplet != null && url == applet.ViewUrl)
                return ViewAddress(applet.HostApplet);
            url = url ?? "";
            if (url.EndsWith(".ascx", StringComparison.OrdinalIgnoreCase))
                url = "~/View.aspx";
            return VirtualPathUtility.ToAbsolute(url, HttpRuntime.AppDomainAppVirtualPath ?? "/")
                + "?vid=" + applet.VContext.InstanceId;
        }
    }
}
