using System;
using System.Linq;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.Resources;

namespace Welririx.CDR.Building
{
    /// <summary>
    /// An applicant of a building application (CDR_BUILDING.APPLICANT): its contact, and whether it
    /// is the primary applicant or the responsible account holder. Unsaved applicants of an
    /// unsaved application have keys from 2 in memory; a new applicant of a stored one has key 0.
    /// </summary>
    public class Applicant : Component, ICommonApplicant
    {
        private ICommonApplication m_Application;

        public bool IsPrimary
        {
            get { return Get<bool>("IsPrimary"); }
            set { Set("IsPrimary", value); }
        }

        public bool IsRespAccountHolder
        {
            get { return Get<bool>("IsRespAccountHolder"); }
            set { Set("IsRespAccountHolder", value); }
        }

        public IContact Contact
        {
            get { return GetRef<IContact>("Contact"); }
        }

        public ICommonApplication CommonApplication
        {
            get { return m_Application; }
            set { m_Application = value; }
        }

        public bool CompareApplicant(ICommonApplicant other)
        {
            return other != null && Get<int>("Contact") == other.GetProperty<int>("Contact");
        }

        /// <summary>Stores the applicant under its application's key; the table gives it its own key.</summary>
        public override Result Add()
        {
            Set("ApplicantKey", null);
            Set("BuildingApplication", m_Application.PrimaryKey);
            return base.Add();
        }
    }

    public class ApplicantCollection : ComponentCollection<Applicant>
    {
        public ApplicantCollection(IAccessUser user)
            : base(user)
        {
        }

        /// <summary>Puts the applicant in the list; it is stored apart.</summary>
        internal void Keep(IComponent applicant)
        {
            AddToList(applicant);
        }
    }

    /// <summary>A building application with its applicants (ContactLinks).</summary>
    public partial class BuildingApplication : ICommonApplication
    {
        private ApplicantCollection m_Applicants;

        /// <summary>Its applicants, loaded on first use; a new application's are kept in memory until it is added.</summary>
        public IComponentCollection ContactLinks
        {
            get
            {
                if (m_Applicants != null)
                    return m_Applicants;
                m_Applicants = new ApplicantCollection(UserInfo);
                if (Key > 0)
                {
                    var where = new DBOperativeCollection();
                    where.Add(new IDOperativeByCommonID("Building", "Applicant.BuildingApplication", ComparisonOperator.Equal, Key));
                    m_Applicants.Load(where);
                }
                foreach (Applicant applicant in m_Applicants)
                    applicant.CommonApplication = this;
                return m_Applicants;
            }
        }

        public ICommonApplicationType CommonApplicationType
        {
            get { return (ICommonApplicationType)ApplicationType; }
        }

        public Result GetPrimaryApplicant(ref ICommonApplicant applicant)
        {
            applicant = ContactLinks.Cast<ICommonApplicant>().FirstOrDefault(a => a.IsPrimary);
            return applicant == null ? Result.NoDataFound : Result.Success;
        }

        public Result GetRespAccountHolder(out ICommonApplicant accountHolder)
        {
            accountHolder = ContactLinks.Cast<ICommonApplicant>().FirstOrDefault(a => a.IsRespAccountHolder);
            return accountHolder == null ? Result.NoDataFound : Result.Success;
        }

        /// <summary>Stores the applicant; the primary applicant is not made a non-primary one (2290978).</summary>
        public Result UpdateContactLink(ICommonApplicant applicant)
        {
            var stored = new Applicant { UserInfo = UserInfo };
            stored.SetProperty("ApplicantKey", applicant.PrimaryKey);
            if (stored.LoadByKey().IsSuccess && stored.IsPrimary && !applicant.IsPrimary)
                return new Result(2290978L, ResultSeverity.Error, "");
            Result result = applicant.Update();
            if (result.IsSuccess)
                ((ApplicantCollection)ContactLinks).Keep(applicant);
            return result;
        }

        /// <summary>A stored application stores the applicant; a new one gives it the next key in memory.</summary>
        public Result AddContactLink(ICommonApplicant applicant, bool unused)
        {
            applicant.CommonApplication = this;
            Result result = Key > 0 ? applicant.Add()
                : applicant.SetProperty("ApplicantKey", ContactLinks.Cast<IComponent>().Select(a => Convert.ToInt32(a.PrimaryKey)).DefaultIfEmpty(1).Max() + 1);
            if (result.IsSuccess)
                ((ApplicantCollection)ContactLinks).Keep(applicant);
            return result;
        }

        /// <summary>Stores the new application, its common application and its applicants in one transaction.</summary>
        public override Result Add()
        {
            Result result = BeginTransaction("Start application");
            result += base.Add();
            var common = new Application { UserInfo = UserInfo, CDRProductFamily = CDRProductFamily.Building, CDRProductFamilyApplicationKey = Key };
            result += common.Add();
            foreach (ICommonApplicant applicant in ContactLinks)
                result += result.IsSuccess ? applicant.Add() : Result.Success;
            return result + (result.IsSuccess ? CommitTransaction("Start application") : RollBackTransaction("Start application"));
        }

        public override Result LoadByKey()
        {
            m_Applicants = null;
            return base.LoadByKey();
        }
    }

    /// <summary>The responsible-account-holder settings of a building application type.</summary>
    public partial class BldgApplType : ICommonApplicationType
    {
        public CDRRespAccountHolder RespAccountHolder
        {
            get { return (CDRRespAccountHolder)Get<int>("RespAccountHolder"); }
        }

        public short AccountType
        {
            get { return Get<short>("AccountType"); }
        }
    }
}
