// Part of the replacement of the platform, written from its callers.
using System;
using System.Data;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;

namespace Welririx.Billing
{
    /// <summary>
    /// A bill type: one row of BILLING.BILLTYPE.
    /// </summary>
    public class BillType : Component, IBillType
    {
        public int BillTypeKey
        {
            get { return Get<int>("BillTypeKey"); }
            set { Set("BillTypeKey", value); }
        }

        // Explicit, as a member can't share its class's name.
        string IBillType.BillType
        {
            get { return Get<string>("BillType"); }
            set { Set("BillType", value); }
        }

        public string Description
        {
            get { return Get<string>("Description"); }
            set { Set("Description", value); }
        }

        public DateTime EffectiveDate
        {
            get { return Get<DateTime>("EffectiveDate"); }
            set { Set("EffectiveDate", value); }
        }

        public DateTime? ExpireDate
        {
            get { return Get<DateTime?>("ExpireDate"); }
            set { Set("ExpireDate", value); }
        }

        public Constants.BillingFamily BillingFamily
        {
            get { return Get<Constants.BillingFamily>("BillingFamily"); }
            set { Set("BillingFamily", value); }
        }

        public Constants.PaymentApplicationType PaymentApplicationRule
        {
            get { return Get<Constants.PaymentApplicationType>("PaymentApplicationRule"); }
            set { Set("PaymentApplicationRule", value); }
        }

        public Constants.TrackReadingsBilledByIndicator ReadingsTracked
        {
            get { return Get<Constants.TrackReadingsBilledByIndicator>("ReadingsTracked"); }
            set { Set("ReadingsTracked", value); }
        }

        public int PaymentOrder
        {
            get { return Get<int>("PaymentOrder"); }
            set { Set("PaymentOrder", value); }
        }

        public Result SaveCDRBillType(bool update, bool validateOnly, out bool alreadyExists)
        {
            alreadyExists = false;
            string name = Get<string>("BillType");
            if (string.IsNullOrWhiteSpace(name))
                return Result.Fail("The bill type name is required.");
            if (Get<DateTime?>("EffectiveDate") == null)
                EffectiveDate = ServerApplication.GetDateToday();

            DataSet ds;
            Result result = DataServices.ExecSQL(Provider,
                "SELECT BILLTYPEKEY FROM BILLING.BILLTYPE WHERE UPPER(TRIM(BILLTYPE)) = UPPER(TRIM(@name)) AND BILLTYPEKEY <> @key",
                new[] { new DBParameter("name", name), new DBParameter("key", update ? BillTypeKey : 0) }, out ds);
            if (result.HasFailed)
                return result;
            alreadyExists = ds.Tables[0].Rows.Count > 0;
            if (alreadyExists || validateOnly)
                return Result.Success;
            return update ? Update() : Add();
        }

        public Result DeleteBillTypeDetails()
        {
            if (PrimaryKey == null)
                return Result.Fail("No bill type to delete.");
            return Guard(() =>
            {
                using (DataTransaction transaction = new DataTransaction(Provider))
                {
                    ComponentCollection<BillTypeLineItemSetup> links = new ComponentCollection<BillTypeLineItemSetup>(UserInfo);
                    links.SetProperty("BillType", BillTypeKey);
                    Result result = links.Load();
                    if (result.HasFailed)
                        return result;
                    result = Result.Success;
                    foreach (BillTypeLineItemSetup link in links)
                    {
                        ILineItemSetup setup = link.LineItemSetup;
                        result += link.Delete();
                        if (setup != null)
                            result += setup.Delete();
                    }
                    result += Delete();
                    if (result.IsSuccess)
                        transaction.Commit();
                    return result;
                }
            });
        }
    }
}
