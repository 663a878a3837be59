/*
 * Event pairing a topic name with notification text that NotificationEntityManager fills with
 * camel-cased JSON.
 */
using Abp.Events.Bus;

namespace UiPath.Core
{
    public class NotifyMachineEventData : EventData
    {
        public string TopicName { get; set; }

        public string NotificationData { get; set; }
    }
}
