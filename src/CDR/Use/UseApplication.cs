using System;
using Welririx.Core.Business;

namespace Welririx.CDR.Use
{
    /// <summary>The key and number of a UseApplication (CDR_USE.USEAPPLICATION).</summary>
    public interface IUseApplicationBase : IFamilyApplication
    {
        int UseApplicationKey { get; set; }
    }

    /// <summary>
    /// A UseApplication (CDR_USE.USEAPPLICATION): key, number, type, status and the detail fields of IFamilyApplication;
    /// its common application (Application) is what related links and plan copies hang on.
    /// </summary>
    public interface IUseApplication : IUseApplicationBase
    {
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
