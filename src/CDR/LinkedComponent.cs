using System;
using System.Collections.Generic;
using Welririx.Core;
using Welririx.Core.Business;

namespace Welririx.CDR
{
    /// <summary>
    /// A component whose reference properties are kept objects: the component such a property
    /// returns is made once (loaded from the reference column) and stays the same instance, so
    /// callers may set its key or fields ("PlanCopy.PlanCopyKey = 5", "CurrentLocation.Code =
    /// VAULT") and the reference column follows it whenever it is read or saved. Paths through a
    /// kept reference ("CommonPlanCopy.CurrentLocation.Code") read and write the kept object;
    /// writing the reference column itself ("Contact" = 7) drops it, and loading drops them all.
    /// </summary>
    public abstract class LinkedComponent : Component
    {
        private readonly Dictionary<string, Component> m_Kept = new Dictionary<string, Component>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// The kept reference columns (COMMONID) and the class or interface of what they point to;
        /// ICodeDescription stands for a plain code row of the referenced table.
        /// </summary>
        protected abstract IDictionary<string, Type> KeptReferences { get; }

        /// <summary>The column value a reference holds when its kept object has no key (default null).</summary>
        protected virtual object NoneValue(string column)
        {
            return null;
        }

        /// <summary>The kept component of a reference column, made and loaded on first use.</summary>
        protected T Kept<T>(string column) where T : class
        {
            Component kept;
            if (m_Kept.TryGetValue(column, out kept))
                return kept as T;
            kept = NewKept(column);
            MetaColumn reference = Table.FindColumn(column).References;
            object value = Get<object>(column);
            if (!IsEmpty(value))
            {
                kept.SetProperty(reference.CommonId, value);
                if (reference.IsPrimaryKey)
                    kept.LoadByKey();
                else
                    kept.LoadByID();
            }
            m_Kept[column] = kept;
            return kept as T;
        }

        /// <summary>Points a reference at a copy of the component (null: at nothing).</summary>
        protected void SetKept(string column, IComponent value)
        {
            m_Kept.Remove(column);
            if (value != null)
            {
                Component copy = NewKept(column);
                copy.CopyFrom(value, true, false, false, false);
                m_Kept[column] = copy;
                SyncKept(column);
            }
            else
                Set(column, NoneValue(column));
        }

        /// <summary>Sets a key column; another key than the one held drops every other value first. 0 or less is no key.</summary>
        protected void SetKey(string column, int value)
        {
            int held = Get<int>(column);
            if (held > 0 && held != value)
                Clear();
            Set(column, value > 0 ? (object)value : null);
        }

        protected DateTime GetDate(string column)
        {
            return Get<DateTime>(column);
        }

        /// <summary>NullDefault.DateTimeDefault stores no date.</summary>
        protected void SetDate(string column, DateTime value)
        {
            Set(column, value == NullDefault.DateTimeDefault ? (object)null : value);
        }

        /// <summary>Writes every kept object's key into its reference column.</summary>
        protected void SyncKept()
        {
            foreach (string column in new List<string>(m_Kept.Keys))
                SyncKept(column);
        }

        private void SyncKept(string column)
        {
            Component kept;
            if (!m_Kept.TryGetValue(column, out kept))
                return;
            object value = kept.GetProperty(Table.FindColumn(column).References.CommonId);
            Set(column, IsEmpty(value) ? NoneValue(column) : value);
        }

        private Component NewKept(string column)
        {
            Type type;
            if (!KeptReferences.TryGetValue(column, out type))
                throw new ArgumentException(Table + "." + column + " is no kept reference.");
            Component kept = type == typeof(ICodeDescription)
                ? new CodeDescription("Welririx." + Table.FindColumn(column).References.Table, UserInfo)
                : ComponentFactory.Create(type, UserInfo) as Component;
            if (kept == null)
                throw new InvalidOperationException("No component class for " + type + ".");
            return kept;
        }

        private static bool IsEmpty(object value)
        {
            return value == null || value is DBNull || (value is string && ((string)value).Trim().Length == 0) ||
                   (value is int && (int)value == 0);
        }

        /// <summary>The kept reference a path starts with (after an optional leading table name), and the rest.</summary>
        private string KeptStep(string path, out string rest)
        {
            rest = null;
            string[] steps = (path ?? "").Split(new[] { '.' }, 2);
            if (steps.Length == 2 && string.Equals(steps[0], Table.CommonId, StringComparison.OrdinalIgnoreCase) &&
                !KeptReferences.ContainsKey(steps[0]))
                steps = steps[1].Split(new[] { '.' }, 2);
            if (!KeptReferences.ContainsKey(steps[0]))
                return null;
            rest = steps.Length == 2 ? steps[1] : null;
            return steps[0];
        }

        public override object GetProperty(string path)
        {
            string rest;
            string step = KeptStep(path, out rest);
            if (step != null && rest != null)
                return Kept<IComponent>(step).GetProperty(rest);
            if (step != null)
                SyncKept(step);
            return base.GetProperty(path);
        }

        public override Result SetProperty(string name, object value)
        {
            string rest;
            string step = KeptStep(name, out rest);
            if (step != null && rest != null)
                return Kept<IComponent>(step).SetProperty(rest, value);
            if (step != null)
                m_Kept.Remove(step);
            return base.SetProperty(name, value);
        }

        public override Result LoadByKey()
        {
            m_Kept.Clear();
            return base.LoadByKey();
        }

        public override Result LoadByID()
        {
            m_Kept.Clear();
            return base.LoadByID();
        }

        public override Result Clear()
        {
            m_Kept.Clear();
            return base.Clear();
        }

        public override Result Add()
        {
            SyncKept();
            return base.Add();
        }

        public override Result Update()
        {
            SyncKept();
            return base.Update();
        }

        /// <summary>Copies the values; kept objects are dropped, so references follow the copied columns.</summary>
        public override Result CopyFrom(IComponent source, bool copyKey, bool option2, bool option3, bool option4)
        {
            LinkedComponent linked = source as LinkedComponent;
            if (linked != null)
                linked.SyncKept();
            m_Kept.Clear();
            return base.CopyFrom(source, copyKey, option2, option3, option4);
        }
    }

    /// <summary>
    /// A row of a code table (statuses, review types, plan copy types): its code and description.
    /// </summary>
    public interface ICodeDescription : IComponent
    {
        string Code { get; }
        string Description { get; }
    }

    public class CodeDescription : Component, ICodeDescription
    {
        protected CodeDescription()
        {
        }

        /// <summary>A row of the code table the moniker names ("Welririx.Building.ReviewType").</summary>
        public CodeDescription(string moniker, Welririx.Core.AccessControl.IAccessUser user)
            : base(moniker, user)
        {
        }

        public string Code
        {
            get { return Get<string>("Code") ?? ""; }
        }

        public string Description
        {
            get { return Get<string>("Description") ?? ""; }
        }
    }
}
