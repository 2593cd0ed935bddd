using Welririx.Core;
using Welririx.Core.Business;

namespace Welririx.CDR.Planning
{
    /// <summary>
    /// A capacity in which one record is related to another (CDR_PLANNING.CAPACITY: PARENT, CHILD,
    /// RELATED, …). Setting another code forgets the key held; Load finds the row of the key, or
    /// else of the code.
    /// </summary>
    public interface ICapacity : ICodeDescription
    {
        int CapacityKey { get; set; }
        new string Code { get; set; }
    }

    public class Capacity : CodeDescription, ICapacity
    {
        public int CapacityKey
        {
            get { return Get<int>("CapacityKey"); }
            set { Set("CapacityKey", value > 0 ? (object)value : null); }
        }

        public new string Code
        {
            get { return Get<string>("Code") ?? ""; }
            set
            {
                if (Code != (value ?? ""))
                    Clear();
                Set("Code", string.IsNullOrEmpty(value) ? null : value);
            }
        }

        public override Result Load()
        {
            return CapacityKey > 0 ? LoadByKey() : LoadByID();
        }
    }

    /// <summary>
    /// A parent/child relationship offered for related links (CDR_PLANNING.PARENTCHILDRELATIONSHIP):
    /// the capacity the linked record takes. The capacity lookup of the link editor lists these.
    /// </summary>
    public interface IParentChildRelationship : IComponent
    {
        int ParentChildRelationshipKey { get; set; }
        ICapacity Capacity { get; }
    }

    public class ParentChildRelationship : Component, IParentChildRelationship
    {
        public int ParentChildRelationshipKey
        {
            get { return Get<int>("ParentChildRelationshipKey"); }
            set { Set("ParentChildRelationshipKey", value > 0 ? (object)value : null); }
        }

        public ICapacity Capacity
        {
            get { return GetRef<ICapacity>("Capacity"); }
        }
    }

    public class ParentChildRelationshipCollection : ComponentCollection<ParentChildRelationship>
    {
    }
}
