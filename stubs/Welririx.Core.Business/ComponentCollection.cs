// Part of the replacement of the platform, written from its callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Npgsql;
using Welririx.Core.AccessControl;
using Welririx.Core.Data;

namespace Welririx.Core.Business
{
    /// <summary>
    /// Rows of one table. The collection's moniker ends in "Collection"; its elements' moniker is
    /// the same without it ("Welririx.CDR.JournalSetupCollection" holds "Welririx.CDR.JournalSetup").
    /// It is also a component, as callers take collections from NewComponent(moniker) (typed
    /// IComponent): its properties are its Load filters; Add() adds the elements not yet stored,
    /// Update() and Delete() act on every element.
    /// </summary>
    public class ComponentCollection : IComponentCollection, IComponent
    {
        private readonly List<IComponent> m_Items = new List<IComponent>();
        private readonly List<KeyValuePair<string, object>> m_Filters = new List<KeyValuePair<string, object>>();
        private readonly string m_Moniker;
        private MetaTable m_Table;

        /// <summary>
        /// For subclasses; ComponentFactory gives the user.
        /// </summary>
        protected ComponentCollection()
        {
        }

        public ComponentCollection(string moniker, IAccessUser user)
        {
            m_Moniker = moniker;
            UserInfo = user;
        }

        public virtual string MonikerName
        {
            get { return m_Moniker ?? GetType().FullName; }
        }

        /// <summary>
        /// The moniker of the elements: the collection's without its "Collection" ending.
        /// </summary>
        protected virtual string ElementMoniker
        {
            get
            {
                string moniker = MonikerName;
                return moniker.EndsWith("Collection", StringComparison.OrdinalIgnoreCase)
                    ? moniker.Substring(0, moniker.Length - "Collection".Length) : moniker;
            }
        }

        public IAccessUser UserInfo { get; internal set; }

        public object Parent { get; set; }

        public MetaTable Table
        {
            get { return m_Table ?? (m_Table = NewElement().Table); }
        }

        public string TablesProductFamily
        {
            get { return Table.Family.Name; }
        }

        public int MaxRecords { get; set; }

        public int Count
        {
            get { return m_Items.Count; }
        }

        public IComponent this[int index]
        {
            get { return m_Items[index]; }
        }

        /// <summary>
        /// Adds the component to the database, then to the list.
        /// </summary>
        public Result Add(IComponent component)
        {
            Result result = component.Add();
            if (result.IsSuccess)
                m_Items.Add(component);
            return result;
        }

        /// <summary>
        /// Puts a component in the list without storing it (for collections kept in memory until
        /// their owner is saved).
        /// </summary>
        protected void AddToList(IComponent component)
        {
            m_Items.Add(component);
        }

        public Result Remove(IComponent component)
        {
            return RemoveFromList(component) ? Result.Success : Result.NoDataFound;
        }

        public Result RemoveByKey(object key)
        {
            IComponent component = null;
            Result result = FindByKey(key, ref component);
            return result.IsNoDataFound ? result : Remove(component);
        }

        public Result FindByKey<T>(object key, ref T component) where T : class, IComponent
        {
            component = m_Items.FirstOrDefault(c => Convert.ToString(c.PrimaryKey) == Convert.ToString(key)) as T;
            return component == null ? Result.NoDataFound : Result.Success;
        }

        /// <summary>Drops a component deleted elsewhere from the loaded rows.</summary>
        public bool Forget(IComponent component)
        {
            return RemoveFromList(component);
        }

        /// <summary>
        /// Takes a component out of the list without deleting its row; false when it is not there.
        /// </summary>
        protected bool RemoveFromList(IComponent component)
        {
            return m_Items.Remove(component);
        }

        /// <summary>
        /// Sets a filter for Load: only rows whose column (or path) equals the value.
        /// </summary>
        public Result SetProperty(string name, object value)
        {
            m_Filters.RemoveAll(f => string.Equals(f.Key, name, StringComparison.OrdinalIgnoreCase));
            m_Filters.Add(new KeyValuePair<string, object>(name, value));
            return Result.Success;
        }

        public Result Load()
        {
            return Load(null);
        }

        /// <summary>
        /// Replaces the list by the rows that match the filters and the criteria, in key order;
        /// NoDataFound (a success) when there are none.
        /// </summary>
        public virtual Result Load(DBOperativeCollection wheres)
        {
            m_Items.Clear();
            try
            {
                DBOperativeCollection all = new DBOperativeCollection();
                foreach (KeyValuePair<string, object> filter in m_Filters)
                    all.Add(new IDOperativeByCommonID(Table.Family.Name, filter.Key, ComparisonOperator.Equal, filter.Value));
                if (wheres != null)
                    foreach (DBOperative item in wheres)
                        all.Add(item);

                SqlQuery query = new SqlQuery(Table);
                string where = query.Where(all);
                string sql = "SELECT " + Component.SelectList(Table) + query.From +
                             (where.Length > 0 ? " WHERE " + where : "") +
                             (Table.PrimaryKey != null ? " ORDER BY t0." + Table.PrimaryKey.SqlName : "");
                DataProvider provider = (UserInfo != null ? UserInfo.GetProvider() : null) ?? DataProvider.Default;
                DataTransaction.Run(provider, command =>
                {
                    query.Prepare(command, sql);
                    using (NpgsqlDataReader reader = command.ExecuteReader())
                        while (reader.Read())
                        {
                            Component element = NewElement();
                            element.Fill(reader);
                            m_Items.Add(element);
                        }
                    return 0;
                });
                return m_Items.Count == 0 ? Result.NoDataFound : Result.Success;
            }
            catch (Exception ex)
            {
                m_Items.Clear();
                return new Result(-1L, ResultSeverity.Error, ex.Message, ex);
            }
        }

        /// <summary>
        /// A new, empty element.
        /// </summary>
        protected virtual Component NewElement()
        {
            Component element = ComponentFactory.Create(ElementMoniker, UserInfo) as Component;
            if (element == null)
                throw new InvalidOperationException("No component " + ElementMoniker + ".");
            return element;
        }

        public IEnumerator GetEnumerator()
        {
            return m_Items.GetEnumerator();
        }

        #region As a component

        object IComponent.PrimaryKey
        {
            get { return null; }
            set { }
        }

        /// <summary>
        /// The value of a Load filter; null when none is set.
        /// </summary>
        public object GetProperty(string path)
        {
            return m_Filters.Where(f => string.Equals(f.Key, path, StringComparison.OrdinalIgnoreCase))
                .Select(f => f.Value).FirstOrDefault();
        }

        public T GetProperty<T>(string path)
        {
            return ValueConverter.To<T>(GetProperty(path));
        }

        Result IComponent.LoadByKey()
        {
            return Load();
        }

        Result IComponent.LoadByID()
        {
            return Load();
        }

        /// <summary>Adds the elements that have no key yet.</summary>
        Result IComponent.Add()
        {
            return m_Items.Where(c => c.PrimaryKey == null).Aggregate(Result.Success, (r, c) => r + c.Add());
        }

        Result IComponent.Update()
        {
            return m_Items.Aggregate(Result.Success, (r, c) => r + c.Update());
        }

        Result IComponent.Delete()
        {
            return m_Items.Aggregate(Result.Success, (r, c) => r + c.Delete());
        }

        /// <summary>
        /// Empties the list; the filters stay.
        /// </summary>
        public Result Clear()
        {
            m_Items.Clear();
            return Result.Success;
        }

        public Result BeginTransaction(string name)
        {
            return ComponentTransaction.Begin(name, (UserInfo != null ? UserInfo.GetProvider() : null) ?? DataProvider.Default);
        }

        public Result CommitTransaction(string name)
        {
            return ComponentTransaction.Commit(name);
        }

        public Result RollBackTransaction(string name)
        {
            return ComponentTransaction.RollBack(name);
        }

        #endregion
    }

    /// <summary>
    /// Rows of one table as elements of class or interface T.
    /// </summary>
    public class ComponentCollection<T> : ComponentCollection, IEnumerable<T> where T : class
    {
        protected ComponentCollection()
        {
        }

        public ComponentCollection(IAccessUser user)
            : base(typeof(T).FullName + "Collection", user)
        {
        }

        public new T this[int index]
        {
            get { return (T)(object)base[index]; }
        }

        protected override Component NewElement()
        {
            Component element = ComponentFactory.Create(typeof(T), UserInfo) as Component;
            if (element == null)
                throw new InvalidOperationException("No component class for " + typeof(T) + ".");
            return element;
        }

        public new IEnumerator<T> GetEnumerator()
        {
            for (int i = 0; i < Count; i++)
                yield return this[i];
        }

        IEnumerator<T> IEnumerable<T>.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
