/*
 * Keeps the formulas and the rate code of a fee type version as live objects, backed by columns
 * that hold their keys. Before Add or Update the keys of the kept objects are written into those
 * columns, with 1 meaning none. After LoadByKey, Clear or CopyFrom the kept objects are pointed
 * back at the stored keys and reloaded. Property paths that pass through a formula or the rate
 * code go to the kept object. The collection accepts only FeeTypeVersion objects and finds another
 * version with the same EffectiveDate.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Resources.RateTable;

namespace Welririx.CDR
{
    /// <summary>
    /// A version of a fee type (CDR.FEETYPEVERSION), in force from its EffectiveDate: how its
    /// value (Amount, a formula, or a rate code with a formula), its quantity (Quantity or a
    /// formula) and, for initial deposits, its minimum balance are found, and its minimum and
    /// maximum amounts. Formulas and the rate code are kept with the version; their keys are what
    /// Add and Update store (1, none, when unset).
    /// </summary>
    public interface IFeeTypeVersion : IComponent
    {
        /// <summary>Stored versions have keys of 1000 and up; lower keys are temporary, in memory only.</summary>
        int FeeTypeVersionKey { get; set; }

        /// <summary>The fee type, kept with the version (its key set from the version, not loaded).</summary>
        IFeeType FeeType { get; }

        CDRFeeValueCalcType ValueCalculationType { get; set; }
        CDRFeeQuantityCalcType QuantityCalculationType { get; set; }
        CDRFeeMinBalanceCalcType MinimumBalanceCalculationType { get; set; }
        double Quantity { get; set; }
        decimal MinimumBalance { get; set; }
        bool UseMinimumFeeAmount { get; set; }
        decimal MinimumFeeAmount { get; set; }
        bool UseMaximumFeeAmount { get; set; }
        decimal MaximumFeeAmount { get; set; }

        IEventHandler ValueFormula { get; }
        IEventHandler QuantityFormula { get; }
        IEventHandler MinimumBalanceFormula { get; }
        IEventHandler ValueRateTableFormula { get; }
        IRateCode ValueRateCode { get; }

        Result CopyFrom(IComponent source, bool copyKey, bool option2, bool option3, bool option4);
    }

    /// <summary>
    /// The versions of one fee type. Add and Remove change the list only: a new fee type's
    /// versions are stored with it, a stored fee type's versions one by one.
    /// </summary>
    public interface IFeeTypeVersionCollection : IEnumerable
    {
        int Count { get; }

        /// <summary>Reads the stored versions of the fee type.</summary>
        Result Load();

        /// <summary>
        /// The implementation refuses any object that is not a FeeTypeVersion with a failed Result,
        /// and otherwise only adds it to the list.
        /// </summary>
        Result Add(IFeeTypeVersion version);
        /// <summary>
        /// Gives NoDataFound when the version was not in the list.
        /// </summary>
        Result Remove(IFeeTypeVersion version);

        /// <summary>
        /// Success, giving it, when another version (another key) has the candidate's
        /// EffectiveDate; NoDataFound when none has.
        /// </summary>
        Result GetDuplicateVersion(IFeeTypeVersion candidate, ref IFeeTypeVersion existing);
    }

    public class FeeTypeVersion : Component, IFeeTypeVersion
    {
        /// <summary>
        /// Add clears keys below this so the database assigns one, while keys from 1000 up are
        /// inserted as they stand.
        /// </summary>
        public const int FirstStoredKey = 1000;
        /// <summary>
        /// Key 1 marks an unset formula or rate code, and Math.Max stores it in place of a zero or
        /// negative key.
        /// </summary>
        private const int m_None = 1;
        private const string m_RateCode = "ValueRateCode";
        /// <summary>
        /// The order matters because the four formula properties read these by index: 0 value, 1
        /// quantity, 2 minimum balance, 3 rate table.
        /// </summary>
        private static readonly string[] m_Formulas = { "ValueFormula", "QuantityFormula", "MinimumBalanceFormula", "ValueRateTableFormula" };

        /// <summary>
        /// Formulas are made on first use, one per column. Only those made here have their keys
        /// written by StoreKeptKeys, so a formula never touched leaves its column as loaded.
        /// </summary>
        private readonly Dictionary<string, IEventHandler> m_Handlers = new Dictionary<string, IEventHandler>(StringComparer.OrdinalIgnoreCase);
        private IRateCode m_ValueRateCode;
        /// <summary>
        /// Dropped by ResetKept, so the next read builds it again from the FeeType column.
        /// </summary>
        private FeeType m_FeeType;

        public int FeeTypeVersionKey
        {
            get { return Get<int>("FeeTypeVersionKey"); }
            set { Set("FeeTypeVersionKey", value); }
        }

        public IFeeType FeeType
        {
            get
            {
                if (m_FeeType == null)
                {
                    // The fee type is made but never loaded here. Its key is set only when the
                    // column holds a positive value, so a version without one gives a blank fee
                    // type.
                    m_FeeType = new FeeType { UserInfo = UserInfo };
                    int key = Get<int>("FeeType");
                    if (key > 0)
                        m_FeeType.FeeTypeKey = key;
                }
                return m_FeeType;
            }
        }

        public CDRFeeValueCalcType ValueCalculationType
        {
            get { return Get<CDRFeeValueCalcType>("ValueCalculationType"); }
            set { Set("ValueCalculationType", value); }
        }

        public CDRFeeQuantityCalcType QuantityCalculationType
        {
            get { return Get<CDRFeeQuantityCalcType>("QuantityCalculationType"); }
            set { Set("QuantityCalculationType", value); }
        }

        public CDRFeeMinBalanceCalcType MinimumBalanceCalculationType
        {
            get { return Get<CDRFeeMinBalanceCalcType>("MinimumBalanceCalculationType"); }
            set { Set("MinimumBalanceCalculationType", value); }
        }

        public double Quantity
        {
            get { return Get<double>("Quantity"); }
            set { Set("Quantity", value); }
        }

        public decimal MinimumBalance
        {
            get { return Get<decimal>("MinimumBalance"); }
            set { Set("MinimumBalance", value); }
        }

        public bool UseMinimumFeeAmount
        {
            get { return Get<bool>("UseMinimumFeeAmount"); }
            set { Set("UseMinimumFeeAmount", value); }
        }

        public decimal MinimumFeeAmount
        {
            get { return Get<decimal>("MinimumFeeAmount"); }
            set { Set("MinimumFeeAmount", value); }
        }

        public bool UseMaximumFeeAmount
        {
            get { return Get<bool>("UseMaximumFeeAmount"); }
            set { Set("UseMaximumFeeAmount", value); }
        }

        public decimal MaximumFeeAmount
        {
            get { return Get<decimal>("MaximumFeeAmount"); }
            set { Set("MaximumFeeAmount", value); }
        }

        public IEventHandler ValueFormula { get { return Formula(m_Formulas[0]); } }
        public IEventHandler QuantityFormula { get { return Formula(m_Formulas[1]); } }
        public IEventHandler MinimumBalanceFormula { get { return Formula(m_Formulas[2]); } }
        public IEventHandler ValueRateTableFormula { get { return Formula(m_Formulas[3]); } }

        public IRateCode ValueRateCode
        {
            get
            {
                if (m_ValueRateCode == null)
                {
                    // The field is assigned before ResetRateCode because that method returns at
                    // once while the field is null.
                    m_ValueRateCode = New<IRateCode>();
                    ResetRateCode();
                }
                return m_ValueRateCode;
            }
        }

        /// <summary>Paths through a formula or the rate code ("ValueFormula.HandlerDisplayName") read the kept object.</summary>
        public override object GetProperty(string path)
        {
            string rest;
            IComponent kept = KeptOf(path, out rest);
            return kept != null ? kept.GetProperty(rest) : base.GetProperty(path);
        }

        public override Result SetProperty(string name, object value)
        {
            string rest;
            IComponent kept = KeptOf(name, out rest);
            return kept != null ? kept.SetProperty(rest, value) : base.SetProperty(name, value);
        }

        /// <summary>Inserts the version; a temporary key (below 1000) is dropped so the database gives one.</summary>
        public override Result Add()
        {
            // For example, a temporary key of 5 is nulled before the insert, while a key of 1000
            // is inserted as it is.
            if (FeeTypeVersionKey < FirstStoredKey)
                Set("FeeTypeVersionKey", null);
            // Runs before base.Add so the new row carries the current keys of the kept objects,
            // not the keys they had when loaded.
            StoreKeptKeys();
            return base.Add();
        }

        public override Result Update()
        {
            StoreKeptKeys();
            return base.Update();
        }

        public override Result LoadByKey()
        {
            Result result = base.LoadByKey();
            // The reset runs after the base load so the kept objects follow the columns just read.
            // It runs even when the load fails, using whatever the columns then hold.
            ResetKept();
            return result;
        }

        public override Result Clear()
        {
            // Clearing the columns leaves every made formula and the rate code at key 1, unloaded.
            Result result = base.Clear();
            ResetKept();
            return result;
        }

        /// <summary>Takes the source's values, its formulas and rate code included.</summary>
        public override Result CopyFrom(IComponent source, bool copyKey, bool option2, bool option3, bool option4)
        {
            FeeTypeVersion version = source as FeeTypeVersion;
            // A FeeTypeVersion source first writes its kept keys into its own columns so the base
            // copy takes them. Other sources are copied as their columns stand.
            if (version != null)
                version.StoreKeptKeys();
            Result result = base.CopyFrom(source, copyKey, option2, option3, option4);
            // Points this version's kept objects at the keys just copied and reloads them.
            ResetKept();
            return result;
        }

        private IEventHandler Formula(string column)
        {
            IEventHandler formula;
            if (!m_Handlers.TryGetValue(column, out formula))
            {
                formula = New<IEventHandler>();
                ResetFormula(formula, column);
                m_Handlers[column] = formula;
            }
            return formula;
        }

        private T New<T>() where T : class
        {
            // Throws when the factory gives nothing of type T, so callers never hold a null
            // formula or rate code.
            T component = ComponentFactory.Create(typeof(T), UserInfo) as T;
            if (component == null)
                throw new InvalidOperationException("No component class implements " + typeof(T) + ".");
            return component;
        }

        private void StoreKeptKeys()
        {
            foreach (KeyValuePair<string, IEventHandler> formula in m_Handlers)
                Set(formula.Key, Math.Max(formula.Value.HandlerKey, m_None));
            if (m_ValueRateCode != null)
                Set(m_RateCode, Math.Max(m_ValueRateCode.RateCodeKey, m_None));
            // The fee type is written back only when it was built and has a positive key, so an
            // untouched FeeType column keeps its loaded value.
            if (m_FeeType != null && m_FeeType.FeeTypeKey > 0)
                Set("FeeType", m_FeeType.FeeTypeKey);
        }

        private void ResetKept()
        {
            foreach (KeyValuePair<string, IEventHandler> formula in m_Handlers)
                ResetFormula(formula.Value, formula.Key);
            ResetRateCode();
            m_FeeType = null;
        }

        /// <summary>Points a formula at the key stored in the column (1 when none) and loads a real one.</summary>
        private void ResetFormula(IEventHandler formula, string column)
        {
            // When the column holds 0 or 1, the formula gets key 1 and is not loaded. When it
            // holds 42, the formula gets key 42 and LoadByKey runs, and the result of that load is
            // not checked.
            int key = Get<int>(column);
            formula.Clear();
            formula.HandlerKey = Math.Max(key, m_None);
            if (key > m_None)
                formula.LoadByKey();
        }

        private void ResetRateCode()
        {
            if (m_ValueRateCode == null)
                return;
            // Same rule as ResetFormula: keys of 1 or less give key 1 without a load.
            int key = Get<int>(m_RateCode);
            m_ValueRateCode.Clear();
            m_ValueRateCode.RateCodeKey = Math.Max(key, m_None);
            if (key > m_None)
                m_ValueRateCode.LoadByKey();
        }

        private IComponent KeptOf(string path, out string rest)
        {
            // Formula columns are tried before the rate code column, and the first one for which
            // RestAfter gives a non-null rest wins. Reaching a formula this way creates it, so its
            // key is written on the next Add or Update.
            foreach (string column in m_Formulas)
                if ((rest = CDR.FeeType.RestAfter(path, column)) != null)
                    return Formula(column);
            rest = CDR.FeeType.RestAfter(path, m_RateCode);
            // The rate code getter also creates it on first use, so a path through ValueRateCode
            // likewise leads to its key being stored.
            return rest != null ? ValueRateCode : null;
        }
    }

    public class FeeTypeVersionCollection : ComponentCollection<FeeTypeVersion>, IFeeTypeVersionCollection
    {
        Result IFeeTypeVersionCollection.Add(IFeeTypeVersion version)
        {
            if (!(version is FeeTypeVersion))
                return Result.Fail("Not a fee type version.");
            AddToList(version);
            return Result.Success;
        }

        public Result Remove(IFeeTypeVersion version)
        {
            return RemoveFromList(version) ? Result.Success : Result.NoDataFound;
        }

        public Result GetDuplicateVersion(IFeeTypeVersion candidate, ref IFeeTypeVersion existing)
        {
            // EffectiveDate is compared through object Equals, so boxed DateTime values match by
            // value.
            object date = candidate.GetProperty("EffectiveDate");
            foreach (FeeTypeVersion version in this)
                if (!ReferenceEquals(version, candidate) && version.FeeTypeVersionKey != candidate.FeeTypeVersionKey &&
                    Equals(version.GetProperty("EffectiveDate"), date))
                {
                    existing = version;
                    return Result.Success;
                }
            return Result.NoDataFound;
        }
    }
}
