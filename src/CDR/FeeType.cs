using System;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;

namespace Welririx.CDR
{
    /// <summary>
    /// A fee type of the fee library (CDR.FEETYPE): code and description (unique within a product
    /// family), class, at-cost use, payment settings, the initial deposit fee that additional
    /// deposit and at-cost fees draw on, the moniker and property whose date picks a version, and
    /// its versions. Key 1 is the empty fee type.
    /// </summary>
    public interface IFeeType : IComponent
    {
        int FeeTypeKey { get; set; }
        string FeeCode { get; set; }
        string FeeDescription { get; set; }
        CDRProductFamily CDRProductFamily { get; set; }
        ApplicationFeeType FeeClass { get; set; }
        FeeTypeUsedFor AtCostUsedFor { get; set; }
        int PaymentMethodFlag { get; set; }
        bool UseInJobEstimation { get; set; }
        string VersionDateMoniker { get; }
        string VersionDateBind { get; }

        /// <summary>The initial deposit fee type, kept with this one; its key is what is stored (1 for none).</summary>
        IFeeType InitialDepositFee { get; }

        /// <summary>The versions: loaded with the fee type, or kept in memory until a new fee type is added.</summary>
        IFeeTypeVersionCollection FeeTypeVersions { get; }

        /// <summary>When set, Add and Update also store the versions (new ones added, stored ones updated).</summary>
        bool ProcessCollectionsRecursively { get; set; }

        /// <summary>
        /// Reads the fee type of FeeCode and FeeDescription (those given) in CDRProductFamily
        /// (unless None); NoDataFound, leaving the values as set, when there is none.
        /// </summary>
        new Result LoadByID();
    }

    /// <summary>
    /// Fee types of the fee library (CDR.FEETYPE), the empty one left out.
    /// </summary>
    public interface IFeeTypeCollection : IComponentCollection
    {
        /// <summary>
        /// Loads the fee types of the family and class (None: any), and for at-cost fees of the
        /// use (None: any), in key order; NoDataFound (a success) when there are none.
        /// </summary>
        Result Load(CDRProductFamily family, ApplicationFeeType feeClass, FeeTypeUsedFor atCostUsedFor);
    }

    public class FeeType : Component, IFeeType
    {
        private const int m_NoFeeType = 1;
        private const string m_InitialDeposit = "InitialDepositFee";
        private FeeType m_InitialDepositFee;
        private FeeTypeVersionCollection m_Versions;

        public int FeeTypeKey
        {
            get { return Get<int>("FeeTypeKey"); }
            set { Set("FeeTypeKey", value); }
        }

        public string FeeCode
        {
            get { return Get<string>("FeeCode") ?? ""; }
            set { Set("FeeCode", value); }
        }

        public string FeeDescription
        {
            get { return Get<string>("FeeDescription") ?? ""; }
            set { Set("FeeDescription", value); }
        }

        public CDRProductFamily CDRProductFamily
        {
            get { return Get<CDRProductFamily>("CDRProductFamily"); }
            set { Set("CDRProductFamily", value); }
        }

        public ApplicationFeeType FeeClass
        {
            get { return Get<ApplicationFeeType>("FeeClass"); }
            set { Set("FeeClass", value); }
        }

        public FeeTypeUsedFor AtCostUsedFor
        {
            get { return Get<FeeTypeUsedFor>("AtCostUsedFor"); }
            set { Set("AtCostUsedFor", value); }
        }

        public int PaymentMethodFlag
        {
            get { return Get<int>("PaymentMethodFlag"); }
            set { Set("PaymentMethodFlag", value); }
        }

        public bool UseInJobEstimation
        {
            get { return Get<bool>("UseInJobEstimation"); }
            set { Set("UseInJobEstimation", value); }
        }

        public string VersionDateMoniker
        {
            get { return Get<string>("VersionDateMoniker") ?? ""; }
        }

        public string VersionDateBind
        {
            get { return Get<string>("VersionDateBind") ?? ""; }
        }

        public bool ProcessCollectionsRecursively { get; set; }

        public IFeeType InitialDepositFee
        {
            get
            {
                if (m_InitialDepositFee == null)
                {
                    m_InitialDepositFee = new FeeType { UserInfo = UserInfo };
                    ResetInitialDepositFee();
                }
                return m_InitialDepositFee;
            }
        }

        public IFeeTypeVersionCollection FeeTypeVersions
        {
            get { return Versions; }
        }

        private FeeTypeVersionCollection Versions
        {
            get
            {
                if (m_Versions == null)
                    m_Versions = new FeeTypeVersionCollection { UserInfo = UserInfo, Parent = this };
                m_Versions.SetProperty("FeeType", FeeTypeKey);
                return m_Versions;
            }
        }

        /// <summary>"InitialDepositFee.FeeCode" and the like read the kept initial deposit fee.</summary>
        public override object GetProperty(string path)
        {
            string rest = RestAfter(path, m_InitialDeposit);
            return rest != null ? InitialDepositFee.GetProperty(rest) : base.GetProperty(path);
        }

        public override Result SetProperty(string name, object value)
        {
            string rest = RestAfter(name, m_InitialDeposit);
            return rest != null ? InitialDepositFee.SetProperty(rest, value) : base.SetProperty(name, value);
        }

        /// <summary>Reads the row, points the initial deposit fee at its key and loads the versions.</summary>
        public override Result LoadByKey()
        {
            Result result = base.LoadByKey();
            ResetInitialDepositFee();
            if (result.HasFailed || result.IsNoDataFound)
            {
                Versions.Clear();
                return result;
            }
            Result versions = Versions.Load();
            return versions.HasFailed ? versions : result;
        }

        public override Result Clear()
        {
            Result result = base.Clear();
            ResetInitialDepositFee();
            if (m_Versions != null)
                m_Versions.Clear();
            return result;
        }

        public override Result LoadByID()
        {
            if (FeeCode.Length == 0 && FeeDescription.Length == 0)
                return Result.NoDataFound;
            ComponentCollection<FeeType> found = new ComponentCollection<FeeType>(UserInfo);
            if (FeeCode.Length > 0)
                found.SetProperty("FeeCode", FeeCode);
            if (FeeDescription.Length > 0)
                found.SetProperty("FeeDescription", FeeDescription);
            if (CDRProductFamily != CDRProductFamily.None)
                found.SetProperty("CDRProductFamily", CDRProductFamily);
            Result result = found.Load();
            if (result.HasFailed || result.IsNoDataFound)
                return result;
            FeeTypeKey = found[0].FeeTypeKey;
            return LoadByKey();
        }

        /// <summary>
        /// Inserts the fee type (a key of 1 or less is dropped, so the database gives one), and
        /// with ProcessCollectionsRecursively its versions, in one transaction.
        /// </summary>
        public override Result Add()
        {
            if (FeeTypeKey <= m_NoFeeType)
                Set("FeeTypeKey", null);
            Result result = Save(base.Add);
            if (result.HasFailed)
                Set("FeeTypeKey", null);
            return result;
        }

        public override Result Update()
        {
            return Save(base.Update);
        }

        /// <summary>Deletes the fee type and its versions in one transaction; the empty fee type stays.</summary>
        public override Result Delete()
        {
            if (FeeTypeKey <= m_NoFeeType)
                return Result.Fail("The empty fee type cannot be deleted.");
            return Guard(() =>
            {
                using (DataTransaction transaction = new DataTransaction(Provider))
                {
                    FeeTypeVersionCollection versions = new FeeTypeVersionCollection { UserInfo = UserInfo };
                    versions.SetProperty("FeeType", FeeTypeKey);
                    Result result = versions.Load();
                    if (result.IsSuccess)
                        result = ((IComponent)versions).Delete();
                    if (result.IsSuccess)
                        result += base.Delete();
                    if (result.IsSuccess)
                        transaction.Commit();
                    return result;
                }
            });
        }

        private Result Save(Func<Result> saveRow)
        {
            return Guard(() =>
            {
                using (DataTransaction transaction = new DataTransaction(Provider))
                {
                    Set(m_InitialDeposit, Math.Max(InitialDepositFee.FeeTypeKey, m_NoFeeType));
                    Result result = saveRow();
                    if (result.IsSuccess && ProcessCollectionsRecursively && m_Versions != null)
                        foreach (FeeTypeVersion version in m_Versions)
                        {
                            version.FeeType.FeeTypeKey = FeeTypeKey;
                            result += version.FeeTypeVersionKey >= FeeTypeVersion.FirstStoredKey ? version.Update() : version.Add();
                            if (result.HasFailed)
                                break;
                        }
                    if (result.IsSuccess)
                        transaction.Commit();
                    return result;
                }
            });
        }

        /// <summary>Points the kept initial deposit fee at the stored key (1 when none), loading a real one.</summary>
        private void ResetInitialDepositFee()
        {
            if (m_InitialDepositFee == null)
                return;
            int key = Get<int>(m_InitialDeposit);
            m_InitialDepositFee.Clear();
            m_InitialDepositFee.FeeTypeKey = Math.Max(key, m_NoFeeType);
            if (key > m_NoFeeType)
                m_InitialDepositFee.LoadByKey();
        }

        /// <summary>The rest of a path after its first step when that step is the name; else null.</summary>
        internal static string RestAfter(string path, string step)
        {
            return path != null && path.Length > step.Length + 1 && path[step.Length] == '.' &&
                   path.StartsWith(step, StringComparison.OrdinalIgnoreCase) ? path.Substring(step.Length + 1) : null;
        }
    }

    public class FeeTypeCollection : ComponentCollection<FeeType>, IFeeTypeCollection
    {
        public Result Load(CDRProductFamily family, ApplicationFeeType feeClass, FeeTypeUsedFor atCostUsedFor)
        {
            DBOperativeCollection where = new DBOperativeCollection();
            where.Add(new IDOperativeByCommonID("CDR", "FeeType.FeeTypeKey", ComparisonOperator.Greater, 1));
            if (family != CDRProductFamily.None)
                where.Add(new IDOperativeByCommonID("CDR", "FeeType.CDRProductFamily", ComparisonOperator.Equal, family));
            if (feeClass != ApplicationFeeType.None)
                where.Add(new IDOperativeByCommonID("CDR", "FeeType.FeeClass", ComparisonOperator.Equal, feeClass));
            if (atCostUsedFor != FeeTypeUsedFor.None)
                where.Add(new IDOperativeByCommonID("CDR", "FeeType.AtCostUsedFor", ComparisonOperator.Equal, atCostUsedFor));
            return Load(where);
        }
    }
}
