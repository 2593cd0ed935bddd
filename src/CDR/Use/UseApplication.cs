using System;
using Welririx.Core.Business;

namespace Welririx.CDR.Use
{
    /// <summary>
    /// A use application (schema CDR_USE): key, number, type and status; its plan
    /// copies hang on its common application (Application).
    /// </summary>
    public interface IUseApplication : IFamilyApplication
    {
        int UseApplicationKey { get; set; }
        IApplicationType ApplicationType { get; }
        ICodeDescription UseApplicationStatus { get; }
    }

    public class UseApplication : FamilyApplication, IUseApplication
    {
        protected override CDRProductFamily Family
        {
            get { return CDRProductFamily.Use; }
        }

        protected override string StatusColumn
        {
            get { return "UseApplicationStatus"; }
        }

        protected override Type ApplicationTypeInterface
        {
            get { return typeof(IApplicationType); }
        }

        public int UseApplicationKey
        {
            get { return Key; }
            set { Key = value; }
        }

        public IApplicationType ApplicationType
        {
            get { return Kept<IApplicationType>("ApplicationType"); }
        }

        public ICodeDescription UseApplicationStatus
        {
            get { return Status; }
        }
    }

    /// <summary>A review of a use application (CDR_USE.REVIEW); PlanCopyReview.UseReview.</summary>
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
