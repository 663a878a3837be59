using UiPath.EventBus.Events;

namespace Notification.Common.Events.IntegrationEvents
{
    /// <summary>
    /// This event is sent to request that all publications resolved deferred publications (publications with target UserGroup)
    /// should be removed from the system.<br/>
    ///
    /// Consumer: NotificationsManager
    /// </summary>
    public class DeferredPublicationsPurgeEvent : IntegrationEvent
    {
        /// <summary>
        /// The TimeToLive in days that a resolved deferred publication should be kept before it is marked as ready for deletion,
        /// using the https://{baseUrl}/account/admin/settings?tabId=RetentionPolicy under DeferredPublicationsRetentionPolicy
        /// </summary>
        public int DeferredPublicationsTTL { get; set; }
    }
}
