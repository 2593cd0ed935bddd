/*
 * Lists the applications of one family in a search popup. The abstract base keeps the family,
 * table and column COMMONIDs each subclass passes in. PerformSearch filters out key 1 and, when a
 * number is entered, filters on it, then searches sorted by number, renames the four result
 * columns and loads them into the popup's grid. Each subclass only names its family's table and
 * columns.
 */
using System.Data;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.Search;
using Welririx.UI.Web.Controls;

namespace Welririx.CDR
{
    /// <summary>
    /// The application search popup of a family: lists the family's applications (number, type,
    /// status, description) whose number holds the text entered, and closes with the state of its
    /// grid, whose SelectedKey is the number of the application picked.
    /// </summary>
    public abstract class ApplicationsPopupApplet : SearchApplet
    {
        /// <summary>
        /// Set once in the constructor and read only by PerformSearch to build COMMONIDs.
        /// </summary>
        private readonly string m_Family, m_Table, m_NumberColumn, m_TypeColumn, m_StatusColumn;

        /// <summary>The family and application table, with the COMMONIDs of its number, type and status columns.</summary>
        protected ApplicationsPopupApplet(string family, string table, string numberColumn, string typeColumn, string statusColumn)
        {
            m_Family = family;
            m_Table = table;
            m_NumberColumn = numberColumn;
            m_TypeColumn = typeColumn;
            m_StatusColumn = statusColumn;
            DefaultTitle = "Applications";
        }

        protected override string PageUrl
        {
            get { return "~/CDR/ApplicationsPopup.ascx"; }
        }

        /// <summary>Opens the popup (modal, multiple selection) and lists the family's applications.</summary>
        public Result InitView(bool modal, bool multiSelect)
        {
            // Hands the base InitView this popup's page.
            return InitView(modal, true, PageUrl);
        }

        /// <summary>The form the Project popup is called in.</summary>
        public Result InitView(bool modal, bool multiSelect, bool withChildren)
        {
            // Goes through the two-argument form, so it opens the same page.
            return InitView(modal, multiSelect);
        }

        protected override Result PerformSearch(DBOperativeCollection wheres, bool substitute)
        {
            // The key column is taken as the table name plus "Key", e.g. "BuildingApplication"
            // gives "BuildingApplication.BuildingApplicationKey".
            string table = m_Table + ".";
            // Key 1 is the family's "no application" row.
            wheres.Add(new IDOperativeByCommonID(m_Family, table + m_Table + "Key", ComparisonOperator.Greater, 1));
            // A blank or whitespace entry adds no number filter, so every application above key 1
            // is listed.
            string number = GetControlValue<string>("ebNumber");
            if (!string.IsNullOrWhiteSpace(number))
                wheres.Add(new IDOperativeByCommonID(m_Family, table + m_NumberColumn, ComparisonOperator.Contains, number.Trim()));
            // The type is read through its reference, e.g.
            // "BuildingApplication.ApplicationType.ApplicationType", and the status as its Code;
            // results are sorted by number.
            DataTable found = ComponentSearch.Search(m_Family, m_Table, new[] { table + m_NumberColumn,
                table + m_TypeColumn + "." + m_TypeColumn, table + m_StatusColumn + ".Code", table + "Description" },
                wheres, table + m_NumberColumn, CurrentUser);
            // Renaming goes by position, so it relies on the columns coming back in the requested
            // order; it gives the grid the same column names for every family.
            string[] names = { "ApplicationNumber", "ApplicationType", "Status", "Description" };
            for (int i = 0; i < names.Length; i++)
                found.Columns[i].ColumnName = names[i];
            GridState grid = GridStateOf(GetGridName());
            Result result = grid.AddData(found, false);
            // With no rows the popup shows a message box, and its result is returned in place of
            // the grid's.
            return found.Rows.Count > 0 ? result : OpenMessageBox("No applications found.");
        }
    }
}

namespace Welririx.CDR.Building
{
    public class BldgApplicationsPopupApplet : ApplicationsPopupApplet
    {
        public BldgApplicationsPopupApplet()
            : base("Building", "BuildingApplication", "ApplicationNumber", "ApplicationType", "BuildingApplicationStatus")
        {
        }
    }
}

namespace Welririx.CDR.BusinessLicense
{
    public class LicensesPopupApplet : ApplicationsPopupApplet
    {
        public LicensesPopupApplet()
            : base("BusinessLicense", "LicenseApplication", "LicenseNumber", "LicenseType", "BusinessLicenseStatus")
        {
        }
    }
}

namespace Welririx.CDR.CodeEnforcement
{
    public class CodeEnforcementPopupApplet : ApplicationsPopupApplet
    {
        /// <summary>
        /// The table here is "Case", so the key column becomes "Case.CaseKey".
        /// </summary>
        public CodeEnforcementPopupApplet()
            : base("CodeEnforcement", "Case", "CaseNumber", "CaseType", "CaseInfoStatus")
        {
        }
    }
}

namespace Welririx.CDR.Planning
{
    public class PlanApplicationsPopupApplet : ApplicationsPopupApplet
    {
        public PlanApplicationsPopupApplet()
            : base("Planning", "PlanningApplication", "ApplicationNumber", "ApplicationType", "PlanApplicationStatus")
        {
        }
    }
}

namespace Welririx.CDR.Project
{
    public class ProjApplicationsPopupApplet : ApplicationsPopupApplet
    {
        public ProjApplicationsPopupApplet()
            : base("Project", "ProjectApplication", "ApplicationNumber", "ApplicationType", "ProjectApplicationStatus")
        {
        }
    }
}

namespace Welririx.CDR.TradeLicense
{
    public class TradeLicensesPopupApplet : ApplicationsPopupApplet
    {
        /// <summary>
        /// Family and table share the name "TradeLicense", so the key column is
        /// "TradeLicense.TradeLicenseKey".
        /// </summary>
        public TradeLicensesPopupApplet()
            : base("TradeLicense", "TradeLicense", "LicenseNumber", "LicenseType", "TradeStatus")
        {
        }
    }
}

namespace Welririx.CDR.Use
{
    public class UseApplicationsPopupApplet : ApplicationsPopupApplet
    {
        public UseApplicationsPopupApplet()
            : base("Use", "UseApplication", "ApplicationNumber", "ApplicationType", "UseApplicationStatus")
        {
        }
    }
}
