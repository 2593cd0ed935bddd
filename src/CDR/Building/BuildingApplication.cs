using System;
using Welririx.Core.Business;

namespace Welririx.CDR.Building
{
    /// <summary>The key and number of a BuildingApplication (CDR_BUILDING.BUILDINGAPPLICATION).</summary>
    public interface IBuildingApplicationBase : IFamilyApplication
    {
        int BuildingApplicationKey { get; set; }
    }

    /// <summary>
    /// A BuildingApplication (CDR_BUILDING.BUILDINGAPPLICATION): key, number, type, status and the detail fields of IFamilyApplication;
    /// its common application (Application) is what related links and plan copies hang on.
    /// </summary>
    public interface IBuildingApplication : IBuildingApplicationBase
    {
        IApplicationType ApplicationType { get; }
        ICodeDescription BuildingApplicationStatus { get; }
    }

    public partial class BuildingApplication : FamilyApplication, IBuildingApplication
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
