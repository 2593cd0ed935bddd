using System;
using System.Collections.Generic;
using System.Linq;
using Welririx.CDR.Planning;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;

namespace Welririx.CDR
{
    /// <summary>The key of a related link.</summary>
    public interface IApplicationRelatedLinkBase : IComponent
    {
        int ApRelatedLinkKey { get; set; }
    }

    /// <summary>
    /// A link between two common applications (CDR.APPLICATIONRELATEDLINK): Application1 is the
    /// record it was made from, Application2 the record linked to, with the capacity the linked
    /// record takes and comments. ApNo, ApType, ApDesc, Status and Family describe the other record
    /// as seen from the record whose links are listed (not stored; the collection fills them).
    /// </summary>
    public interface IApplicationRelatedLink : IApplicationRelatedLinkBase
    {
        IApplication Application1 { get; }
        IApplication Application2 { get; }
        ICapacity Capacity { get; }
        string Comments { get; set; }
        string ApNo { get; set; }
        string ApType { get; set; }
        string ApDesc { get; set; }
        string Status { get; set; }

        /// <summary>The other record's family as CDRProductFamily.ToString() gives it ("Building", …).</summary>
        string Family { get; set; }

        /// <summary>Deletes the stored link.</summary>
        Result DeleteLink();
    }

    public class ApplicationRelatedLink : LinkedComponent, IApplicationRelatedLink
    {
        private static readonly Dictionary<string, Type> m_Kept = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase)
        {
            { "Application1", typeof(IApplication) },
            { "Application2", typeof(IApplication) },
            { "Capacity", typeof(ICapacity) }
        };

        protected override IDictionary<string, Type> KeptReferences
        {
            get { return m_Kept; }
        }

        public int ApRelatedLinkKey
        {
            get { return Get<int>("ApRelatedLinkKey"); }
            set { SetKey("ApRelatedLinkKey", value); }
        }

        public IApplication Application1
        {
            get { return Kept<IApplication>("Application1"); }
        }

        public IApplication Application2
        {
            get { return Kept<IApplication>("Application2"); }
        }

        public ICapacity Capacity
        {
            get { return Kept<ICapacity>("Capacity"); }
        }

        public string Comments
        {
            get { return Get<string>("Comments") ?? ""; }
            set { Set("Comments", value); }
        }

        public string ApNo { get; set; }
        public string ApType { get; set; }
        public string ApDesc { get; set; }
        public string Status { get; set; }
        public string Family { get; set; }

        /// <summary>
        /// A link not stored yet has nothing to read: its keys and comments stay as set
        /// (NoDataFound).
        /// </summary>
        public override Result LoadByKey()
        {
            if (ApRelatedLinkKey <= 0)
                return Result.NoDataFound;
            return base.LoadByKey();
        }

        /// <summary>Stores a new link; both applications are required and must differ.</summary>
        public override Result Add()
        {
            int key1 = Application1.ApplicationKey, key2 = Application2.ApplicationKey;
            if (key1 <= Application.None || key2 <= Application.None)
                return Result.Fail("A related link needs two applications.");
            if (key1 == key2)
                return Result.Fail("An application cannot be linked to itself.");
            return base.Add();
        }

        public Result DeleteLink()
        {
            if (ApRelatedLinkKey <= 0)
                return Result.NoDataFound;
            return Delete();
        }

        /// <summary>Fills ApNo, ApType, ApDesc, Status and Family from the application that is not viewedFrom.</summary>
        internal void Describe(int viewedFrom)
        {
            IApplication other = Application1.ApplicationKey == viewedFrom ? Application2 : Application1;
            IFamilyApplication application = other.FamilyApplication as IFamilyApplication;
            Family = other.CDRProductFamily == CDRProductFamily.None ? "" : other.CDRProductFamily.ToString();
            ApNo = application == null ? "" : application.ApplicationNumber;
            ApType = application == null ? "" : application.TypeCode;
            ApDesc = application == null ? "" : application.Description;
            Status = application == null ? "" : application.StatusCode;
        }
    }

    /// <summary>The record whose links a collection holds.</summary>
    public interface IApplicationRelatedLinkCollectionBase : IComponentCollection
    {
        /// <summary>The common application key; 0: no filter.</summary>
        int Application1 { get; set; }
    }

    /// <summary>
    /// Related links. Load reads the links made from Application1 and/or to Application2 (whichever
    /// is set); LoadSpecial reads every link of Application1 in either direction whose other record
    /// belongs to one of the families, each described as seen from Application1.
    /// </summary>
    public interface IApplicationRelatedLinkCollection : IApplicationRelatedLinkCollectionBase, IEnumerable<IApplicationRelatedLink>
    {
        int Application2 { get; set; }
        Result LoadSpecial(int[] families);

        /// <summary>Puts a link in the list, storing it first when it is not stored yet.</summary>
        Result Add(IApplicationRelatedLink link);

        /// <summary>Takes a link out of the list (its row stays; DeleteLink deletes it).</summary>
        bool Remove(IApplicationRelatedLink link);

        /// <summary>Empties the list and forgets Application1 and Application2.</summary>
        Result Clear();
    }

    public class ApplicationRelatedLinkCollection : ComponentCollection<ApplicationRelatedLink>, IApplicationRelatedLinkCollection
    {
        public int Application1 { get; set; }
        public int Application2 { get; set; }

        public override Result Load(DBOperativeCollection wheres)
        {
            DBOperativeCollection all = new DBOperativeCollection();
            if (Application1 > 0)
                all.Add(new IDOperativeByCommonID("CDR", "ApplicationRelatedLink.Application1", ComparisonOperator.Equal, Application1));
            if (Application2 > 0)
                all.Add(new IDOperativeByCommonID("CDR", "ApplicationRelatedLink.Application2", ComparisonOperator.Equal, Application2));
            if (wheres != null)
                foreach (DBOperative item in wheres)
                    all.Add(item);
            Result result = base.Load(all);
            if (result.IsSuccess)
                foreach (ApplicationRelatedLink link in this)
                    link.Describe(Application1 > 0 ? Application1 : Application2);
            return result;
        }

        public Result LoadSpecial(int[] families)
        {
            if (Application1 <= Application.None)
                return Result.NoDataFound;
            List<ApplicationRelatedLink> links = new List<ApplicationRelatedLink>();
            foreach (string side in new[] { "Application1", "Application2" })
            {
                ComponentCollection<ApplicationRelatedLink> found = new ComponentCollection<ApplicationRelatedLink>(UserInfo);
                DBOperativeCollection where = new DBOperativeCollection();
                where.Add(new IDOperativeByCommonID("CDR", "ApplicationRelatedLink." + side, ComparisonOperator.Equal, Application1));
                Result result = found.Load(where);
                if (result.HasFailed)
                    return result;
                links.AddRange(found);
            }
            base.Clear();
            HashSet<int> wanted = new HashSet<int>(families ?? new int[0]);
            foreach (ApplicationRelatedLink link in links.OrderBy(l => l.ApRelatedLinkKey))
            {
                link.Describe(Application1);
                if (wanted.Contains(FamilyNumber(link.Family)))
                    AddToList(link);
            }
            return Count == 0 ? Result.NoDataFound : Result.Success;
        }

        private static int FamilyNumber(string family)
        {
            CDRProductFamily value;
            return Enum.TryParse(family, out value) ? (int)value : 0;
        }

        public Result Add(IApplicationRelatedLink link)
        {
            if (link == null)
                return Result.Fail("No link.");
            if (link.ApRelatedLinkKey <= 0)
            {
                Result result = link.Add();
                if (!result.IsSuccess)
                    return result;
            }
            AddToList(link);
            return Result.Success;
        }

        public bool Remove(IApplicationRelatedLink link)
        {
            return RemoveFromList(link);
        }

        public new Result Clear()
        {
            Application1 = 0;
            Application2 = 0;
            return base.Clear();
        }

        public new IEnumerator<IApplicationRelatedLink> GetEnumerator()
        {
            for (int i = 0; i < Count; i++)
                yield return this[i];
        }

        IEnumerator<IApplicationRelatedLink> IEnumerable<IApplicationRelatedLink>.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>One family a related applications grid offers, and what may be done with its links.</summary>
    [Serializable]
    public struct FamilyStruct
    {
        public int Family;
        public bool bCanAdd;
        public bool bCanEdit;
        public bool bCanDelete;

        public FamilyStruct(CDRProductFamily family, bool canAdd, bool canEdit, bool canDelete)
        {
            Family = (int)family;
            bCanAdd = canAdd;
            bCanEdit = canEdit;
            bCanDelete = canDelete;
        }
    }

    /// <summary>
    /// The settings a family viewer gives its related applications grid (its RelatedGridSettings):
    /// title, the grid's rights, and the families whose links it lists.
    /// </summary>
    [Serializable]
    public class RelatedApplications
    {
        public string GridTitle = "Related Applications";
        public bool bGridCanAdd = true;
        public bool bGridCanUpdate = true;
        public bool bGridCanDelete = true;
        public FamilyStruct[] Families = new FamilyStruct[0];

        /// <summary>Links to every family may be added, changed and deleted.</summary>
        public static RelatedApplications AllFamilies
        {
            get
            {
                var families = new[] { CDRProductFamily.Building, CDRProductFamily.BusinessLicense, CDRProductFamily.CodeEnforcement,
                    CDRProductFamily.Planning, CDRProductFamily.Project, CDRProductFamily.TradeLicense, CDRProductFamily.Use };
                return new RelatedApplications { Families = families.Select(f => new FamilyStruct(f, true, true, true)).ToArray() };
            }
        }
    }
}
