// Part of the replacement of the platform, written from its callers.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Welririx.Core.AccessControl;

namespace Welririx.Core.Business
{
    /// <summary>
    /// Creates components and collections by moniker or by class or interface.
    /// </summary>
    public static class ComponentFactory
    {
        private static readonly ConcurrentDictionary<string, Type> m_ByMoniker = new ConcurrentDictionary<string, Type>();
        private static readonly ConcurrentDictionary<Type, Type> m_ByInterface = new ConcurrentDictionary<Type, Type>();

        /// <summary>
        /// The component (or collection) a moniker names: the loaded class whose full name it is;
        /// else, for a table that METADATA names, a plain Component, or for "…Collection" of such a
        /// table a plain ComponentCollection. Null when nothing fits.
        /// </summary>
        public static object Create(string moniker, IAccessUser user)
        {
            if (string.IsNullOrEmpty(moniker))
                return null;
            Type type = m_ByMoniker.GetOrAdd(moniker, FindClass);
            if (type != null)
                return Instantiate(type, user);
            if (moniker.EndsWith("Collection", StringComparison.OrdinalIgnoreCase))
            {
                string element = moniker.Substring(0, moniker.Length - "Collection".Length);
                if (m_ByMoniker.GetOrAdd(element, FindClass) != null || Metadata.FindTable(element) != null)
                    return new ComponentCollection(moniker, user);
            }
            return Metadata.FindTable(moniker) != null ? new Component(moniker, user) : null;
        }

        /// <summary>
        /// A component of the class, or of the non-abstract loaded class implementing the interface
        /// (or deriving from the abstract class); null when there is none.
        /// </summary>
        public static object Create(Type type, IAccessUser user)
        {
            Type concrete = type.IsInterface || type.IsAbstract ? m_ByInterface.GetOrAdd(type, FindImplementation) : type;
            return concrete == null ? null : Instantiate(concrete, user);
        }

        private static object Instantiate(Type type, IAccessUser user)
        {
            object instance = Activator.CreateInstance(type, true);
            Component component = instance as Component;
            if (component != null)
                component.UserInfo = user;
            ComponentCollection collection = instance as ComponentCollection;
            if (collection != null)
                collection.UserInfo = user;
            return instance;
        }

        private static Type FindClass(string moniker)
        {
            return Creatable().FirstOrDefault(t => t.FullName == moniker &&
                (typeof(IComponent).IsAssignableFrom(t) || typeof(IComponentCollection).IsAssignableFrom(t)));
        }

        /// <summary>
        /// Prefers the class named as the interface without its "I" (IBillType → BillType).
        /// </summary>
        private static Type FindImplementation(Type type)
        {
            List<Type> candidates = Creatable().Where(type.IsAssignableFrom).OrderBy(t => t.FullName).ToList();
            string name = type.IsInterface && type.Name.StartsWith("I") ? type.Name.Substring(1) : null;
            return candidates.FirstOrDefault(t => t.Name == name) ?? candidates.FirstOrDefault();
        }

        /// <summary>
        /// Non-abstract classes with a parameterless constructor in the loaded assemblies other than
        /// the framework's.
        /// </summary>
        private static IEnumerable<Type> Creatable()
        {
            string[] skipped = { "mscorlib", "System", "Microsoft", "Mono", "Npgsql", "netstandard", "xunit" };
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly.IsDynamic || skipped.Any(s => assembly.GetName().Name.StartsWith(s, StringComparison.OrdinalIgnoreCase)))
                    continue;
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException ex)
                {
                    types = ex.Types.Where(t => t != null).ToArray();
                }
                foreach (Type t in types)
                    if (t.IsClass && !t.IsAbstract && !t.ContainsGenericParameters &&
                        t.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, Type.EmptyTypes, null) != null)
                        yield return t;
            }
        }
    }
}
