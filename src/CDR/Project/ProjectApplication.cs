using System;
using Welririx.Core.Business;

namespace Welririx.CDR.Project
{
    /// <summary>The key and number of a ProjectApplication (CDR_PROJECT.PROJECTAPPLICATION).</summary>
    public interface IProjectApplicationBase : IFamilyApplication
    {
        int ProjectApplicationKey { get; set; }
    }

    /// <summary>
    /// A ProjectApplication (CDR_PROJECT.PROJECTAPPLICATION): key, number, type, status and the detail fields of IFamilyApplication;
    /// its common application (Application) is what related links and plan copies hang on.
    /// </summary>
    public interface IProjectApplication : IProjectApplicationBase
    {
        IApplicationType ApplicationType { get; }
        ICodeDescription ProjectApplicationStatus { get; }
    }

    public class ProjectApplication : FamilyApplication, IProjectApplication
    {
        protected override CDRProductFamily Family
        {
            get { return CDRProductFamily.Project; }
        }

        protected override string StatusColumn
        {
            get { return "ProjectApplicationStatus"; }
        }

        protected override Type ApplicationTypeInterface
        {
            get { return typeof(IApplicationType); }
        }

        public int ProjectApplicationKey
        {
            get { return Key; }
            set { Key = value; }
        }

        public IApplicationType ApplicationType
        {
            get { return Kept<IApplicationType>("ApplicationType"); }
        }

        public ICodeDescription ProjectApplicationStatus
        {
            get { return Status; }
        }
    }

    /// <summary>A review of a project application (CDR_PROJECT.REVIEW); PlanCopyReview.ProjectReview.</summary>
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
