// Part of the replacement of the platform, written from its callers.
using Welririx.AssetManagement;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.Property;

namespace Welririx.WorkManagement
{
    /// <summary>
    /// A work order (WORKMANAGEMENT.WORKORDER): its number, activity, milestone, status, result and
    /// site, and the CDR application (CDR.APPLICATION key) it was raised for.
    /// </summary>
    public interface IWorkOrder : IComponent
    {
        int WorkOrderKey { get; set; }
        int WorkOrderNumber { get; set; }
        string ActivityCode { get; }
        string CurrentMilestone { get; }
        string Status { get; }
        string WorkResult { get; }
        string Location { get; }
        int ApplicationKey { get; }
        AddressLink Address { get; }
        AssetLink Asset { get; }

        /// <summary>The first work order (in key order) the criteria match; NoDataFound when none does.</summary>
        Result Load(DBOperativeCollection wheres);
    }

    public class WorkOrder : Component, IWorkOrder
    {
        public int WorkOrderKey
        {
            get { return Get<int>("WorkOrderKey"); }
            set { Set("WorkOrderKey", value > 0 ? (object)value : null); }
        }

        public int WorkOrderNumber
        {
            get { return Get<int>("WorkOrderNumber"); }
            set { Set("WorkOrderNumber", value); }
        }

        public string ActivityCode
        {
            get { return Get<string>("ActivityCode") ?? ""; }
        }

        public string CurrentMilestone
        {
            get { return Get<string>("CurrentMilestone") ?? ""; }
        }

        public string Status
        {
            get { return Get<string>("Status") ?? ""; }
        }

        public string WorkResult
        {
            get { return Get<string>("WorkResult") ?? ""; }
        }

        public string Location
        {
            get { return Get<string>("Location") ?? ""; }
        }

        public int ApplicationKey
        {
            get { return Get<int>("Application"); }
        }

        public AddressLink Address
        {
            get { return new AddressLink(Get<int>("AddressKey")); }
        }

        public AssetLink Asset
        {
            get { return new AssetLink(Get<int>("AssetKey")); }
        }

        public Result Load(DBOperativeCollection wheres)
        {
            ComponentCollection<WorkOrder> found = new ComponentCollection<WorkOrder>(UserInfo);
            Result result = found.Load(wheres);
            if (result.HasFailed || result.IsNoDataFound)
                return result;
            WorkOrderKey = found[0].WorkOrderKey;
            return LoadByKey();
        }
    }
}
