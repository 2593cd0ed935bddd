using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;

namespace Welririx.CDR
{
    /// <summary>
    /// The common application (CDR.APPLICATION): one row for each family application, naming its
    /// family and its key there. Plan copies and related links belong to it.
    /// Key 1 is "no application".
    /// </summary>
    public interface IApplication : IComponent
    {
        int ApplicationKey { get; set; }
        CDRProductFamily CDRProductFamily { get; set; }

        /// <summary>The key of the family application (e.g. BuildingApplicationKey).</summary>
        int CDRProductFamilyApplicationKey { get; set; }

        /// <summary>The family application behind it, loaded; null for another family or none.</summary>
        IComponent FamilyApplication { get; }

        /// <summary>The family application's number (e.g. BLD-24-0001); "" when there is none.</summary>
        string ApplicationNumber { get; }

        /// <summary>Reads the first application the criteria match; NoDataFound when none does.</summary>
        Result Load(DBOperativeCollection wheres);

        /// <summary>
        /// Moves the application on after a change of its links (e.g. a new related link). This
        /// installation defines no process states, so the step checks that the application exists:
        /// Success when it does, NoDataFound for no application (key 1 or less, or no row).
        /// </summary>
        Result ProcessNextState();
    }

    public class Application : Component, IApplication
    {
        public const int None = 1;

        public int ApplicationKey
        {
            get { return Get<int>("ApplicationKey"); }
            set
            {
                if (ApplicationKey != value)
                    Clear();
                Set("ApplicationKey", value > 0 ? (object)value : null);
            }
        }

        public CDRProductFamily CDRProductFamily
        {
            get { return Get<CDRProductFamily>("CDRProductFamily"); }
            set { Set("CDRProductFamily", (int)value); }
        }

        public int CDRProductFamilyApplicationKey
        {
            get { return Get<int>("CDRProductFamilyApplicationKey"); }
            set { Set("CDRProductFamilyApplicationKey", value); }
        }

        public IComponent FamilyApplication
        {
            get
            {
                string moniker = FamilyApplicationMoniker(CDRProductFamily);
                IComponent application = moniker == null ? null : ComponentFactory.Create(moniker, UserInfo) as IComponent;
                if (application == null || CDRProductFamilyApplicationKey <= 0)
                    return null;
                application.SetProperty(Metadata.FindTable(moniker).PrimaryKey.CommonId, CDRProductFamilyApplicationKey);
                Result result = application.LoadByKey();
                return result.IsSuccess && !result.IsNoDataFound ? application : null;
            }
        }

        public string ApplicationNumber
        {
            get
            {
                IFamilyApplication application = FamilyApplication as IFamilyApplication;
                return application == null ? "" : application.ApplicationNumber;
            }
        }

        /// <summary>The moniker of a family's application component; null for no family.</summary>
        public static string FamilyApplicationMoniker(CDRProductFamily family)
        {
            switch (family)
            {
                case CDRProductFamily.Building: return "Welririx.CDR.Building.BuildingApplication";
                case CDRProductFamily.Planning: return "Welririx.CDR.Planning.PlanningApplication";
                case CDRProductFamily.Project: return "Welririx.CDR.Project.ProjectApplication";
                case CDRProductFamily.Use: return "Welririx.CDR.Use.UseApplication";
                case CDRProductFamily.CodeEnforcement: return "Welririx.CDR.CodeEnforcement.Case";
                case CDRProductFamily.BusinessLicense: return "Welririx.CDR.BusinessLicense.LicenseApplication";
                case CDRProductFamily.TradeLicense: return "Welririx.CDR.TradeLicense.TradeLicense";
                default: return null;
            }
        }

        public Result Load(DBOperativeCollection wheres)
        {
            ComponentCollection<Application> found = new ComponentCollection<Application>(UserInfo);
            Result result = found.Load(wheres);
            if (result.HasFailed || result.IsNoDataFound)
                return result;
            ApplicationKey = found[0].ApplicationKey;
            return LoadByKey();
        }

        public Result ProcessNextState()
        {
            if (ApplicationKey <= None)
                return Result.NoDataFound;
            return LoadByKey();
        }
    }
}
