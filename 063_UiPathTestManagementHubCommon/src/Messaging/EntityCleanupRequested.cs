/*
 * Event carrying only an entity name beside its correlation id.
 */
namespace UiPath.TestManagementHub.Common.Messaging
{
    public class EntityCleanupRequested : EventBase
    {
        public string EntityName { get; set; }
    }
}
