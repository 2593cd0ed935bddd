using System;
using System.Linq;
using System.Reflection;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.Business;

namespace Welririx.CDR
{
    /// <summary>
    /// Values a screen keeps in memory to search or show by (no table): a component whose
    /// properties are its class's public properties, for binding and CompList. Nothing is read
    /// from or written to the database; Load, Add, Update and Delete just succeed, Clear resets
    /// every property.
    /// </summary>
    public abstract class CriteriaComponent : IComponent
    {
        public virtual string MonikerName
        {
            get { return GetType().FullName; }
        }

        public object PrimaryKey
        {
            get { return null; }
            set { }
        }

        public IAccessUser UserInfo
        {
            get { return AccessUser.Current; }
        }

        /// <summary>A property's value; a dotted path steps into a property that is a component.</summary>
        public object GetProperty(string path)
        {
            string[] steps = (path ?? "").Split(new[] { '.' }, 2);
            object value = Property(steps[0]).GetValue(this, null);
            if (steps.Length == 1)
                return value;
            IComponent component = value as IComponent;
            return component == null ? null : component.GetProperty(steps[1]);
        }

        public T GetProperty<T>(string path)
        {
            return ValueConverter.To<T>(GetProperty(path));
        }

        /// <summary>Sets a property, converting the value to its type (blank: the type's default).</summary>
        public Result SetProperty(string name, object value)
        {
            PropertyInfo property;
            try
            {
                property = Property(name);
            }
            catch (ArgumentException ex)
            {
                return new Result(Component.NoSuchPropertyCode, ResultSeverity.Error, ex.Message);
            }
            try
            {
                property.SetValue(this, ValueConverter.To(value, property.PropertyType) ?? Default(property.PropertyType), null);
                return Result.Success;
            }
            catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException || ex is ArgumentException)
            {
                return new Result(Component.WrongTypeCode, ResultSeverity.Error, "'" + value + "' is not a valid " + name + ".", ex);
            }
        }

        public Result Load() { return Result.Success; }
        public Result LoadByKey() { return Result.Success; }
        public Result LoadByID() { return Result.Success; }
        public Result Add() { return Result.Success; }
        public Result Update() { return Result.Success; }
        public Result Delete() { return Result.Success; }
        public Result BeginTransaction(string name) { return Result.Success; }
        public Result CommitTransaction(string name) { return Result.Success; }
        public Result RollBackTransaction(string name) { return Result.Success; }

        public Result Clear()
        {
            foreach (PropertyInfo property in Properties().Where(p => p.CanWrite))
                property.SetValue(this, Default(property.PropertyType), null);
            return Result.Success;
        }

        private PropertyInfo[] Properties()
        {
            return GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.DeclaringType != typeof(CriteriaComponent) && p.GetIndexParameters().Length == 0).ToArray();
        }

        private PropertyInfo Property(string name)
        {
            PropertyInfo property = Properties().FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
            if (property == null)
                throw new ArgumentException(MonikerName + " has no property " + name + ".");
            return property;
        }

        private static object Default(Type type)
        {
            return type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
        }
    }

    /// <summary>The transaction the transaction viewer shows: its source text and number, for its tabs.</summary>
    public class TransactionViewerCriteria : CriteriaComponent
    {
        /// <summary>The localized source ("Payment", "Refund", "Escrow").</summary>
        public string Source { get; set; }
        public long TransactionNumber { get; set; }
    }

    /// <summary>The transaction lookup's criteria kept with the applet.</summary>
    public class LookupTransactionsCriteria : CriteriaComponent
    {
        /// <summary>The end of the searched transaction dates.</summary>
        public DateTime TransactionDateTo { get; set; }
    }
}
