using System;
using Welririx.Core;
using Welririx.Core.Business;

namespace Welririx.CDR
{
    /// <summary>
    /// The budget-number formulas of a journal setup: handlers of the event
    /// "CdrBudgetNumberFormula" of Welririx.CDR.JournalSetup. HandlerKey 1 is "no formula".
    /// </summary>
    public interface IJournalSetupBase : IComponent
    {
        IEventHandler DebitBudgetNumberFormula { get; }
        IEventHandler CreditBudgetNumberFormula { get; }
    }

    /// <summary>
    /// How one fee transaction type is journalled (CDR.JOURNALSETUP): the formulas that give its
    /// debit and credit budget numbers. A JournalSetupKey of 1 or less is not stored.
    /// </summary>
    public interface IJournalSetup : IJournalSetupBase
    {
        CDRFeeTransactionType FeeTransactionType { get; set; }
        int JournalSetupKey { get; set; }
    }

    /// <summary>
    /// Journal setups: rows of CDR.JOURNALSETUP.
    /// </summary>
    public interface IJournalSetupCollection : IComponentCollection
    {
    }

    /// <summary>
    /// A journal setup: one row of CDR.JOURNALSETUP. It keeps its two formulas as event handler
    /// objects: their HandlerKey is what Add and Update store in the formula columns, and Load,
    /// LoadByKey and Clear point them back at the stored keys (1 when there is none). A path through
    /// a formula ("DebitBudgetNumberFormula.HandlerDisplayName") reads and writes the kept object.
    /// </summary>
    public class JournalSetup : Component, IJournalSetup
    {
        private const string m_Debit = "DebitBudgetNumberFormula";
        private const string m_Credit = "CreditBudgetNumberFormula";
        private const int m_NoFormula = 1;

        private IEventHandler m_DebitFormula;
        private IEventHandler m_CreditFormula;

        public int JournalSetupKey
        {
            get { return Get<int>("JournalSetupKey"); }
            set { Set("JournalSetupKey", value); }
        }

        public CDRFeeTransactionType FeeTransactionType
        {
            get { return Get<CDRFeeTransactionType>("FeeTransactionType"); }
            set { Set("FeeTransactionType", value); }
        }

        public IEventHandler DebitBudgetNumberFormula
        {
            get { return m_DebitFormula ?? (m_DebitFormula = NewFormula(m_Debit)); }
        }

        public IEventHandler CreditBudgetNumberFormula
        {
            get { return m_CreditFormula ?? (m_CreditFormula = NewFormula(m_Credit)); }
        }

        public override object GetProperty(string path)
        {
            string rest;
            IEventHandler formula = FormulaOf(path, out rest);
            return formula != null ? formula.GetProperty(rest) : base.GetProperty(path);
        }

        public override Result SetProperty(string name, object value)
        {
            string rest;
            IEventHandler formula = FormulaOf(name, out rest);
            return formula != null ? formula.SetProperty(rest, value) : base.SetProperty(name, value);
        }

        /// <summary>
        /// Inserts a new row (a key of 1 or less is dropped, so the database gives one) with the
        /// formulas' keys.
        /// </summary>
        public override Result Add()
        {
            if (JournalSetupKey <= 1)
                Set("JournalSetupKey", null);
            StoreFormulaKeys();
            return base.Add();
        }

        public override Result Update()
        {
            StoreFormulaKeys();
            return base.Update();
        }

        public override Result LoadByKey()
        {
            Result result = base.LoadByKey();
            ResetFormulas();
            return result;
        }

        public override Result Clear()
        {
            Result result = base.Clear();
            ResetFormulas();
            return result;
        }

        private void StoreFormulaKeys()
        {
            Set(m_Debit, Math.Max(DebitBudgetNumberFormula.HandlerKey, m_NoFormula));
            Set(m_Credit, Math.Max(CreditBudgetNumberFormula.HandlerKey, m_NoFormula));
        }

        private void ResetFormulas()
        {
            if (m_DebitFormula != null)
                Reset(m_DebitFormula, m_Debit);
            if (m_CreditFormula != null)
                Reset(m_CreditFormula, m_Credit);
        }

        private IEventHandler NewFormula(string column)
        {
            IEventHandler formula = ComponentFactory.Create(typeof(IEventHandler), UserInfo) as IEventHandler;
            if (formula == null)
                throw new InvalidOperationException("No event handler component.");
            Reset(formula, column);
            return formula;
        }

        /// <summary>
        /// Points the formula at the key stored in the column (1 when none) and loads a real one.
        /// </summary>
        private void Reset(IEventHandler formula, string column)
        {
            int key = Get<int>(column);
            formula.Clear();
            formula.HandlerKey = Math.Max(key, m_NoFormula);
            if (key > m_NoFormula)
                formula.LoadByKey();
        }

        /// <summary>
        /// The formula a path starts with, and the rest of the path; null for any other path.
        /// </summary>
        private IEventHandler FormulaOf(string path, out string rest)
        {
            rest = null;
            int dot = path == null ? -1 : path.IndexOf('.');
            if (dot < 0)
                return null;
            string step = path.Substring(0, dot);
            rest = path.Substring(dot + 1);
            if (string.Equals(step, m_Debit, StringComparison.OrdinalIgnoreCase))
                return DebitBudgetNumberFormula;
            if (string.Equals(step, m_Credit, StringComparison.OrdinalIgnoreCase))
                return CreditBudgetNumberFormula;
            return null;
        }
    }

    /// <summary>
    /// Journal setups: rows of CDR.JOURNALSETUP as JournalSetup objects.
    /// </summary>
    public class JournalSetupCollection : ComponentCollection<JournalSetup>, IJournalSetupCollection
    {
    }
}
