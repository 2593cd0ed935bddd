using System.Collections.Generic;
using System.Collections.Specialized;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.UI.Web.Controls;

namespace Welririx.CDR
{
    /// <summary>
    /// The viewer of a family application, written once for the seven families: the information
    /// tab with the application's own fields, the fees area of ApplicationViewerBaseApplet, Plan
    /// Tracking for the families that have plan copies, and Related Applications. The contained
    /// applets read their record (Application.ApplicationKey) and RelatedGridSettings from it.
    /// Each family's viewer names its family.
    /// </summary>
    public abstract class FamilyApplicationViewerApplet : ApplicationViewerBaseApplet
    {
        protected const string m_COMPID_FAMILYAPPLICATION = "FamilyApplication";
        protected const string m_COMPID_APPLICATION = "Application";
        protected const string m_COMPID_FEETRANSACTIONS = "FeeTransactions";
        protected const string m_COMPID_DEPOSITFEES = "DepositFees";

        private static readonly Dictionary<CDRProductFamily, string> m_Viewers = new Dictionary<CDRProductFamily, string>
        {
            { CDRProductFamily.Building, "Welririx.CDR.Building.BldgApplicationViewerApplet" },
            { CDRProductFamily.BusinessLicense, "Welririx.CDR.BusinessLicense.LicApplicationViewerApplet" },
            { CDRProductFamily.CodeEnforcement, "Welririx.CDR.CodeEnforcement.CaseViewerApplet" },
            { CDRProductFamily.Planning, "Welririx.CDR.Planning.PlanApplicationViewerApplet" },
            { CDRProductFamily.Project, "Welririx.CDR.Project.ProjApplicationViewerApplet" },
            { CDRProductFamily.TradeLicense, "Welririx.CDR.TradeLicense.TradeLicenseViewerApplet" },
            { CDRProductFamily.Use, "Welririx.CDR.Use.UseApplicationViewerApplet" }
        };

        /// <summary>The viewer of a family; null for no family.</summary>
        public static string ViewerMoniker(CDRProductFamily family)
        {
            string moniker;
            return m_Viewers.TryGetValue(family, out moniker) ? moniker : null;
        }

        /// <summary>The container the viewer shows a contained applet in; null for one it does not hold.</summary>
        public static string ContainerOf(string containedMoniker)
        {
            return containedMoniker == "Welririx.CDR.PlanTrackingApplet" ? "uccPlanTracking"
                : containedMoniker == "Welririx.CDR.RelatedApplicationsGridApplet" ? "uccRelatedApplications" : null;
        }

        /// <summary>The family of the applications the viewer shows.</summary>
        protected abstract CDRProductFamily Family { get; }

        protected override string PageUrl
        {
            get { return "~/CDR/ApplicationViewer.aspx"; }
        }

        /// <summary>Plan copies are kept for building, planning, project and use applications.</summary>
        private bool HasPlanTracking
        {
            get { return Family == CDRProductFamily.Building || Family == CDRProductFamily.Planning
                || Family == CDRProductFamily.Project || Family == CDRProductFamily.Use; }
        }

        /// <summary>The related applications grid lists, adds, changes and deletes links to every family.</summary>
        public RelatedApplications RelatedGridSettings
        {
            get { return RelatedApplications.AllFamilies; }
        }

        /// <summary>Opens the viewer on the family application with the key; onParentTab as its callers pass it.</summary>
        public Result InitView(int familyApplicationKey, bool onParentTab)
        {
            SaveStateValue(m_OnParentTab, onParentTab);
            TabIds = new HybridDictionary();
            TabDecorator = "";
            InitInfoViewer(familyApplicationKey, Application.FamilyApplicationMoniker(Family));
            Result result = OnApplicationReload();
            if (!result.IsSuccess)
                return result;
            object key = GetCDRApplicationObject().ApplicationKey;
            if (HasPlanTracking)
                result += AddChildApplet("Welririx.CDR.PlanTrackingApplet", "uccPlanTracking", null, key, true);
            result += AddChildApplet("Welririx.CDR.RelatedApplicationsGridApplet", "uccRelatedApplications", null, key, true);
            return result + OpenWindow(PageUrl, 900, 640);
        }

        protected override Result InitialLoad()
        {
            return SetAccessFromApType(FindControl<TabPane>("tpApplInfo"));
        }

        /// <summary>Loads the family application, its common application, fee lines and deposit fees.</summary>
        public override Result OnApplicationReload(params object[] keys)
        {
            var application = (IFamilyApplication)new Application { UserInfo = CurrentUser, CDRProductFamily = Family,
                CDRProductFamilyApplicationKey = Converter.CastToInt(InfoKey) }.FamilyApplication;
            if (application == null || application.Application.ApplicationKey <= Welririx.CDR.Application.None)
                return new Result(ResultCodesApplet.ComponentIsNull, ResultSeverity.Error, LoadLocalString("ComponentIsNull"));
            IApplication common = application.Application;
            int key = common.ApplicationKey;
            var lines = NewComponent<IFeeTransactionCollection>();
            var where = new DBOperativeCollection();
            where.Add<IFeeTransaction>(x => x.Fee.Application.ApplicationKey == key);
            Result result = lines.Load(where);
            var deposits = new ComponentCollection<ApplicationFee>(CurrentUser);
            where = new DBOperativeCollection();
            where.Add<IFee>(x => x.Application.ApplicationKey == key && x.FeeTypeVersion.FeeType.FeeClass == FeeClass.Deposit);
            result += deposits.Load(where);
            CompList.Add(m_COMPID_FAMILYAPPLICATION, application);
            CompList.Add(m_COMPID_APPLICATION, common);
            CompList.Add(m_COMPID_FEETRANSACTIONS, lines);
            CompList.Add(m_COMPID_DEPOSITFEES, deposits);
            return result;
        }

        protected override IApplication GetCDRApplicationObject()
        {
            return CompList.GetByID(m_COMPID_APPLICATION) as IApplication;
        }

        /// <summary>Every fee action is open here; the screens they open are the fee accounting's.</summary>
        protected override Result SetAccessOnFeesArea()
        {
            return Result.Success;
        }

        /// <summary>Shows the Plan Tracking tab only for the families that have plan copies.</summary>
        protected override Result SetAccessFromApType(TabPane tp)
        {
            Result result = SetControlAttribute("tpgPlanTracking", "IsVisible", HasPlanTracking);
            // The building viewer's own buttons and applicants show only there.
            foreach (string id in new[] { "btnChangeApplicants", "btnChangeSite", "btnCloneApplication", "btnInspections", "btnAddGroup", "gApplicants" })
                result += SetControlAttribute(id, "IsVisible", Family == CDRProductFamily.Building);
            return result;
        }
    }
}
