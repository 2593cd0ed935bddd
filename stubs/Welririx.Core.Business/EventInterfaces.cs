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

        /// <summary>
        /// Reads the event named by ProductFamilyName, BusinessObjectName and Name; NoDataFound,
        /// leaving the values as set, when there is none.
        /// </summary>
        new Result LoadByID();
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

        /// <summary>
        /// The handler's event, kept with it: loading or clearing the handler points it at the
        /// stored EventKey (1, "no event", when there is none).
        /// </summary>
        IWelririxEvent Event { get; }

        /// <summary>
        /// Reads the handler named HandlerDisplayName among the handlers of Event (by its
        /// EventKey); NoDataFound, leaving the values as set, when there is none or Event is none.
        /// </summary>
        new Result LoadByID();
    }

    /// <summary>
    /// Handlers ("Welririx.Core.EventHandlerCollection"); enumerates IEventHandler. As an event's
    /// AssociatedEvents, Load() reads that event's handlers.
    /// </summary>
    public interface IEventHandlerCollection : IComponentCollection
    {
    }
}
