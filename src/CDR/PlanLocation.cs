using System;
using Welririx.Core;
using Welririx.Core.Business;

namespace Welririx.CDR
{
    /// <summary>
    /// A place plan copies are kept (CDR.PLANLOCATION), named by its code. A single-plan location
    /// (ISSINGLEPLAN 'Y') holds one copy at most. Setting Code looks the location up (also in upper
    /// case); an unknown code stays set with no key, and saving a copy there is refused.
    /// </summary>
    public interface IPlanLocation : IComponent
    {
        int PlanLocationKey { get; set; }
        string Code { get; set; }
        string Description { get; }
        bool IsSinglePlan { get; }
    }

    public class PlanLocation : Component, IPlanLocation
    {
        public int PlanLocationKey
        {
            get { return Get<int>("PlanLocationKey"); }
            set
            {
                Clear();
                if (value > 0)
                {
                    Set("PlanLocationKey", value);
                    LoadByKey();
                }
            }
        }

        public string Code
        {
            get { return Get<string>("Code") ?? ""; }
            set { FindByCode(value); }
        }

        public string Description
        {
            get { return Get<string>("Description") ?? ""; }
        }

        public bool IsSinglePlan
        {
            get { return Get<bool>("IsSinglePlan"); }
        }

        public override Result SetProperty(string name, object value)
        {
            if (string.Equals(name, "Code", StringComparison.OrdinalIgnoreCase))
            {
                FindByCode(Converter.CastToString(value));
                return Result.Success;
            }
            return base.SetProperty(name, value);
        }

        private void FindByCode(string code)
        {
            code = (code ?? "").Trim();
            Clear();
            if (code.Length == 0)
                return;
            Set("Code", code);
            if (LoadByID().IsNoDataFound && code != code.ToUpperInvariant())
            {
                Set("Code", code.ToUpperInvariant());
                if (LoadByID().IsNoDataFound)
                    Set("Code", code);
            }
        }
    }
}
