// Part of the replacement of the platform, written from its callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web;
using Welririx.Core.Business;

namespace Welririx.UI.Web
{
    /// <summary>
    /// What one live applet view knows of its request: its instance id, the control that raised
    /// the event, the posted control values and the user's session.
    /// </summary>
    public class VisualContext
    {
        public VisualContext(string instanceId)
        {
            InstanceId = instanceId;
            ControlValues = new Hashtable();
            Session = new ViewSession();
        }

        /// <summary>A context that names another live applet.</summary>
        public VisualContext(object request, Welririx.UI.Web.Controls.Page page, object response, string appletId, string moniker, object data)
            : this(appletId != null && appletId.Contains(":") ? appletId.Substring(appletId.IndexOf(':') + 1) : appletId)
        {
            Page = page;
            Data = data;
        }

        /// <summary>Data the applet's page was given.</summary>
        public object Data { get; set; }

        public string InstanceId { get; private set; }

        public string ViewID
        {
            get { return InstanceId; }
        }
        public string SourceID { get; set; }
        public Hashtable ControlValues { get; private set; }
        public ViewSession Session { get; private set; }
        public Welririx.UI.Web.Controls.Page Page { get; set; }
    }

    /// <summary>
    /// The user's session values; outside a web request (tests) they live in memory.
    /// </summary>
    public class ViewSession
    {
        private static readonly Dictionary<string, object> m_Local = new Dictionary<string, object>();

        public object this[string key]
        {
            get
            {
                if (HttpContext.Current != null && HttpContext.Current.Session != null)
                    return HttpContext.Current.Session[key];
                object value;
                return m_Local.TryGetValue(key, out value) ? value : null;
            }
            set
            {
                if (HttpContext.Current != null && HttpContext.Current.Session != null)
                    HttpContext.Current.Session[key] = value;
                else
                    m_Local[key] = value;
            }
        }

        public void Remove(string key)
        {
            if (HttpContext.Current != null && HttpContext.Current.Session != null)
                HttpContext.Current.Session.Remove(key);
            else
                m_Local.Remove(key);
        }
    }

    /// <summary>
    /// The components an applet works on, each under the id that markup binds to.
    /// </summary>
    public class CompList
    {
        private readonly Dictionary<string, object> m_Items = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public void Add(object component, string id)
        {
            m_Items[id] = component;
        }

        public void Add(string id, object component)
        {
            m_Items[id] = component;
        }

        /// <summary>Creates the component of the moniker and keeps it under the id.</summary>
        public void Add(string moniker, string id)
        {
            m_Items[id] = ComponentFactory.Create(moniker, Welririx.Core.AccessControl.AccessUser.Current);
        }

        public T GetById<T>(string id)
        {
            return (T)GetByID(id);
        }

        public object GetByID(string id)
        {
            object item;
            return id != null && m_Items.TryGetValue(id, out item) ? item : null;
        }

        public object GetById(string id)
        {
            return GetByID(id);
        }

        public void Clear()
        {
            m_Items.Clear();
        }
    }
}
