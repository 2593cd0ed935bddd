using System;
using Welririx.Core.Business;

namespace Welririx.CDR.Planning
{
    /// <summary>
    /// A planning application (schema CDR_PLANNING): key, number, type and status; its plan
    /// copies hang on its common application (Application).
    /// </summary>
    public interface IPlanningApplication : IFamilyApplication
    {
        int PlanningApplicationKey { get; set; }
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
