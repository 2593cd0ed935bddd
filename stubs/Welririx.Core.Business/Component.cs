// Part of the replacement of the platform, written from its callers.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using Npgsql;
using Welririx.Core.AccessControl;
using Welririx.Core.Data;

namespace Welririx.Core.Business
{
    /// <summary>
    /// One row of one table: its column values by COMMONID. A subclass's moniker is its full type
    /// name ("Welririx.Billing.BillType": family Billing, table BillType); it may override
    /// FamilyName and TableName to map to another table. Every SQL statement takes its values as
    /// parameters and joins the open DataTransaction, if any.
    /// </summary>
    public class Component : IComponent, IReadOnlyComponent
    {
        private readonly Dictionary<string, object> m_Values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        private Dictionary<string, object> m_Saved;
        private readonly string m_Moniker;
        private MetaTable m_Table;

        /// <summary>
        /// For subclasses; ComponentFactory gives the user.
        /// </summary>
        protected Component()
        {
        }

        /// <summary>
        /// A plain row of the table the moniker names.
        /// </summary>
        public Component(string moniker, IAccessUser user)
        {
            m_Moniker = moniker;
            UserInfo = user;
        }

        internal Component(MetaTable table, IAccessUser user)
            : this("Welririx." + table, user)
        {
            m_Table = table;
        }

        public virtual string MonikerName
        {
            get { return m_Moniker ?? GetType().FullName; }
        }

        /// <summary>
        /// The product family NAME of the table: by default the moniker's part before the last.
        /// </summary>
        protected virtual string FamilyName
        {
            get { string family, table; Metadata.SplitMoniker(MonikerName, out family, out table); return family; }
        }

        /// <summary>
        /// The table COMMONID: by default the moniker's last part.
        /// </summary>
        protected virtual string TableName
        {
            get { string family, table; Metadata.SplitMoniker(MonikerName, out family, out table); return table; }
        }

        public MetaTable Table
        {
            get { return m_Table ?? (m_Table = Metadata.GetTable(FamilyName, TableName)); }
        }

        public IAccessUser UserInfo { get; internal set; }

        protected DataProvider Provider
        {
            get { return (UserInfo != null ? UserInfo.GetProvider() : null) ?? DataProvider.Default; }
        }

        public object PrimaryKey
        {
            get { return Table.PrimaryKey == null ? null : Value(Table.PrimaryKey); }
            set { Set(Table.PrimaryKey.CommonId, value); }
        }

        #region Properties

        /// <summary>
        /// A column's value; a dotted path steps through references, loading each referenced row
        /// (null when a reference is empty). A name that is no column may be a public property of
        /// the class.
        /// </summary>
        public virtual object GetProperty(string path)
        {
            string[] steps = SqlQuery.Steps(Table, path);
            string rest = string.Join(".", steps.Skip(1));
            MetaColumn column = Table.FindColumn(steps[0]);
            if (column == null)
            {
                PropertyInfo property = ClassProperty(steps[0]);
                if (property == null)
                    throw new ArgumentException(Table + " has no property " + steps[0] + ".");
                object value = property.GetValue(this, null);
                if (steps.Length == 1)
                    return value;
                IComponent component = value as IComponent;
                return component == null ? null : component.GetProperty(rest);
            }
            if (steps.Length == 1)
                return Value(column);
            if (column.References == null)
                throw new ArgumentException(column + " is not a reference (path " + path + ").");
            Component referenced = new Component(column.References.Table, UserInfo);
            return referenced.LoadWhere(column.References, Value(column)) ? referenced.GetProperty(rest) : null;
        }

        public virtual T GetProperty<T>(string path)
        {
            return ValueConverter.To<T>(GetProperty(path));
        }

        /// <summary>
        /// Sets a column (or a public property of the class), converting the value to the column's
        /// type; a blank string is null. A value that does not convert gives an error Result.
        /// </summary>
        public virtual Result SetProperty(string name, object value)
        {
            string[] steps = SqlQuery.Steps(Table, name);
            try
            {
                MetaColumn column = steps.Length == 1 ? Table.FindColumn(steps[0]) : null;
                if (column != null)
                {
                    Store(column, value);
                    return Result.Success;
                }
                PropertyInfo property = steps.Length == 1 ? ClassProperty(steps[0]) : null;
                if (property == null || !property.CanWrite)
                    return new Result(NoSuchPropertyCode, ResultSeverity.Error, Table + " has no property " + name + ".");
                property.SetValue(this, ValueConverter.To(value, property.PropertyType), null);
                return Result.Success;
            }
            catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException
                                       || ex is ArgumentException)
            {
                return new Result(WrongTypeCode, ResultSeverity.Error, "'" + value + "' is not a valid " + name + ".", ex);
            }
        }

        /// <summary>SetProperty's code for a name that is no property of the component.</summary>
        public const long NoSuchPropertyCode = 11016;

        /// <summary>SetProperty's code for a value that does not fit the property's type.</summary>
        public const long WrongTypeCode = 11017;

        /// <summary>
        /// A column's value as T (null gives default(T)).
        /// </summary>
        protected T Get<T>(string commonId)
        {
            return ValueConverter.To<T>(Value(Column(commonId)));
        }

        /// <summary>
        /// Sets a column's value, converted to its type; throws when it does not fit.
        /// </summary>
        protected void Set(string commonId, object value)
        {
            Store(Column(commonId), value);
        }

        /// <summary>
        /// The component a reference column points to, loaded; null when the reference is empty or
        /// its row is missing.
        /// </summary>
        protected T GetRef<T>(string fkColumn) where T : class
        {
            MetaColumn column = Column(fkColumn);
            object value = Value(column);
            if (value == null || column.References == null)
                return null;
            T result = ComponentFactory.Create(typeof(T), UserInfo) as T;
            Component component = result as Component;
            if (component == null || component.Table.ToString() != column.References.Table.ToString())
                throw new InvalidOperationException(typeof(T) + " is not a component of " + column.References.Table + ".");
            return component.LoadWhere(column.References, value) ? result : null;
        }

        /// <summary>
        /// Points a reference column at a component: stores its referenced column's value (its key).
        /// </summary>
        protected void SetRef(string fkColumn, IComponent component)
        {
            MetaColumn column = Column(fkColumn);
            Store(column, component == null ? null : component.GetProperty(column.References.CommonId));
        }

        private MetaColumn Column(string commonId)
        {
            MetaColumn column = Table.FindColumn(commonId);
            if (column == null)
                throw new ArgumentException(Table + " has no column " + commonId + ".");
            return column;
        }

        private object Value(MetaColumn column)
        {
            object value;
            return column != null && m_Values.TryGetValue(column.CommonId, out value) ? value : null;
        }

        private void Store(MetaColumn column, object value)
        {
            object dbValue = column.ToDbValue(value);
            m_Values[column.CommonId] = dbValue is DBNull ? null : dbValue;
        }

        private PropertyInfo ClassProperty(string name)
        {
            PropertyInfo property = GetType().GetProperty(name,
                BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
            return property != null && property.GetIndexParameters().Length == 0 ? property : null;
        }

        /// <summary>
        /// Whether a column (named by COMMONID or by its database name, e.g. "CURRENTLOC") holds
        /// another value than when the row was last read or saved; for a row never read, whether
        /// it holds a value at all. Throws when the table has no such column.
        /// </summary>
        public virtual bool IsDirty(string column)
        {
            MetaColumn meta = Table.FindColumn(column) ??
                Table.Columns.FirstOrDefault(c => string.Equals(c.Name, column, StringComparison.OrdinalIgnoreCase));
            if (meta == null)
                throw new ArgumentException(Table + " has no column " + column + ".");
            object saved = null;
            if (m_Saved != null)
                m_Saved.TryGetValue(meta.CommonId, out saved);
            return !Equals(Value(meta), saved);
        }

        /// <summary>A column's value as the row was last read or saved; null for a row never read.</summary>
        protected object SavedValue(string commonId)
        {
            object saved = null;
            if (m_Saved != null)
                m_Saved.TryGetValue(commonId, out saved);
            return saved;
        }

        private void MarkSaved()
        {
            m_Saved = new Dictionary<string, object>(m_Values, StringComparer.OrdinalIgnoreCase);
        }

        #endregion

        #region Database

        public virtual Result Load()
        {
            return LoadByKey();
        }

        /// <summary>
        /// Reads the row of the primary key; NoDataFound when the key is unset or has no row.
        /// </summary>
        public virtual Result LoadByKey()
        {
            return Guard(() => LoadWhere(Table.PrimaryKey, PrimaryKey) ? Result.Success : Result.NoDataFound);
        }

        /// <summary>
        /// Reads the first row (in key order) whose columns equal every non-key column set so far
        /// (e.g. an application number); NoDataFound, leaving the values as set, when there is none
        /// or nothing is set.
        /// </summary>
        public virtual Result LoadByID()
        {
            return Guard(() =>
            {
                List<MetaColumn> set = Table.Columns.Where(c => !c.IsPrimaryKey && Value(c) != null).ToList();
                if (set.Count == 0)
                    return Result.NoDataFound;
                SqlQuery query = new SqlQuery(Table);
                string sql = "SELECT " + SelectList(Table) + query.From + " WHERE " +
                             string.Join(" AND ", set.Select(c => "t0." + c.SqlName + " = " + query.Parameter(c, Value(c)))) +
                             (Table.PrimaryKey != null ? " ORDER BY t0." + Table.PrimaryKey.SqlName : "") + " LIMIT 1";
                bool found = DataTransaction.Run(Provider, command =>
                {
                    query.Prepare(command, sql);
                    using (NpgsqlDataReader reader = command.ExecuteReader())
                    {
                        if (!reader.Read())
                            return false;
                        Fill(reader);
                        return true;
                    }
                });
                return found ? Result.Success : Result.NoDataFound;
            });
        }

        /// <summary>
        /// Inserts the columns set so far; the new primary key is stored into the component.
        /// </summary>
        public virtual Result Add()
        {
            return Guard(() =>
            {
                SqlQuery query = new SqlQuery(Table);
                List<MetaColumn> columns = Table.Columns
                    .Where(c => m_Values.ContainsKey(c.CommonId) && !(c.IsPrimaryKey && Value(c) == null)).ToList();
                string sql = "INSERT INTO " + Table.SqlName + (columns.Count == 0 ? " DEFAULT VALUES" :
                    " (" + string.Join(", ", columns.Select(c => c.SqlName)) + ") VALUES (" +
                    string.Join(", ", columns.Select(c => query.Parameter(c, Value(c)))) + ")");
                if (Table.PrimaryKey != null)
                    sql += " RETURNING " + Table.PrimaryKey.SqlName;
                object key = DataTransaction.Run(Provider, command =>
                {
                    query.Prepare(command, sql);
                    return command.ExecuteScalar();
                });
                if (Table.PrimaryKey != null)
                    Store(Table.PrimaryKey, key);
                MarkSaved();
                return Result.Success;
            });
        }

        /// <summary>
        /// Writes the columns set or loaded to the row of the primary key; NoDataFound when no row has it.
        /// </summary>
        public virtual Result Update()
        {
            return Guard(() =>
            {
                if (PrimaryKey == null)
                    return Result.Fail(Table + ": no key to update.");
                SqlQuery query = new SqlQuery(Table);
                List<string> sets = Table.Columns.Where(c => !c.IsPrimaryKey && m_Values.ContainsKey(c.CommonId))
                    .Select(c => c.SqlName + " = " + query.Parameter(c, Value(c))).ToList();
                if (sets.Count == 0)
                    return Result.Success;
                string sql = "UPDATE " + Table.SqlName + " SET " + string.Join(", ", sets) +
                             " WHERE " + Table.PrimaryKey.SqlName + " = " + query.Parameter(Table.PrimaryKey, PrimaryKey);
                if (Execute(query, sql) == 0)
                    return Result.NoDataFound;
                MarkSaved();
                return Result.Success;
            });
        }

        /// <summary>
        /// Deletes the row of the primary key; NoDataFound when no row has it.
        /// </summary>
        public virtual Result Delete()
        {
            return Guard(() =>
            {
                if (PrimaryKey == null)
                    return Result.Fail(Table + ": no key to delete.");
                SqlQuery query = new SqlQuery(Table);
                string sql = "DELETE FROM " + Table.SqlName +
                             " WHERE " + Table.PrimaryKey.SqlName + " = " + query.Parameter(Table.PrimaryKey, PrimaryKey);
                return Execute(query, sql) > 0 ? Result.Success : Result.NoDataFound;
            });
        }

        /// <summary>
        /// Forgets every value, the key too, so that the next save adds a new row.
        /// </summary>
        public virtual Result Clear()
        {
            m_Values.Clear();
            m_Saved = null;
            return Result.Success;
        }

        public Result BeginTransaction(string name)
        {
            return Guard(() => ComponentTransaction.Begin(name, Provider));
        }

        public Result CommitTransaction(string name)
        {
            return Guard(() => ComponentTransaction.Commit(name));
        }

        public Result RollBackTransaction(string name)
        {
            return Guard(() => ComponentTransaction.RollBack(name));
        }

        /// <summary>
        /// Takes the column values of another component of the same table (its key too when
        /// copyKey); columns the source has no value for are unset here. The copy is shallow. The
        /// platform's other three copy options are accepted but not used: the one caller passes
        /// false for them.
        /// </summary>
        public virtual Result CopyFrom(IComponent source, bool copyKey, bool option2, bool option3, bool option4)
        {
            if (source == null)
                return Result.Fail(Table + ": nothing to copy from.");
            Component component = source as Component;
            return Guard(() =>
            {
                foreach (MetaColumn column in Table.Columns)
                {
                    if (column.IsPrimaryKey && !copyKey)
                        continue;
                    object value = component != null ? component.Value(component.Table.FindColumn(column.CommonId))
                                                     : source.GetProperty(column.CommonId);
                    if (value == null)
                        m_Values.Remove(column.CommonId);
                    else
                        Store(column, value);
                }
                return Result.Success;
            });
        }

        /// <summary>
        /// Loads the first row whose column holds the value; false when there is none (or the value is null).
        /// </summary>
        internal bool LoadWhere(MetaColumn column, object value)
        {
            if (column == null || value == null)
                return false;
            SqlQuery query = new SqlQuery(Table);
            string sql = "SELECT " + SelectList(Table) + query.From +
                         " WHERE t0." + column.SqlName + " = " + query.Parameter(column, value) + " LIMIT 1";
            return DataTransaction.Run(Provider, command =>
            {
                query.Prepare(command, sql);
                using (NpgsqlDataReader reader = command.ExecuteReader())
                {
                    if (!reader.Read())
                        return false;
                    Fill(reader);
                    return true;
                }
            });
        }

        /// <summary>
        /// Takes the values of a row selected with SelectList.
        /// </summary>
        internal void Fill(IDataRecord record)
        {
            m_Values.Clear();
            for (int i = 0; i < Table.Columns.Count; i++)
                m_Values[Table.Columns[i].CommonId] = record.IsDBNull(i) ? null : record.GetValue(i);
            MarkSaved();
        }

        internal static string SelectList(MetaTable table)
        {
            return string.Join(", ", table.Columns.Select(c => "t0." + c.SqlName));
        }

        private int Execute(SqlQuery query, string sql)
        {
            return DataTransaction.Run(Provider, command =>
            {
                query.Prepare(command, sql);
                return command.ExecuteNonQuery();
            });
        }

        /// <summary>
        /// Runs a database step, turning its exception into an error Result.
        /// </summary>
        protected static Result Guard(Func<Result> step)
        {
            try
            {
                return step();
            }
            catch (Exception ex)
            {
                return new Result(-1L, ResultSeverity.Error, ex.Message, ex);
            }
        }

        #endregion
    }
}
