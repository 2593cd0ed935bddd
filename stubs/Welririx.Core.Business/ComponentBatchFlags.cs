// Part of the replacement of the platform, written from its callers.
namespace Welririx.Core.Business
{
    /// <summary>What a save of a component takes in: BatchDetail saves only the row itself.</summary>
    public enum ComponentBatchFlags
    {
        None = 0,
        BatchDetail = 1
    }
}
