using System;
using Welririx.Core.Business;

namespace Welririx.CDR.Project
{
    /// <summary>
    /// A project application (schema CDR_PROJECT): key, number, type and status; its plan
    /// copies hang on its common application (Application).
    /// </summary>
    public interface IProjectApplication : IFamilyApplication
    {
        int ProjectApplicationKey { get; set; }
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
