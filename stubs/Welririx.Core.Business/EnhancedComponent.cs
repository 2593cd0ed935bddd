// Part of the replacement of the platform, written from its callers.
using Welririx.Core.AccessControl;

namespace Welririx.Core.Business
{
    /// <summary>An agency's own component that extends a product component.</summary>
    public interface IEnhancedComponent
    {
        Result CopyFrom(IEnhancedComponent source);
    }

    /// <summary>An agency's own multirow data of a product component.</summary>
    public interface IEnhancedComponentCollection : IEnhancedComponent
    {
        int Count { get; }
        Result CopyFrom(IEnhancedComponentCollection source);
    }

    /// <summary>A row of an agency's own table; takes the column values of another (not its key).</summary>
    public class EnhancedComponent : Component, IEnhancedComponent
    {
        public Result CopyFrom(IEnhancedComponent source)
        {
            return CopyFrom(source as IComponent, false, false, false, false);
        }
    }

    /// <summary>
    /// The agency extension reads of a component. Agency extensions are empty in this
    /// installation: nothing is found and the references stay null.
    /// </summary>
    public static class AgencyExtensions
    {
        public static Result GetEnhancementComponent(this IComponent component, string parentProperty, string childProperty,
            string childMoniker, ref IComponent child, IAccessUser user)
        {
            return Result.Success;
        }

        public static Result LoadPersonalizedComponent(this IComponent component, string moniker, ref IEnhancedComponent personalized)
        {
            return Result.Success;
        }
    }
}
