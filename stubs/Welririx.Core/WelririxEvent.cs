// Part of the replacement of the platform, written from its callers.
using Welririx.Core.Business;

namespace Welririx.Core
{
    /// <summary>
    /// An event of a business object: one row of CORE.WELRIRIXEVENT.
    /// </summary>
    public class WelririxEvent : Component, IWelririxEvent
    {
        private EventHandlerCollection m_Handlers;

        public int EventKey
        {
            get { return Get<int>("EventKey"); }
            set { Set("EventKey", value); }
        }

        public string ProductFamilyName
        {
            get { return Get<string>("ProductFamilyName"); }
            set { Set("ProductFamilyName", value); }
        }

        public string BusinessObjectName
        {
            get { return Get<string>("BusinessObjectName"); }
            set { Set("BusinessObjectName", value); }
        }

        public string Name
        {
            get { return Get<string>("Name"); }
            set { Set("Name", value); }
        }

        /// <summary>
        /// The handlers of the event; their Load() reads those of the current EventKey.
        /// </summary>
        public IEventHandlerCollection AssociatedEvents
        {
            get
            {
                if (m_Handlers == null)
                    m_Handlers = new EventHandlerCollection { UserInfo = UserInfo, Parent = this };
                m_Handlers.SetProperty("EventKey", EventKey);
                return m_Handlers;
            }
        }

        /// <summary>
        /// Reads the event named by ProductFamilyName, BusinessObjectName and Name (by EventKey when
        /// no name is set) and its handlers; NoDataFound, with no handlers, when there is none.
        /// </summary>
        public override Result Load()
        {
            if (!string.IsNullOrEmpty(Name))
            {
                ComponentCollection<WelririxEvent> found = new ComponentCollection<WelririxEvent>(UserInfo);
                found.SetProperty("ProductFamilyName", ProductFamilyName);
                found.SetProperty("BusinessObjectName", BusinessObjectName);
                found.SetProperty("Name", Name);
                Result result = found.Load();
                if (result.HasFailed)
                    return result;
                EventKey = result.IsNoDataFound ? 0 : found[0].EventKey;
            }
            return LoadByKey();
        }

        public override Result LoadByID()
        {
            ComponentCollection<WelririxEvent> found = new ComponentCollection<WelririxEvent>(UserInfo);
            found.SetProperty("ProductFamilyName", ProductFamilyName);
            found.SetProperty("BusinessObjectName", BusinessObjectName);
            found.SetProperty("Name", Name);
            Result result = found.Load();
            if (result.HasFailed || result.IsNoDataFound)
                return result;
            EventKey = found[0].EventKey;
            return LoadByKey();
        }

        public override Result LoadByKey()
        {
            Result result = base.LoadByKey();
            if (result.HasFailed)
                return result;
            Result handlers = AssociatedEvents.Load();
            return handlers.HasFailed ? handlers : result;
        }
    }
}
