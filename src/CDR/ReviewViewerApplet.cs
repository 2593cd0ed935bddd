using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI.Web;

namespace Welririx.CDR
{
    /// <summary>
    /// The viewer of a review of a family application: the review's type, assignee and due date,
    /// the application's number and status, and the plan copies assigned to the review (the
    /// contained AssignedPlanCopyApplet, which reads ReviewKey from it). Each family that reviews
    /// plans names its own.
    /// </summary>
    public abstract class ReviewViewerApplet : ChildVisualApplet
    {
        protected override string PageUrl
        {
            get { return "~/CDR/ReviewViewer.aspx"; }
        }

        /// <summary>The family of the reviews the viewer shows.</summary>
        protected abstract CDRProductFamily Family { get; }

        /// <summary>The review shown; the contained applet's record value.</summary>
        public int ReviewKey
        {
            get { return Converter.CastToInt(GetStateValue("ReviewKey")); }
        }

        /// <summary>Opens the viewer on the review with the key.</summary>
        public override Result InitView(object reviewKey)
        {
            SaveStateValue("ReviewKey", Converter.CastToInt(reviewKey));
            var review = (IFamilyReview)NewComponent(GetType().Namespace + ".Review");
            review.ReviewKey = ReviewKey;
            Result result = review.LoadByKey();
            if (!result.IsSuccess || result.IsNoDataFound || ReviewKey <= 1)
                return new Result(-1L, ResultSeverity.Error, "Review " + reviewKey + " does not exist.");
            // The review refers to its application by the application table's name.
            string applicationTable = Metadata.FindTable(Application.FamilyApplicationMoniker(Family)).CommonId;
            var application = (IFamilyApplication)new Application { UserInfo = CurrentUser, CDRProductFamily = Family,
                CDRProductFamilyApplicationKey = Converter.CastToInt(review.GetProperty(applicationTable)) }.FamilyApplication;
            if (application == null)
                return new Result(-1L, ResultSeverity.Error, "The application of review " + reviewKey + " does not exist.");
            CompList.Add("Review", review);
            CompList.Add("FamilyApplication", application);
            result += AddChildApplet("Welririx.CDR.AssignedPlanCopyApplet", "uccAssignedPlanCopy", null, application.Application.ApplicationKey, true);
            return result + OpenModalWindow(PageUrl, 900, 600, "Review");
        }

        /// <summary>Closes the viewer; its opener refreshes.</summary>
        public Result OnClose()
        {
            return CloseModalView();
        }
    }
}

namespace Welririx.CDR.Building
{
    public class BldgReviewViewerApplet : ReviewViewerApplet
    {
        protected override CDRProductFamily Family
        {
            get { return CDRProductFamily.Building; }
        }
    }
}

namespace Welririx.CDR.Planning
{
    public class PlanReviewViewerApplet : ReviewViewerApplet
    {
        protected override CDRProductFamily Family
        {
            get { return CDRProductFamily.Planning; }
        }
    }
}

namespace Welririx.CDR.Project
{
    public class ProjReviewViewerApplet : ReviewViewerApplet
    {
        protected override CDRProductFamily Family
        {
            get { return CDRProductFamily.Project; }
        }
    }
}

namespace Welririx.CDR.Use
{
    public class UseReviewViewerApplet : ReviewViewerApplet
    {
        protected override CDRProductFamily Family
        {
            get { return CDRProductFamily.Use; }
        }
    }
}
