// Part of the replacement of the platform, written from its callers.
using System.Linq;
using Welririx.Core;
using Welririx.Core.Business;

namespace Welririx.Resources.RateTable
{
    /// <summary>
    /// Which product's fee rate tables a rate code belongs to (RATETABLE.RATECODE.RATECODETYPE).
    /// </summary>
    public enum RateCodeType
    {
        AppsCode = 1,
        OccupationalLicenseFees = 2,
        CodeEnforcementFees = 3,
        PlanningFees = 4,
        ProjectFees = 5,
        TradeLicenseFees = 6,
        UseFees = 7
    }

    /// <summary>
    /// A rate code (RATETABLE.RATECODE): the code naming a rate table of one product. Key 1 is the
    /// empty rate code, of no type.
    /// </summary>
    public interface IRateCode : IComponent
    {
        int RateCodeKey { get; set; }
        string RateCode { get; set; }
        RateCodeType RateCodeType { get; set; }

        /// <summary>
        /// Reads the rate code named RateCode (of RateCodeType when one is set); NoDataFound,
        /// leaving the values as set, when there is none.
        /// </summary>
        new Result LoadByID();
    }

    public class RateCode : Component, IRateCode
    {
        public int RateCodeKey
        {
            get { return Get<int>("RateCodeKey"); }
            set { Set("RateCodeKey", value); }
        }

        string IRateCode.RateCode
        {
            get { return Get<string>("RateCode") ?? ""; }
            set { Set("RateCode", value); }
        }

        public RateCodeType RateCodeType
        {
            get { return Get<RateCodeType>("RateCodeType"); }
            set { Set("RateCodeType", value); }
        }

        public override Result LoadByID()
        {
            string code = Get<string>("RateCode");
            if (string.IsNullOrEmpty(code))
                return Result.NoDataFound;
            ComponentCollection<RateCode> found = new ComponentCollection<RateCode>(UserInfo);
            found.SetProperty("RateCode", code);
            if (RateCodeType != 0)
                found.SetProperty("RateCodeType", RateCodeType);
            Result result = found.Load();
            if (result.HasFailed || result.IsNoDataFound)
                return result;
            RateCodeKey = found.First().RateCodeKey;
            return LoadByKey();
        }
    }
}
