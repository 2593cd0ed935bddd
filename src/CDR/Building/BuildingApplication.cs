using System;
using Welririx.Core.Business;

namespace Welririx.CDR.Building
{
    /// <summary>
    /// A building application (schema CDR_BUILDING): key, number, type and status; its plan
    /// copies hang on its common application (Application).
    /// </summary>
    public interface IBuildingApplication : IFamilyApplication
    {
        int BuildingApplicationKey { get; set; }
        IApplicationType ApplicationType { get; }
        ICodeDescription BuildingApplicationStatus { get; }
    }

    public class BuildingApplication : FamilyApplication, IBuildingApplication
    {
        protected override CDRProductFamily Family
        {
            get { return CDRProductFamily.Building; }
        }

        protected override string StatusColumn
        {
            get { return "BuildingApplicationStatus"; }
        }

        protected override Type ApplicationTypeInterface
        {
            get { return typeof(IApplicationType); }
        }

        public int BuildingApplicationKey
        {
            get { return Key; }
            set { Key = value; }
        }

        public IApplicationType ApplicationType
        {
            get { return Kept<IApplicationType>("ApplicationType"); }
        }

        public ICodeDescription BuildingApplicationStatus
        {
            get { return Status; }
        }
    }

    /// <summary>A review of a building application (CDR_BUILDING.REVIEW); PlanCopyReview.BuildingReview.</summary>
    public interface IReview : IFamilyReview
    {
    }

    public class Review : FamilyReview, IReview
    {
    }

    public class ReviewCollection : ComponentCollection<Review>
    {
    }
}
