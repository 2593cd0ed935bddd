// Part of the replacement of the platform, written from its callers.
using System;
using System.Collections.Generic;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.Business;

namespace Welririx.UI.Web
{
    /// <summary>
    /// The base of every applet: its state values, components, user and place in the site.
    /// </summary>
    public abstract class Applet
    {
        private readonly Dictionary<string, object> m_State = new Dictionary<string, object>();
        private readonly CompList m_CompList = new CompList();

        protected Applet()
        {
            VContext = new VisualContext(Guid.NewGuid().ToString("N"));
        }

        /// <summary>
        /// The applet's moniker: its full type name.
        /// </summary>
        public string AppletMoniker
        {
            get { return GetType().FullName; }
        }

        public VisualContext VContext { get; private set; }

        public CompList CompList
        {
            get { return m_CompList; }
        }

        public IAccessUser CurrentUser
        {
            get { return AccessUser.Current; }
        }

        /// <summary>
        /// The site folder of the applet's namespace: "Welririx.CDR.Building" gives "~/CDR/Building".
        /// </summary>
        public string PagePath
        {
            get
            {
                string ns = GetType().Namespace;
                if (ns.StartsWith("Welririx.")) ns = ns.Substring("Welririx.".Length);
                return "~/" + ns.Replace('.', '/');
            }
        }

        public object GetStateValue(string key)
        {
            object value;
            return m_State.TryGetValue(key, out value) ? value : null;
        }

        public void SaveStateValue(string key, object value)
        {
            m_State[key] = value;
        }

        public void ClearStateValue(string key)
        {
            m_State.Remove(key);
        }

        public T NewComponent<T>()
        {
            return (T)ComponentFactory.Create(typeof(T), CurrentUser);
        }

        public IComponent NewComponent(string moniker)
        {
            return ComponentFactory.Create(moniker, CurrentUser) as IComponent;
        }

        public IComponent NewComponent(string moniker, IAccessUser user)
        {
            return ComponentFactory.Create(moniker, user) as IComponent;
        }

        public string LoadLocalString(string resId)
        {
            return ServerApplication.Strings.LoadLocalString(resId);
        }

        /// <summary>Replaces the text when the string is found; NoDataFound otherwise.</summary>
        public Result LoadLocalString(ref string text, string resId)
        {
            Result result = ServerApplication.Strings.LoadLocalString(ref text, resId);
            return result.IsSuccess ? result : Result.NoDataFound;
        }

        /// <summary>The string with the arguments in its {0} places; NoDataFound when there is none.</summary>
        public Result LoadLocalString(ref string text, string resId, params object[] args)
        {
            Result result = LoadLocalString(ref text, resId);
            if (result.IsSuccess && !result.IsNoDataFound) text = string.Format(text, args);
            return result;
        }

        public Result LoadStringFromResourceFile(ref string text, string resId, string resourceNamespace)
        {
            return ServerApplication.Strings.LoadStringFromResourceFile(ref text, resId, resourceNamespace);
        }

        public string LoadLocalString(string resId, Type scope)
        {
            return ServerApplication.Strings.LoadLocalString(resId);
        }

        /// <summary>The string with the arguments in its {0} places.</summary>
        public string LoadLocalString(string resId, Type scope, params object[] args)
        {
            return string.Format(LoadLocalString(resId, scope), args);
        }
    }
}
