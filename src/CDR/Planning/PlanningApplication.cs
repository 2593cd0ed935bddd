using System;
using Welririx.Core.Business;

namespace Welririx.CDR.Planning
{
    /// <summary>The key and number of a PlanningApplication (CDR_PLANNING.PLANNINGAPPLICATION).</summary>
    public interface IPlanningApplicationBase : IFamilyApplication
    {
        int PlanningApplicationKey { get; set; }
    }

    /// <summary>
    /// A PlanningApplication (CDR_PLANNING.PLANNINGAPPLICATION): key, number, type, status and the detail fields of IFamilyApplication;
    /// its common application (Application) is what related links and plan copies hang on.
    /// </summary>
    public interface IPlanningApplication : IPlanningApplicationBase
    {
        IApplicationType ApplicationType { get; }
        ICodeDescription PlanApplicationStatus { get; }
    }

    public class PlanningApplication : FamilyApplication, IPlanningApplication
    {
        protected override CDRProductFamily Family
        {
            get { return CDRProductFamily.Planning; }
        }

        protected override string StatusColumn
        {
            get { return "PlanApplicationStatus"; }
        }

        protected override Type ApplicationTypeInterface
        {
            get { return typeof(IApplicationType); }
        }

        public int PlanningApplicationKey
        {
            get { return Key; }
            set { Key = value; }
        }

        public IApplicationType ApplicationType
        {
            get { return Kept<IApplicationType>("ApplicationType"); }
        }

        public ICodeDescription PlanApplicationStatus
        {
            get { return Status; }
        }
    }

    /// <summary>A review of a planning application (CDR_PLANNING.REVIEW); PlanCopyReview.PlanningReview.</summary>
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
