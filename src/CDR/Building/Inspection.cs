/*
 * An inspection of a building application, with its assigned inspector and its scheduler held as
 * kept employee references. AssignInspector, SetCallDate and ScheduleInspection each change fields
 * and then store the record with Update. CheckScheduleCondition only reads the dates, and
 * ScheduleInspection does not call it.
 */
using System;
using System.Collections.Generic;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.CDR.Inspection;
using Welririx.Resources;

namespace Welririx.CDR.Building
{
    /// <summary>An inspection of a building application (CDR_BUILDING.INSPECTION).</summary>
    public class Inspection : LinkedComponent, ICDRInspection
    {
        /// <summary>
        /// Keys are matched ignoring case, so "assignedto" finds the same entry as "AssignedTo".
        /// </summary>
        private static readonly Dictionary<string, Type> m_Kept = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase)
        {
            { "AssignedTo", typeof(IEmployee) },
            { "ScheduledBy", typeof(IEmployee) }
        };

        protected override IDictionary<string, Type> KeptReferences
        {
            get { return m_Kept; }
        }

        public int InspectionKey
        {
            get { return Get<int>("InspectionKey"); }
        }

        public IEmployee AssignedTo
        {
            get { return Kept<IEmployee>("AssignedTo"); }
        }

        public DateTime CallDateTime
        {
            get { return GetDate("CallDateTime"); }
        }

        public DateTime ScheduledDateTime
        {
            get { return GetDate("ScheduledDateTime"); }
            set { SetDate("ScheduledDateTime", value); }
        }

        public bool IsScheduled
        {
            set { Set("IsScheduled", value); }
        }

        public IEmployee ScheduledBy
        {
            get { return Kept<IEmployee>("ScheduledBy"); }
        }

        public Result AssignInspector(IEmployee inspector)
        {
            // An employee ID that is empty or only blanks clears the assignment, and the inspector
            // check is skipped for it.
            bool assigned = inspector.EmployeeID.Trim().Length > 0;
            if (assigned && !inspector.IsInspector)
                return Result.Fail(inspector.EmployeeID + " is no inspector.");
            SetKept("AssignedTo", assigned ? inspector : null);
            return Update();
        }

        public Result SetCallDate(DateTime callDate)
        {
            SetDate("CallDateTime", callDate);
            return Update();
        }

        public Result CheckScheduleCondition()
        {
            // With no call date (MinValue) the check passes. Otherwise only the dates are
            // compared, not the times. Against a call on 3 May at 14:00, a schedule of 3 May at
            // 09:00 passes, and 2 May returns a warning rather than an error.
            if (CallDateTime == DateTime.MinValue || ScheduledDateTime.Date >= CallDateTime.Date)
                return Result.Success;
            return new Result(InspectionResultCodes.ScheduleConditionFailed, ResultSeverity.Warning,
                "Inspection " + InspectionKey + " cannot be scheduled before its call date " + CallDateTime.ToShortDateString() + ".");
        }

        public Result ScheduleInspection(DateTime when)
        {
            ScheduledDateTime = when;
            IsScheduled = true;
            // Sets the current user name as the EmployeeID of the kept ScheduledBy reference.
            ScheduledBy.EmployeeID = UserInfo.UserName;
            return Update();
        }
    }
}
