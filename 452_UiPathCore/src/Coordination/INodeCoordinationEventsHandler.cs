/*
 * Contract for components that register their coordination subscriptions in one call.
 */
namespace UiPath.Core.Coordination
{
    public interface INodeCoordinationEventsHandler
    {
        void RegisterSubscriptions();
    }
}
