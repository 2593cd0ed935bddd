using System;
using System.Collections.Generic;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Resources;

namespace Welririx.CDR
{
    /// <summary>
    /// One row of a plan copy's history (CDR.PLANCOPYLOG): In, Out, Change or None (an edit), the
    /// kind of holder and the holder (applicant contact, outsource or reviewer), the location, the
    /// time, comments and who logged it. Rows are written by UpdateWithLog and the check in/out
    /// operations, and may be added and edited from the history screen. Key 1 is "no log row".
    /// </summary>
    public interface IPlanCopyLog : IComponent
    {
        int PlanCopyLogKey { get; set; }
        ICommonPlanCopy CommonPlanCopy { get; }
        IApplication Application { get; }
        PlanCopyLogStatusType Status { get; set; }
        CheckOutType CheckedInOutToType { get; set; }

        /// <summary>NullDefault.DateTimeDefault when not set; Add refuses a row without it.</summary>
        DateTime LogDateTime { get; set; }

        IContact Contact { get; set; }
        IEmployee Reviewer { get; set; }
        string Outsource { get; set; }
        IPlanLocation Location { get; set; }
        string Comments { get; set; }
        string LoggedBy { get; }
    }

    public interface IPlanCopyLogCollection : IComponentCollection
    {
    }

    public class PlanCopyLog : LinkedComponent, IPlanCopyLog
    {
        private static readonly Dictionary<string, Type> m_Kept = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase)
        {
            { "CommonPlanCopy", typeof(ICommonPlanCopy) },
            { "Application", typeof(IApplication) },
            { "Contact", typeof(IContact) },
            { "Reviewer", typeof(IEmployee) },
            { "Location", typeof(IPlanLocation) }
        };

        protected override IDictionary<string, Type> KeptReferences
        {
            get { return m_Kept; }
        }

        public int PlanCopyLogKey
        {
            get { return Get<int>("PlanCopyLogKey"); }
            set { SetKey("PlanCopyLogKey", value); }
        }

        public ICommonPlanCopy CommonPlanCopy
        {
            get { return Kept<ICommonPlanCopy>("CommonPlanCopy"); }
        }

        public IApplication Application
        {
            get { return Kept<IApplication>("Application"); }
        }

        public PlanCopyLogStatusType Status
        {
            get { return Get<PlanCopyLogStatusType>("Status"); }
            set { Set("Status", value.ToString()); }
        }

        public CheckOutType CheckedInOutToType
        {
            get { return Get<CheckOutType>("CheckedInOutToType"); }
            set { Set("CheckedInOutToType", value.ToString()); }
        }

        public DateTime LogDateTime
        {
            get { return GetDate("LogDateTime"); }
            set { SetDate("LogDateTime", value); }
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

        public IPlanLocation Location
        {
            get { return Kept<IPlanLocation>("Location"); }
            set { SetKept("Location", value); }
        }

        public string Comments
        {
            get { return Get<string>("Comments") ?? ""; }
            set { Set("Comments", value); }
        }

        public string LoggedBy
        {
            get { return Get<string>("LoggedBy") ?? ""; }
        }

        internal void SetColumn(string column, object value)
        {
            Set(column, value);
        }

        /// <summary>
        /// Inserts the row (a key of 1 or less is dropped, so the database gives one). It needs its
        /// copy and a time; an unknown location code is refused. LoggedBy is the signed-in user.
        /// </summary>
        public override Result Add()
        {
            if (PlanCopyLogKey <= 1)
                Set("PlanCopyLogKey", null);
            Result check = Check();
            if (check.HasFailed)
                return check;
            if (Get<string>("Status") == null)
                Status = PlanCopyLogStatusType.None;
            if (Get<string>("CheckedInOutToType") == null)
                CheckedInOutToType = CheckOutType.None;
            if (UserInfo != null && LoggedBy.Length == 0)
                Set("LoggedBy", UserInfo.UserName);
            return base.Add();
        }

        public override Result Update()
        {
            Result check = Check();
            return check.HasFailed ? check : base.Update();
        }

        private Result Check()
        {
            SyncKept();
            if (Get<int>("CommonPlanCopy") <= 0)
                return Result.Fail("A plan copy log row needs its plan copy.");
            if (LogDateTime == NullDefault.DateTimeDefault)
                return Result.Fail("DateTime is required");
            if (Location.PlanLocationKey <= 0 && Location.Code.Trim().Length > 0)
                return Result.Fail("Location " + Location.Code + " does not exist.");
            return Result.Success;
        }
    }

    public class PlanCopyLogCollection : ComponentCollection<PlanCopyLog>, IPlanCopyLogCollection
    {
    }
}
