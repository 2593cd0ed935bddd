// Part of the replacement of the platform, written from its callers.
using Welririx.Core.Business;

namespace Welririx.Core
{
    /// <summary>
    /// A handler of an event, the formula written for it: one row of CORE.EVENTHANDLER.
    /// </summary>
    public class EventHandler : Component, IEventHandler
    {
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
            get { return Get<string>("HandlerDisplayName"); }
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
    }

    /// <summary>
    /// Handlers: rows of CORE.EVENTHANDLER, in key order.
    /// </summary>
    public class EventHandlerCollection : ComponentCollection<EventHandler>, IEventHandlerCollection
    {
    }
}
