// Part of the replacement of the platform, written from its callers.
using Welririx.AssetManagement;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.Property;

namespace Welririx.CRM
{
    /// <summary>
    /// A service request (CRM.SERVICEREQUEST): its number, request type, result and site, and the
    /// CDR application (CDR.APPLICATION key) it concerns.
    /// </summary>
    public interface IServiceRequest : IComponent
    {
        int ServiceRequestKey { get; set; }
        int ServiceRequestNumber { get; set; }
        string RequestType { get; }
        string RequestResult { get; }
        string Location { get; }
        int ApplicationKey { get; }
        ParcelLink Parcel { get; }
        PropertyLink Property { get; }

        /// <summary>The same as Property (the browser writes sr.PropertyKey.PropertyKey).</summary>
        PropertyLink PropertyKey { get; }
        AddressLink Address { get; }
        AssetLink Asset { get; }

        /// <summary>The first request (in key order) the criteria match; NoDataFound when none does.</summary>
        Result Load(DBOperativeCollection wheres);
    }

    public class ServiceRequest : Component, IServiceRequest
    {
        public int ServiceRequestKey
        {
            get { return Get<int>("ServiceRequestKey"); }
            set { Set("ServiceRequestKey", value > 0 ? (object)value : null); }
        }

        public int ServiceRequestNumber
        {
            get { return Get<int>("ServiceRequestNumber"); }
            set { Set("ServiceRequestNumber", value); }
        }

        public string RequestType
        {
            get { return Get<string>("RequestType") ?? ""; }
        }

        public string RequestResult
        {
            get { return Get<string>("RequestResult") ?? ""; }
        }

        public string Location
        {
            get { return Get<string>("Location") ?? ""; }
        }

        public int ApplicationKey
        {
            get { return Get<int>("Application"); }
        }

        public ParcelLink Parcel
        {
            get { return new ParcelLink(Get<int>("ParcelKey")); }
        }

        public PropertyLink Property
        {
            get { return new PropertyLink(Get<int>("PropertyKey")); }
        }

        public PropertyLink PropertyKey
        {
            get { return Property; }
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
            ComponentCollection<ServiceRequest> found = new ComponentCollection<ServiceRequest>(UserInfo);
            Result result = found.Load(wheres);
            if (result.HasFailed || result.IsNoDataFound)
                return result;
            ServiceRequestKey = found[0].ServiceRequestKey;
            return LoadByKey();
        }
    }
}
