using System;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Resources;

namespace Welririx.CDR.Inspection
{
    /// <summary>
    /// An inspection of an application: the inspector it is assigned to, when it was called in,
    /// and when it is scheduled and by whom. Each operation saves the inspection.
    /// </summary>
    public interface ICDRInspection : IComponent
    {
        IEmployee AssignedTo { get; }
        DateTime CallDateTime { get; }

        /// <summary>DateTime.MinValue: not scheduled.</summary>
        DateTime ScheduledDateTime { get; set; }
        bool IsScheduled { set; }
        IEmployee ScheduledBy { get; }

        /// <summary>Assigns the employee; one who is no inspector is refused, a blank one unassigns.</summary>
        Result AssignInspector(IEmployee inspector);
        Result SetCallDate(DateTime callDate);

        /// <summary>An inspection is not scheduled before its call date: ScheduleConditionFailed (a warning) when it would be.</summary>
        Result CheckScheduleCondition();

        /// <summary>Schedules it for the date, by the signed-in user.</summary>
        Result ScheduleInspection(DateTime when);
    }

    public static class InspectionResultCodes
    {
        /// <summary>The scheduled date fails the schedule condition.</summary>
        public const long ScheduleConditionFailed = 4748992;
    }
}
