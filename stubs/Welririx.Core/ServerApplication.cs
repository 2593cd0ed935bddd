// Part of the replacement of the platform, written from its callers.
using System;
using Welririx.Core.AccessControl;
using Welririx.Core.Business;

namespace Welririx.Core
{
    /// <summary>
    /// The application's services: component creation, dates and localized strings.
    /// </summary>
    public static class ServerApplication
    {
        private static readonly StringTable m_Strings = new StringTable();

        public static StringTable Strings
        {
            get { return m_Strings; }
        }

        public static T NewComponent<T>()
        {
            return (T)ComponentFactory.Create(typeof(T), AccessUser.Current);
        }

        public static IComponent NewComponent(string moniker, IAccessUser user)
        {
            return ComponentFactory.Create(moniker, user) as IComponent;
        }

        public static IComponent NewComponent(string moniker, IComponent parent, IAccessUser user)
        {
            return ComponentFactory.Create(moniker, user) as IComponent;
        }

        public static DateTime GetDateToday()
        {
            return DateTime.Today;
        }

        public static DateTime GetDateNow()
        {
            return DateTime.Now;
        }
    }
}
