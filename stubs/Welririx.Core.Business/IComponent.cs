// Part of the replacement of the platform, written from its callers.
using System.Collections;
using Welririx.Core.AccessControl;
using Welririx.Core.Data;

namespace Welririx.Core.Business
{
    /// <summary>
    /// A business object: one row of one table, addressed by its moniker "Welririx.Family.Table".
    /// </summary>
    public interface IComponent
    {
        string MonikerName { get; }
        object PrimaryKey { get; set; }
        IAccessUser UserInfo { get; }
        object GetProperty(string path);
        T GetProperty<T>(string path);
        Result SetProperty(string name, object value);
        Result Load();
        Result LoadByKey();

        /// <summary>Reads the row that the identifying values set so far name (e.g. ApplicationNumber).</summary>
        Result LoadByID();
        Result Add();
        Result Update();
        Result Delete();
        Result Clear();

        /// <summary>
        /// Opens the named component transaction: every component saved until its Commit or
        /// RollBack joins one database transaction. A name begun inside another shares the outer one.
        /// </summary>
        Result BeginTransaction(string name);
        Result CommitTransaction(string name);
        Result RollBackTransaction(string name);
    }

    /// <summary>What can be read of any component.</summary>
    public interface IReadOnlyComponent
    {
        string MonikerName { get; }
    }

    /// <summary>
    /// Rows of one table.
    /// </summary>
    public interface IComponentCollection : IEnumerable
    {
        string MonikerName { get; }
        object Parent { get; set; }
        int Count { get; }

        /// <summary>The product family of its table.</summary>
        string TablesProductFamily { get; }

        /// <summary>The most rows Load reads; 0: all (Load always reads all).</summary>
        int MaxRecords { get; set; }
        IComponent this[int index] { get; }
        Result Add(IComponent component);

        /// <summary>Takes the element out of the list; its row stays.</summary>
        Result Remove(IComponent component);

        /// <summary>Takes the element of the key out of the list; NoDataFound when none has it.</summary>
        Result RemoveByKey(object key);

        /// <summary>The element of the key; NoDataFound when none has it.</summary>
        Result FindByKey<T>(object key, ref T component) where T : class, IComponent;
        Result SetProperty(string name, object value);
        Result Load();
        Result Load(DBOperativeCollection wheres);
    }
}
