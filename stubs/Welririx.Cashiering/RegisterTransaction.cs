// Part of the replacement of the platform, written from its callers.
using System;
using Welririx.Core.Business;

namespace Welririx.Cashiering
{
    /// <summary>
    /// A transaction of a cash register (CASHIERING.REGISTERTRAN): its number, the register, when,
    /// the cashier (an EmployeeID) and the amount taken (negative when paid out). Numbers above 1
    /// are transactions; 1 and less stand for none.
    /// </summary>
    public interface IRegisterTransaction : IComponent
    {
        int RegisterTransactionNumber { get; set; }
        string Register { get; }
        DateTime TransactionDate { get; }
        string Cashier { get; }
        decimal Amount { get; }
    }

    public class RegisterTransaction : Component, IRegisterTransaction
    {
        public int RegisterTransactionNumber
        {
            get { return Get<int>("RegisterTransactionNumber"); }
            set
            {
                if (Get<int>("RegisterTransactionNumber") != value)
                    Clear();
                Set("RegisterTransactionNumber", value > 0 ? (object)value : null);
            }
        }

        public string Register
        {
            get { return Get<string>("Register") ?? ""; }
        }

        public DateTime TransactionDate
        {
            get { return Get<DateTime>("TransactionDate"); }
        }

        public string Cashier
        {
            get { return Get<string>("Cashier") ?? ""; }
        }

        public decimal Amount
        {
            get { return Get<decimal>("Amount"); }
        }
    }
}
