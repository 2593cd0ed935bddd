using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;

namespace Welririx.CDR
{
    /// <summary>
    /// The common application (CDR.APPLICATION): one row for each family application, naming its
    /// family and its key there. Plan copies and related links belong to it.
    /// Key 1 is "no application".
    /// </summary>
    public interface IApplication : IComponent
    {
        int ApplicationKey { get; set; }
        CDRProductFamily CDRProductFamily { get; set; }

        /// <summary>The key of the family application (e.g. BuildingApplicationKey).</summary>
        int CDRProductFamilyApplicationKey { get; set; }

        /// <summary>The family application behind it, loaded; null for another family or none.</summary>
        IComponent FamilyApplication { get; }

        /// <summary>The family application's number (e.g. BLD-24-0001); "" when there is none.</summary>
        string ApplicationNumber { get; }

        /// <summary>Reads the first application the criteria match; NoDataFound when none does.</summary>
        Result Load(DBOperativeCollection wheres);

        /// <summary>
        /// Moves the application on after a change of its links (e.g. a new related link). This
        /// installation defines no process states, so the step checks that the application exists:
        /// Success when it does, NoDataFound for no application (key 1 or less, or no row).
        /// </summary>
        Result ProcessNextState();

        /// <summary>The key of its billing account; 0: none (billing accounts need the "CDR Billing" licence).</summary>
        int Account { get; }

        /// <summary>Its fees (IApplicationFee), in key order.</summary>
        IComponentCollection Fees { get; }

        /// <summary>Its payments (IFeePayment), in key order.</summary>
        IComponentCollection FeePayments { get; }

        /// <summary>Its billing payments (Billing.IPayment): none without the billing tables.</summary>
        IComponentCollection Payments { get; }

        /// <summary>What was paid beyond the fees' amounts: the sum of the fees' negative balances.</summary>
        decimal TotalOverpayments { get; }

        /// <summary>What is held on its deposit fees: paid and not refunded.</summary>
        decimal TotalDeposits { get; }

        /// <summary>Its billing transactions; none (dt empty) without the billing tables.</summary>
        Result LoadFeeTransactionsBilling(ref DataTable dt);

        /// <summary>
        /// Records a payment of the amount against the fees with the given keys, in their order: each
        /// fee takes up to its balance, the last one the rest. The payment and its fee lines (FPAY)
        /// are stored in one transaction.
        /// </summary>
        Result PayFees(decimal amount, IEnumerable<int> feeKeys, out int paymentKey);

        /// <summary>Checks a change of its billing account (through billing: refused without the "CDR Billing" licence).</summary>
        Result CheckBeforeChangingBillingAccount(BillingAccountChangeTransferType transferType);

        /// <summary>Makes the account of the application's site and holder its active one (through billing, as above).</summary>
        Result SetActiveBillingAccount(ICommonApplication application);
    }

    public class Application : Component, IApplication, IApplicationBase
    {
        public const int None = 1;

        public int ApplicationKey
        {
            get { return Get<int>("ApplicationKey"); }
            set
            {
                if (ApplicationKey != value)
                    Clear();
                Set("ApplicationKey", value > 0 ? (object)value : null);
            }
        }

        public CDRProductFamily CDRProductFamily
        {
            get { return Get<CDRProductFamily>("CDRProductFamily"); }
            set { Set("CDRProductFamily", (int)value); }
        }

        public int CDRProductFamilyApplicationKey
        {
            get { return Get<int>("CDRProductFamilyApplicationKey"); }
            set { Set("CDRProductFamilyApplicationKey", value); }
        }

        public IComponent FamilyApplication
        {
            get
            {
                string moniker = FamilyApplicationMoniker(CDRProductFamily);
                IComponent application = moniker == null ? null : ComponentFactory.Create(moniker, UserInfo) as IComponent;
                if (application == null || CDRProductFamilyApplicationKey <= 0)
                    return null;
                application.SetProperty(Metadata.FindTable(moniker).PrimaryKey.CommonId, CDRProductFamilyApplicationKey);
                Result result = application.LoadByKey();
                return result.IsSuccess && !result.IsNoDataFound ? application : null;
            }
        }

        public string ApplicationNumber
        {
            get
            {
                IFamilyApplication application = FamilyApplication as IFamilyApplication;
                return application == null ? "" : application.ApplicationNumber;
            }
        }

        /// <summary>The moniker of a family's application component; null for no family.</summary>
        public static string FamilyApplicationMoniker(CDRProductFamily family)
        {
            switch (family)
            {
                case CDRProductFamily.Building: return "Welririx.CDR.Building.BuildingApplication";
                case CDRProductFamily.Planning: return "Welririx.CDR.Planning.PlanningApplication";
                case CDRProductFamily.Project: return "Welririx.CDR.Project.ProjectApplication";
                case CDRProductFamily.Use: return "Welririx.CDR.Use.UseApplication";
                case CDRProductFamily.CodeEnforcement: return "Welririx.CDR.CodeEnforcement.Case";
                case CDRProductFamily.BusinessLicense: return "Welririx.CDR.BusinessLicense.LicenseApplication";
                case CDRProductFamily.TradeLicense: return "Welririx.CDR.TradeLicense.TradeLicense";
                default: return null;
            }
        }

        public Result Load(DBOperativeCollection wheres)
        {
            ComponentCollection<Application> found = new ComponentCollection<Application>(UserInfo);
            Result result = found.Load(wheres);
            if (result.HasFailed || result.IsNoDataFound)
                return result;
            ApplicationKey = found[0].ApplicationKey;
            return LoadByKey();
        }

        public Result ProcessNextState()
        {
            if (ApplicationKey <= None)
                return Result.NoDataFound;
            return LoadByKey();
        }

        public int Account
        {
            get { return 0; }
        }

        public Result CheckBeforeChangingBillingAccount(BillingAccountChangeTransferType transferType)
        {
            return Welririx.Billing.BillingAccountChange.Check(UserInfo);
        }

        public Result SetActiveBillingAccount(ICommonApplication application)
        {
            return Welririx.Billing.BillingAccountChange.Check(UserInfo);
        }

        public IComponentCollection Fees
        {
            get { return Children<ApplicationFee>("Fee"); }
        }

        public IComponentCollection FeePayments
        {
            get { return Children<FeePayment>("FeePayment"); }
        }

        public IComponentCollection Payments
        {
            get { return new ComponentCollection<Welririx.Billing.Payment>(UserInfo); }
        }

        /// <summary>The rows of a table whose Application is this one.</summary>
        private ComponentCollection<T> Children<T>(string table) where T : class
        {
            var rows = new ComponentCollection<T>(UserInfo);
            var where = new DBOperativeCollection();
            where.Add(new IDOperativeByCommonID("CDR", table + ".Application", ComparisonOperator.Equal, ApplicationKey));
            rows.Load(where);
            return rows;
        }

        public decimal TotalOverpayments
        {
            get
            {
                return Sum("SELECT COALESCE(-SUM(B.BALANCE), 0) FROM (SELECT SUM(L.AMOUNT) AS BALANCE FROM CDR.APFEETRAN L" +
                    " JOIN CDR.APFEE F ON F.APFEEKEY = L.APFEEKEY WHERE F.APKEY = @ap GROUP BY L.APFEEKEY) B WHERE B.BALANCE < 0");
            }
        }

        public decimal TotalDeposits
        {
            get
            {
                return Sum("SELECT COALESCE(-SUM(L.AMOUNT), 0) FROM CDR.APFEETRAN L JOIN CDR.APFEE F ON F.APFEEKEY = L.APFEEKEY" +
                    " JOIN CDR.FEETYPEVERSION V ON V.FEETYPEVERSIONKEY = F.FEETYPEVERSIONKEY JOIN CDR.FEETYPE T ON T.FEETYPEKEY = V.FEETYPEKEY" +
                    " WHERE F.APKEY = @ap AND L.TRANTYPE <> 'FASM' AND T.FEECLASS IN (@initial, @additional)");
            }
        }

        private decimal Sum(string sql)
        {
            DataSet ds;
            DataServices.ExecSQL(Provider, sql, new[] { new DBParameter("ap", ApplicationKey),
                new DBParameter("initial", (int)ApplicationFeeType.InitialDeposit), new DBParameter("additional", (int)ApplicationFeeType.AdditionalDeposit) }, out ds)
                .Assert("Unable to sum the fees of application " + ApplicationKey);
            return Convert.ToDecimal(ds.Tables[0].Rows[0][0]);
        }

        public Result LoadFeeTransactionsBilling(ref DataTable dt)
        {
            dt = new DataTable();
            return Result.Success;
        }

        public Result PayFees(decimal amount, IEnumerable<int> feeKeys, out int paymentKey)
        {
            paymentKey = 0;
            List<ApplicationFee> fees = ((ComponentCollection<ApplicationFee>)Fees).Where(f => feeKeys.Contains(f.ApplicationFeeKey))
                .OrderBy(f => feeKeys.ToList().IndexOf(f.ApplicationFeeKey)).ToList();
            if (amount <= 0 || fees.Count == 0)
                return Result.Fail("No amount or no fee to pay.");
            DateTime now = ServerApplication.GetDateToday().Add(DateTime.Now.TimeOfDay);
            var payment = new FeePayment { UserInfo = UserInfo };
            Result result = BeginTransaction("Pay fees");
            result += payment.SetProperty("Application", ApplicationKey);
            result += payment.SetProperty("PaymentDate", now);
            result += payment.SetProperty("PaymentAmount", amount);
            result += payment.SetProperty("PaymentStatus", ((char)PaymentStatus.Confirmed).ToString());
            result += payment.SetProperty("AmountConfirmed", "Y");
            result += payment.SetProperty("PaymentMethod", "CASH");
            if (result.IsSuccess) result += payment.Add();
            for (int i = 0; i < fees.Count && result.IsSuccess; i++)
            {
                decimal paid = i == fees.Count - 1 ? amount : Math.Min(amount, Math.Max(0, fees[i].Balance));
                amount -= paid;
                if (paid == 0) continue;
                var line = new FeeTransaction { UserInfo = UserInfo };
                result += line.SetProperty("Fee", fees[i].ApplicationFeeKey);
                result += line.SetProperty("TransactionType", "FPAY");
                result += line.SetProperty("Amount", -paid);
                result += line.SetProperty("TransactionDate", now);
                result += line.SetProperty("AssociatedPayment", payment.PaymentKey);
                if (result.IsSuccess) result += line.Add();
            }
            if (result.IsSuccess)
            {
                paymentKey = payment.PaymentKey;
                return CommitTransaction("Pay fees");
            }
            RollBackTransaction("Pay fees");
            return result;
        }
    }
}
