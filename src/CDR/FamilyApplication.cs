using System;
using System.Collections.Generic;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.AssetManagement;
using Welririx.Property;
using Welririx.Resources;

namespace Welririx.CDR
{
    /// <summary>
    /// A family's application (CDR_BUILDING.BUILDINGAPPLICATION, …): number (LoadByID finds it),
    /// type, status, and the common application (CDR.APPLICATION) that names it. Each family's class
    /// adds its key and status under the family's names. The detail fields and the site keys are
    /// what the project hierarchy panels show.
    /// </summary>
    public interface IFamilyApplication : IComponent
    {
        /// <summary>The family's number (ApplicationNumber; CaseNumber, LicenseNumber for cases and licenses).</summary>
        string ApplicationNumber { get; set; }
        DateTime ApplicationDate { get; }

        /// <summary>The common application of this one, loaded; an empty one when there is none.</summary>
        IApplication Application { get; }

        CDRProductFamily CDRProductFamily { get; }
        string ApplicationName { get; }
        string Description { get; }
        string Priority { get; }
        string CurrentMilestone { get; }
        string Location { get; }
        string OccupancyType { get; }
        string WorkType { get; }

        /// <summary>The code of its type (e.g. NEW); "" without a type.</summary>
        string TypeCode { get; }

        /// <summary>The code of its status; "" without one.</summary>
        string StatusCode { get; }

        /// <summary>No expiry: DateTime.MinValue (01/01/0001).</summary>
        DateTime ExpireDateTime { get; }

        AssetLink Asset { get; }
        ParcelLink Parcel { get; }
        PropertyLink Property { get; }
        AddressLink Address { get; }
        decimal LinearFromFeet { get; }
        decimal LinearToFeet { get; }

        /// <summary>With its key set: that row; else the row of its number. NoDataFound when none.</summary>
        new Result Load();

        /// <summary>The first application (in key order) the criteria match; NoDataFound when none does.</summary>
        Result Load(DBOperativeCollection wheres);
    }

    public abstract class FamilyApplication : LinkedComponent, IFamilyApplication
    {
        private Application m_Application;
        private Dictionary<string, Type> m_Kept;

        protected abstract CDRProductFamily Family { get; }

        /// <summary>The COMMONID of the status reference column (e.g. BuildingApplicationStatus).</summary>
        protected abstract string StatusColumn { get; }

        /// <summary>The COMMONID of the number column (ApplicationNumber, CaseNumber, LicenseNumber).</summary>
        protected virtual string NumberColumn
        {
            get { return "ApplicationNumber"; }
        }

        /// <summary>The COMMONID of the type reference column, which is also the code column of the type table.</summary>
        protected virtual string TypeColumn
        {
            get { return "ApplicationType"; }
        }

        /// <summary>The family's application type interface (e.g. Building.IApplicationType).</summary>
        protected abstract Type ApplicationTypeInterface { get; }

        protected override IDictionary<string, Type> KeptReferences
        {
            get
            {
                return m_Kept ?? (m_Kept = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase)
                {
                    { TypeColumn, ApplicationTypeInterface },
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
            get { return Get<string>(NumberColumn) ?? ""; }
            set { Set(NumberColumn, value); }
        }

        public DateTime ApplicationDate
        {
            get { return GetDate("ApplicationDate"); }
        }

        public CDRProductFamily CDRProductFamily
        {
            get { return Family; }
        }

        public string ApplicationName
        {
            get { return Get<string>("ApplicationName") ?? ""; }
        }

        public string Description
        {
            get { return Get<string>("Description") ?? ""; }
        }

        public string Priority
        {
            get { return Get<string>("Priority") ?? ""; }
        }

        public string CurrentMilestone
        {
            get { return Get<string>("CurrentMilestone") ?? ""; }
        }

        public string Location
        {
            get { return Get<string>("Location") ?? ""; }
        }

        public string OccupancyType
        {
            get { return Get<string>("OccupancyType") ?? ""; }
        }

        public string WorkType
        {
            get { return Get<string>("WorkType") ?? ""; }
        }

        /// <summary>The category (business and trade licenses) or group (cases).</summary>
        protected string Category
        {
            get { return Get<string>("Category") ?? ""; }
        }

        public string TypeCode
        {
            get { return Kept<IComponent>(TypeColumn).GetProperty<string>(TypeColumn) ?? ""; }
        }

        public string StatusCode
        {
            get { return Status.Code; }
        }

        public DateTime ExpireDateTime
        {
            get { return GetDate("ExpireDateTime"); }
        }

        public AssetLink Asset
        {
            get { return new AssetLink(Get<int>("AssetKey")); }
        }

        public ParcelLink Parcel
        {
            get { return new ParcelLink(Get<int>("ParcelKey")); }
        }

        public PropertyLink Property
        {
            get { return new PropertyLink(Get<int>("PropertyKey")); }
        }

        public AddressLink Address
        {
            get { return new AddressLink(Get<int>("AddressKey")); }
        }

        public decimal LinearFromFeet
        {
            get { return Get<decimal>("LinearFromFeet"); }
        }

        public decimal LinearToFeet
        {
            get { return Get<decimal>("LinearToFeet"); }
        }

        public override Result Load()
        {
            return Key > 0 ? LoadByKey() : LoadByID();
        }

        /// <summary>The type reads as its component (the group add reads its key); other paths as the engine reads them.</summary>
        public override object GetProperty(string path)
        {
            return string.Equals(path, TypeColumn, StringComparison.OrdinalIgnoreCase) ? Kept<IComponent>(TypeColumn) : base.GetProperty(path);
        }

        public Result Load(DBOperativeCollection wheres)
        {
            ComponentCollection found = new ComponentCollection(MonikerName, UserInfo);
            Result result = found.Load(wheres);
            if (result.HasFailed || result.IsNoDataFound)
                return result;
            Key = Convert.ToInt32(found[0].PrimaryKey);
            return LoadByKey();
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
