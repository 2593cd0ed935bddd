// Part of the replacement of the platform, written from its callers.
namespace Welririx.Core.Business
{
    /// <summary>
    /// An event that a business object raises ("Welririx.Core.WelririxEvent"), named by the product
    /// family and business object of its owner moniker and its own name. Load() reads it by those
    /// three names (NoDataFound when there is none) together with its handlers.
    /// </summary>
    public interface IWelririxEvent : IComponent
    {
        int EventKey { get; set; }
        string ProductFamilyName { get; set; }
        string BusinessObjectName { get; set; }
        string Name { get; set; }

        /// <summary>The formulas written for the event; filled by the event's Load().</summary>
        IEventHandlerCollection AssociatedEvents { get; }
    }

    /// <summary>
    /// A handler of an event ("Welririx.Core.EventHandler"): a formula written for it. HandlerKey 1
    /// is the "no formula" row, attached to no event.
    /// </summary>
    public interface IEventHandler : IComponent
    {
        int HandlerKey { get; set; }
        int EventKey { get; set; }
        string HandlerDisplayName { get; set; }
        string MethodName { get; set; }
        string Formula { get; set; }
    }

    /// <summary>
    /// Handlers ("Welririx.Core.EventHandlerCollection"); enumerates IEventHandler. As an event's
    /// AssociatedEvents, Load() reads that event's handlers.
    /// </summary>
    public interface IEventHandlerCollection : IComponentCollection
    {
    }
}
