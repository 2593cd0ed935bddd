// Part of the replacement of the platform, written from its callers.
using Welririx.Core.Business;

namespace Welririx.Core
{
    /// <summary>
    /// A handler of an event, the formula written for it: one row of CORE.EVENTHANDLER.
    /// </summary>
    public class EventHandler : Component, IEventHandler
    {
        private const int m_NoEvent = 1;
        private WelririxEvent m_Event;

        public int HandlerKey
        {
            get { return Get<int>("HandlerKey"); }
            set { Set("HandlerKey", value); }
        }

        public int EventKey
        {
            get { return Get<int>("EventKey"); }
            set { Set("EventKey", value); }
        }

        public string HandlerDisplayName
        {
            get { return Get<string>("HandlerDisplayName") ?? ""; }
            set { Set("HandlerDisplayName", value); }
        }

        /// <summary>The name of the method the formula is, an identifier made from the display name.</summary>
        public string MethodName
        {
            get { return Get<string>("MethodName"); }
            set { Set("MethodName", value); }
        }

        /// <summary>The formula's text.</summary>
        public string Formula
        {
            get { return Get<string>("Formula"); }
            set { Set("Formula", value); }
        }

        public IWelririxEvent Event
        {
            get
            {
                if (m_Event == null)
                {
                    m_Event = new WelririxEvent { UserInfo = UserInfo };
                    ResetEvent();
                }
                return m_Event;
            }
        }

        public override Result LoadByKey()
        {
            Result result = base.LoadByKey();
            ResetEvent();
            return result;
        }

        public override Result Clear()
        {
            Result result = base.Clear();
            ResetEvent();
            return result;
        }

        public override Result LoadByID()
        {
            int eventKey = Event.EventKey;
            if (eventKey <= m_NoEvent || HandlerDisplayName.Length == 0)
                return Result.NoDataFound;
            EventHandlerCollection found = new EventHandlerCollection { UserInfo = UserInfo };
            found.SetProperty("EventKey", eventKey);
            found.SetProperty("HandlerDisplayName", HandlerDisplayName);
            Result result = found.Load();
            if (result.HasFailed || result.IsNoDataFound)
                return result;
            HandlerKey = found[0].HandlerKey;
            return LoadByKey();
        }

        /// <summary>
        /// Points the kept event at the stored EventKey (1 when none) and loads a real one.
        /// </summary>
        private void ResetEvent()
        {
            if (m_Event == null)
                return;
            int key = EventKey;
            m_Event.Clear();
            m_Event.EventKey = System.Math.Max(key, m_NoEvent);
            if (key > m_NoEvent)
                m_Event.LoadByKey();
        }
    }

    /// <summary>
    /// Handlers: rows of CORE.EVENTHANDLER, in key order.
    /// </summary>
    public class EventHandlerCollection : ComponentCollection<EventHandler>, IEventHandlerCollection
    {
    }
}
