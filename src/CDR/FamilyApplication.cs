using System;
using System.Collections.Generic;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.Resources;

namespace Welririx.CDR
{
    /// <summary>
    /// A family's application (CDR_BUILDING.BUILDINGAPPLICATION, …): number (LoadByID finds it),
    /// type, status, and the common application (CDR.APPLICATION) that names it. Each family's class
    /// adds its key and status under the family's names.
    /// </summary>
    public interface IFamilyApplication : IComponent
    {
        string ApplicationNumber { get; set; }
        DateTime ApplicationDate { get; }

        /// <summary>The common application of this one, loaded; an empty one when there is none.</summary>
        IApplication Application { get; }
    }

    public abstract class FamilyApplication : LinkedComponent, IFamilyApplication
    {
        private Application m_Application;
        private Dictionary<string, Type> m_Kept;

        protected abstract CDRProductFamily Family { get; }

        /// <summary>The COMMONID of the status reference column (e.g. BuildingApplicationStatus).</summary>
        protected abstract string StatusColumn { get; }

        /// <summary>The family's application type interface (e.g. Building.IApplicationType).</summary>
        protected abstract Type ApplicationTypeInterface { get; }

        protected override IDictionary<string, Type> KeptReferences
        {
            get
            {
                return m_Kept ?? (m_Kept = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase)
                {
                    { "ApplicationType", ApplicationTypeInterface },
                    { StatusColumn, typeof(ICodeDescription) }
                });
            }
        }

        protected int Key
        {
            get { return Get<int>(Table.PrimaryKey.CommonId); }
            set { SetKey(Table.PrimaryKey.CommonId, value); }
        }

        public string ApplicationNumber
        {
            get { return Get<string>("ApplicationNumber") ?? ""; }
            set { Set("ApplicationNumber", value); }
        }

        public DateTime ApplicationDate
        {
            get { return GetDate("ApplicationDate"); }
        }

        protected ICodeDescription Status
        {
            get { return Kept<ICodeDescription>(StatusColumn); }
        }

        public IApplication Application
        {
            get
            {
                if (m_Application == null || m_Application.CDRProductFamilyApplicationKey != Key)
                {
                    m_Application = new Application { UserInfo = UserInfo };
                    DBOperativeCollection where = new DBOperativeCollection();
                    where.Add(new IDOperativeByCommonID("CDR", "Application.CDRProductFamily", ComparisonOperator.Equal, (int)Family));
                    where.Add(new IDOperativeByCommonID("CDR", "Application.CDRProductFamilyApplicationKey", ComparisonOperator.Equal, Key));
                    if (Key > 0)
                        m_Application.Load(where);
                }
                return m_Application;
            }
        }
    }

    /// <summary>
    /// A review of a family application (CDR_BUILDING.REVIEW, …): its type and the employee it is
    /// assigned to. Another ReviewKey than the one held forgets the rest. Key 1 is "no review".
    /// </summary>
    public interface IFamilyReview : IComponent
    {
        int ReviewKey { get; set; }
        ICodeDescription ReviewType { get; }
        IEmployee AssignedTo { get; }
        DateTime DueDate { get; }
    }

    public abstract class FamilyReview : LinkedComponent, IFamilyReview
    {
        private static readonly Dictionary<string, Type> m_Kept = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase)
        {
            { "ReviewType", typeof(ICodeDescription) },
            { "AssignedTo", typeof(IEmployee) }
        };

        protected override IDictionary<string, Type> KeptReferences
        {
            get { return m_Kept; }
        }

        public int ReviewKey
        {
            get { return Get<int>("ReviewKey"); }
            set { SetKey("ReviewKey", value); }
        }

        public ICodeDescription ReviewType
        {
            get { return Kept<ICodeDescription>("ReviewType"); }
        }

        public IEmployee AssignedTo
        {
            get { return Kept<IEmployee>("AssignedTo"); }
        }

        public DateTime DueDate
        {
            get { return GetDate("DueDate"); }
        }

        /// <summary>Stores a changed assignee (AssignedTo.EmployeeID) of a stored review.</summary>
        internal Result SaveAssignment()
        {
            SyncKept();
            if (ReviewKey <= 1 || !IsDirty("AssignedTo"))
                return Result.Success;
            if (AssignedTo.EmployeeID.Length > 0 && AssignedTo.EmployeeKey <= 0)
                return Result.Fail("Employee " + AssignedTo.EmployeeID + " does not exist.");
            Result result = Update();
            return result.IsNoDataFound ? Result.Fail("Review " + ReviewKey + " does not exist.") : result;
        }
    }
}
