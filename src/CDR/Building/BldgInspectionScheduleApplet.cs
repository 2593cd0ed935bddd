using System;
using System.Collections.Generic;
using System.Linq;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Navigation;

namespace Welririx.CDR.Building
{
    /// <summary>
    /// Schedules the inspections of a building application: the inspector, call date and
    /// scheduled date filled in go at once to the inspections ticked, through the base's Update;
    /// the list then shows them as stored.
    /// </summary>
    public class BldgInspectionScheduleApplet : InspectionScheduleBaseApplet
    {
        private const string m_COMPID_INSPECTIONS = "Inspections";
        private const string m_COMPID_TEMPLATE = "Template";
        private static readonly string[] m_Binds = { "AssignedTo.EmployeeID", "CallDateTime", "ScheduledDateTime" };

        protected override string PageUrl
        {
            get { return PagePath + "/BldgInspectionSchedule.aspx"; }
        }

        /// <summary>Opens on the inspections of the building application with the key.</summary>
        public Result InitView(int buildingApplicationKey)
        {
            SaveStateValue("BuildingApplicationKey", buildingApplicationKey);
            CompList.Add(m_COMPID_TEMPLATE, NewComponent("Welririx.CDR.Building.Inspection"));
            Result result = LoadInspections();
            return result.HasFailed ? result : OpenModalWindow(PageUrl, 860, 520, "Schedule Inspections");
        }

        private Result LoadInspections()
        {
            var inspections = new ComponentCollection<Inspection>(CurrentUser);
            var where = new DBOperativeCollection();
            where.Add(new IDOperativeByCommonID("Building", "Inspection.BuildingApplication", ComparisonOperator.Equal,
                GetStateValue<int>("BuildingApplicationKey")));
            CompList.Add(m_COMPID_INSPECTIONS, inspections);
            return inspections.Load(where);
        }

        /// <summary>The Update button: the ticked inspections get the values filled in; refusals show.</summary>
        public Result OnUpdate()
        {
            var template = (IComponent)CompList.GetByID(m_COMPID_TEMPLATE);
            var grid = GetControlValue("gInspections") as GridState;
            List<IComponent> items = grid == null ? new List<IComponent>()
                : grid.SelectedKeys.Cast<object>().Select(k => grid.RowComponents[Convert.ToString(k)]).ToList();
            List<string> binds = m_Binds.Where(b => Convert.ToString(template.GetProperty(b)).Length > 0).ToList();
            var errors = new List<BulkUpdateError>();
            int updated = 0;
            Result result = Update(template, items, binds, errors, ref updated);
            result += LoadInspections();
            return errors.Count == 0 ? result : OpenMessageBox(string.Join(" ", errors.Select(e => e.Result.Description)));
        }
    }
}
