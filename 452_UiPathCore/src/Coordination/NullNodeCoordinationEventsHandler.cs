/*
 * Events handler whose RegisterSubscriptions does nothing and subscribes to no channel.
 */
namespace UiPath.Core.Coordination
{
    public class NullNodeCoordinationEventsHandler : INodeCoordinationEventsHandler
    {
        public void RegisterSubscriptions()
        {
        }
    }
}
