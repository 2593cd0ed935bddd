// Part of the replacement of the platform, written from its callers.
using System;
using Welririx.Core.AccessControl;
using Welririx.Core.Business;
using Welririx.Core.Configuration;

namespace Welririx.Core
{
    /// <summary>
    /// The application's services: component creation, dates, localized strings and enumeration texts.
    /// </summary>
    public static class ServerApplication
    {
        private static readonly StringTable m_Strings = new StringTable();

        public static StringTable Strings
        {
            get { return m_Strings; }
        }

        private static readonly ConfigContext m_ConfigContext = new ConfigContext();

        /// <summary>The configuration sections by name.</summary>
        public static ConfigContext ConfigContext
        {
            get { return m_ConfigContext; }
        }

        private static readonly EnumerationsConfig m_EnumerationsConfig = new EnumerationsConfig();

        /// <summary>The display texts of enumerations.</summary>
        public static EnumerationsConfig EnumerationsConfig
        {
            get { return m_EnumerationsConfig; }
        }

        /// <summary>
        /// A service by its interface: an instance of the non-abstract loaded class implementing it
        /// (found as ComponentFactory finds component classes); default (null) when none does.
        /// </summary>
        public static T Resolve<T>()
        {
            object service = ComponentFactory.Create(typeof(T), AccessUser.Current);
            return service is T ? (T)service : default(T);
        }

        public static T NewComponent<T>()
        {
            return (T)ComponentFactory.Create(typeof(T), AccessUser.Current);
        }

        public static IComponent NewComponent(string moniker, IAccessUser user)
        {
            return ComponentFactory.Create(moniker, user) as IComponent;
        }

        /// <summary>A new component of the parent: its references to the parent's table hold the parent's key.</summary>
        public static IComponent NewComponent(string moniker, IComponent parent, IAccessUser user)
        {
            IComponent component = ComponentFactory.Create(moniker, user) as IComponent;
            Component child = component as Component, owner = parent as Component;
            if (child != null && owner != null)
                foreach (MetaColumn column in child.Table.Columns)
                    if (column.References != null && column.References.Table == owner.Table)
                        child.SetProperty(column.CommonId, owner.GetProperty(column.References.CommonId));
            return component;
        }

        /// <summary>
        /// Resolves a component moniker; NoDataFound when no table of the metadata has it.
        /// </summary>
        public static Result GetMoniker(string moniker, ref Moniker resolved)
        {
            if (Metadata.FindTable(moniker) == null)
                return Result.NoDataFound;
            resolved = new Moniker(moniker);
            return Result.Success;
        }

        /// <summary>
        /// The agency's extensions of a product page; this installation has none.
        /// </summary>
        public static Result GetPageExtensionCollection(string product, string applet, string pageName, ref AgencyPageExtensionColl coll)
        {
            return Result.Success;
        }

        public static Result GetPageExtensionCollection(System.Collections.ArrayList classNames, ref AgencyPageExtensionColl coll)
        {
            return Result.Success;
        }

        /// <summary>
        /// Runs one event handler (a formula) for a context component; this installation runs no
        /// formulas, so the return value stays as given.
        /// </summary>
        public static Result InvokeSpecificEvent(int handlerKey, IAccessUser user, ref object returnValue, object context)
        {
            return Result.Success;
        }

        /// <summary>The monikers of the agency's own data of a component; this installation has none.</summary>
        public static System.Collections.Generic.List<string> GetAgencyMonikers(string moniker, IAccessUser user, bool includeCollections)
        {
            return new System.Collections.Generic.List<string>();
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

    public class ConfigContext
    {
        /// <summary>The configuration of the name; null when there is none.</summary>
        public object GetConfig(string name)
        {
            return null;
        }
    }
}
