namespace Welririx.CDR
{
    /// <summary>
    /// Where a plan copy is: checked in (in the office; a new copy is Available, the same value),
    /// or checked out to an applicant, an outsource or a reviewer. Stored as the text the plan copy
    /// grids show in their status column ("CheckedIn", "Applicant", "Outsource", "Reviewer"); see
    /// PlanCopyText.
    /// </summary>
    public enum CopyStatus
    {
        CheckedIn = 0,
        Available = CheckedIn,
        Applicant = 1,
        Outsource = 2,
        Reviewer = 3
    }

    /// <summary>Who a logged check in or out went to or came from (stored by name).</summary>
    public enum CheckOutType
    {
        None = 0,
        Applicant = 1,
        Outsource = 2,
        Reviewer = 3
    }

    /// <summary>What a plan copy log row records (stored by name): In, Out, Change, or None for an edit.</summary>
    public enum PlanCopyLogStatusType
    {
        None = 0,
        In = 1,
        Out = 2,
        Change = 3
    }

    /// <summary>
    /// The nine check in, check out and change actions of PlanCopyInOutChangeApplet.
    /// </summary>
    public enum PlanCopyInOutChangeType
    {
        ApplicantCheckIn = 0,
        ApplicantCheckOut = 1,
        ApplicantChange = 2,
        OutsourceCheckIn = 3,
        OutsourceCheckOut = 4,
        OutsourceChange = 5,
        ReviewerCheckIn = 6,
        ReviewerCheckOut = 7,
        ReviewerChange = 8
    }

    /// <summary>The stored names of the plan copy enums (ToString of a shared value may give another alias under Mono).</summary>
    public static class PlanCopyText
    {
        private static readonly string[] m_Statuses = { "CheckedIn", "Applicant", "Outsource", "Reviewer" };

        public static string Name(CopyStatus status)
        {
            int i = (int)status;
            return i >= 0 && i < m_Statuses.Length ? m_Statuses[i] : m_Statuses[0];
        }

        /// <summary>Who holds a copy of the status (None when checked in).</summary>
        public static CheckOutType Holder(CopyStatus status)
        {
            return (CheckOutType)(int)status;
        }
    }
}
