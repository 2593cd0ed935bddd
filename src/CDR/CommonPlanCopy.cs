using System;
using System.Collections.Generic;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.Resources;

namespace Welririx.CDR
{
    /// <summary>
    /// A plan copy's own data (CDR.COMMONPLANCOPY): number, id, version and type, status and who
    /// holds it (applicant contact, outsource, reviewer), current location, and their times. Also
    /// the form object of the plan copy screens. Saving refuses a single-plan location that another
    /// copy already uses (code 4783996) and an unknown location code.
    /// </summary>
    public interface ICommonPlanCopy : IComponent
    {
        int CommonPlanCopyKey { get; set; }
        int CopyNumber { get; set; }
        string CopyId { get; set; }
        string Version { get; set; }
        ICodeDescription PlanCopyType { get; set; }
        CopyStatus CopyStatus { get; set; }
        DateTime CopyStatusDateTime { get; set; }
        IPlanLocation CurrentLocation { get; set; }
        DateTime CurrentLocationDateTime { get; set; }
        IContact Contact { get; set; }
        IEmployee Reviewer { get; set; }
        string Outsource { get; set; }

        /// <summary>The comment of the next log row (not stored with the copy).</summary>
        string LogComments { get; set; }

        /// <summary>The log rows of the copy, oldest first (loaded on first use after a load).</summary>
        IPlanCopyLogCollection PlanCopyLogs { get; }

        /// <summary>Whether a column (COMMONID or database name, e.g. "CURRENTLOC") changed since the copy was read or saved.</summary>
        bool IsDirty(string column);

        /// <summary>
        /// Updates the copy and writes one log row for it, in one transaction: In when it was
        /// checked in, Out when checked out, Change when its holder changed, else None; dated with
        /// the status time when that changed, else now. The row belongs to the application (1 or
        /// less: the copy's own application).
        /// </summary>
        Result UpdateWithLog(int applicationKey);
    }

    public class CommonPlanCopy : LinkedComponent, ICommonPlanCopy
    {
        /// <summary>The result code of a single-plan location already used by another copy.</summary>
        public const long LocationInUse = 4783996;

        private static readonly Dictionary<string, Type> m_Kept = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase)
        {
            { "PlanCopyType", typeof(ICodeDescription) },
            { "CurrentLocation", typeof(IPlanLocation) },
            { "Contact", typeof(IContact) },
            { "Reviewer", typeof(IEmployee) }
        };

        private PlanCopyLogCollection m_Logs;

        protected override IDictionary<string, Type> KeptReferences
        {
            get { return m_Kept; }
        }

        public int CommonPlanCopyKey
        {
            get { return Get<int>("CommonPlanCopyKey"); }
            set { SetKey("CommonPlanCopyKey", value); }
        }

        public int CopyNumber
        {
            get { return Get<int>("CopyNumber"); }
            set { Set("CopyNumber", value); }
        }

        public string CopyId
        {
            get { return Get<string>("CopyId") ?? ""; }
            set { Set("CopyId", value); }
        }

        public string Version
        {
            get { return Get<string>("Version") ?? ""; }
            set { Set("Version", value); }
        }

        public ICodeDescription PlanCopyType
        {
            get { return Kept<ICodeDescription>("PlanCopyType"); }
            set { SetKept("PlanCopyType", value); }
        }

        public CopyStatus CopyStatus
        {
            get { return Get<CopyStatus>("CopyStatus"); }
            set { Set("CopyStatus", PlanCopyText.Name(value)); }
        }

        public DateTime CopyStatusDateTime
        {
            get { return GetDate("CopyStatusDateTime"); }
            set { SetDate("CopyStatusDateTime", value); }
        }

        public IPlanLocation CurrentLocation
        {
            get { return Kept<IPlanLocation>("CurrentLocation"); }
            set { SetKept("CurrentLocation", value); }
        }

        public DateTime CurrentLocationDateTime
        {
            get { return GetDate("CurrentLocationDateTime"); }
            set { SetDate("CurrentLocationDateTime", value); }
        }

        public IContact Contact
        {
            get { return Kept<IContact>("Contact"); }
            set { SetKept("Contact", value); }
        }

        public IEmployee Reviewer
        {
            get { return Kept<IEmployee>("Reviewer"); }
            set { SetKept("Reviewer", value); }
        }

        public string Outsource
        {
            get { return Get<string>("Outsource") ?? ""; }
            set { Set("Outsource", value); }
        }

        public string LogComments { get; set; }

        public IPlanCopyLogCollection PlanCopyLogs
        {
            get
            {
                if (m_Logs == null)
                {
                    m_Logs = new PlanCopyLogCollection { UserInfo = UserInfo, Parent = this };
                    m_Logs.SetProperty("CommonPlanCopy", CommonPlanCopyKey);
                    m_Logs.Load();
                }
                return m_Logs;
            }
        }

        public override Result SetProperty(string name, object value)
        {
            if (string.Equals(name, "CopyStatus", StringComparison.OrdinalIgnoreCase) && Converter.CastToString(value).Trim().Length > 0)
            {
                try
                {
                    CopyStatus = ValueConverter.To<CopyStatus>(value);
                    return Result.Success;
                }
                catch (ArgumentException ex)
                {
                    return new Result(WrongTypeCode, ResultSeverity.Error, "'" + value + "' is not a valid CopyStatus.", ex);
                }
            }
            return base.SetProperty(name, value);
        }

        /// <summary>Drops the key only (after an add that was rolled back), so the next save adds again.</summary>
        internal void ForgetKey()
        {
            Set("CommonPlanCopyKey", null);
        }

        public override Result LoadByKey()
        {
            m_Logs = null;
            return base.LoadByKey();
        }

        public override Result Clear()
        {
            m_Logs = null;
            LogComments = null;
            return base.Clear();
        }

        public override Result Add()
        {
            if (CommonPlanCopyKey <= 0)
                Set("CommonPlanCopyKey", null);
            if (Get<string>("CopyStatus") == null)
                CopyStatus = CopyStatus.CheckedIn;
            if (CopyStatusDateTime == NullDefault.DateTimeDefault)
                CopyStatusDateTime = DateTime.Now;
            Result result = CheckLocation();
            return result.IsSuccess ? base.Add() : result;
        }

        public override Result Update()
        {
            Result result = CheckLocation();
            return result.IsSuccess ? base.Update() : result;
        }

        /// <summary>Deletes the copy's log rows, then the copy, in one transaction.</summary>
        public override Result Delete()
        {
            return Guard(() =>
            {
                using (DataTransaction transaction = new DataTransaction(Provider))
                {
                    Result result = Result.Success;
                    foreach (IComponent log in PlanCopyLogs)
                        result += log.Delete();
                    if (result.IsSuccess)
                        result = base.Delete();
                    if (result.IsSuccess)
                        transaction.Commit();
                    m_Logs = null;
                    return result;
                }
            });
        }

        public Result UpdateWithLog(int applicationKey)
        {
            SyncKept();
            PlanCopyLogStatusType status = PlanCopyLogStatusType.None;
            if (IsDirty("CopyStatus"))
                status = CopyStatus == CopyStatus.CheckedIn ? PlanCopyLogStatusType.In : PlanCopyLogStatusType.Out;
            else if (IsDirty("Contact") || IsDirty("Reviewer") || IsDirty("Outsource"))
                status = PlanCopyLogStatusType.Change;
            DateTime when = IsDirty("CopyStatusDateTime") && CopyStatusDateTime != NullDefault.DateTimeDefault
                ? CopyStatusDateTime : DateTime.Now;
            return UpdateWithLog(applicationKey, status, when);
        }

        /// <summary>Updates the copy and writes a log row of the status and time, in one transaction.</summary>
        internal Result UpdateWithLog(int applicationKey, PlanCopyLogStatusType status, DateTime when)
        {
            SyncKept();
            PlanCopyLog log = NewLog(applicationKey, status, when);
            return Guard(() =>
            {
                using (DataTransaction transaction = new DataTransaction(Provider))
                {
                    Result result = Update();
                    if (result.IsNoDataFound)
                        result = Result.Fail("Plan copy " + CommonPlanCopyKey + " does not exist.");
                    if (result.IsSuccess)
                        result = log.Add();
                    if (result.IsSuccess && !result.IsNoDataFound)
                    {
                        transaction.Commit();
                        m_Logs = null;
                    }
                    return result;
                }
            });
        }

        /// <summary>
        /// The log row of a change about to be saved: for In the holder the copy came back from,
        /// otherwise the holder it has now; its location, time and comments.
        /// </summary>
        private PlanCopyLog NewLog(int applicationKey, PlanCopyLogStatusType status, DateTime when)
        {
            bool returned = status == PlanCopyLogStatusType.In;
            CopyStatus holder = returned ? ValueConverter.To<CopyStatus>(SavedValue("CopyStatus")) : CopyStatus;
            PlanCopyLog log = new PlanCopyLog { UserInfo = UserInfo };
            log.SetColumn("CommonPlanCopy", CommonPlanCopyKey);
            log.SetColumn("Application", applicationKey > Application.None ? applicationKey : ApplicationOfCopy());
            log.Status = status;
            log.CheckedInOutToType = PlanCopyText.Holder(holder);
            switch (log.CheckedInOutToType)
            {
                case CheckOutType.Applicant:
                    log.SetColumn("Contact", returned ? SavedValue("Contact") : Get<object>("Contact"));
                    break;
                case CheckOutType.Outsource:
                    log.SetColumn("Outsource", returned ? SavedValue("Outsource") : Get<object>("Outsource"));
                    break;
                case CheckOutType.Reviewer:
                    log.SetColumn("Reviewer", returned ? SavedValue("Reviewer") : Get<object>("Reviewer"));
                    break;
            }
            log.SetColumn("Location", Get<object>("CurrentLocation"));
            log.LogDateTime = when;
            log.Comments = LogComments;
            return log;
        }

        /// <summary>The application of the plan copy that this common copy belongs to; null when none.</summary>
        private object ApplicationOfCopy()
        {
            ComponentCollection<PlanCopy> copies = new ComponentCollection<PlanCopy>(UserInfo);
            copies.SetProperty("CommonPlanCopy", CommonPlanCopyKey);
            return copies.Load().IsSuccess && copies.Count > 0 ? copies[0].GetProperty("Application") : null;
        }

        /// <summary>
        /// Refuses an unknown location code, and a single-plan location that another copy uses
        /// when the copy moves there.
        /// </summary>
        private Result CheckLocation()
        {
            IPlanLocation location = CurrentLocation;
            SyncKept();
            if (location.PlanLocationKey <= 0)
                return location.Code.Trim().Length == 0 ? Result.Success
                    : Result.Fail("Location " + location.Code + " does not exist.");
            if (!location.IsSinglePlan || !IsDirty("CurrentLocation"))
                return Result.Success;
            DBOperativeCollection where = new DBOperativeCollection();
            where.Add(new IDOperativeByCommonID("CDR", "CommonPlanCopy.CurrentLocation", ComparisonOperator.Equal, location.PlanLocationKey));
            if (CommonPlanCopyKey > 0)
                where.Add(new IDOperativeByCommonID("CDR", "CommonPlanCopy.CommonPlanCopyKey", ComparisonOperator.IsNot, CommonPlanCopyKey));
            ComponentCollection<CommonPlanCopy> others = new ComponentCollection<CommonPlanCopy>(UserInfo);
            Result result = others.Load(where);
            if (result.HasFailed)
                return result;
            return others.Count == 0 ? Result.Success
                : new Result(LocationInUse, ResultSeverity.Error, "Location is in use");
        }

        /// <summary>
        /// Takes the status, holder and location of a check in, check out or change: the holder of
        /// the status from the edited copy (the others cleared), its location, the status time, and
        /// the location time when the copy moves.
        /// </summary>
        internal void TakeChange(CopyStatus status, ICommonPlanCopy edited, DateTime when)
        {
            CopyStatus = status;
            CopyStatusDateTime = when;
            Contact = status == CopyStatus.Applicant ? edited.Contact : null;
            Outsource = status == CopyStatus.Outsource ? edited.Outsource : null;
            Reviewer = status == CopyStatus.Reviewer ? edited.Reviewer : null;
            CurrentLocation = edited.CurrentLocation;
            if (CurrentLocation.PlanLocationKey <= 0)
                CurrentLocationDateTime = NullDefault.DateTimeDefault;
            else if (IsDirty("CurrentLocation"))
                CurrentLocationDateTime = edited.CurrentLocationDateTime != NullDefault.DateTimeDefault
                    ? edited.CurrentLocationDateTime : when;
            LogComments = edited.LogComments;
        }
    }
}
