/*
 * Base entity manager for entities whose changes must notify robots. TriggerRobotNotification
 * serializes the notification at call time and queues a NotifyMachineEventData for the topic until
 * the current unit of work completes, so robots hear only about committed changes.
 */
using Abp.Domain.Entities;
using Abp.Events.Bus;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UiPath.Core.Interfaces.Repositories;
using UiPath.Core.Model.Notifications;

namespace UiPath.Core.Services
{
    public class NotificationEntityManager<T> : EntityManager<T>
        where T : class, IEntity<long>
    {
        public IEventBus EventBus { get; set; }

        public NotificationEntityManager(IUiPathRepository<T> mainRepo) : base(mainRepo)
        {
            EventBus = NullEventBus.Instance;
        }

        protected void TriggerRobotNotification(string topicName, BaseNotification notification = null)
        {
            // When no notification is passed, a RetrieveConfigurationNotification is sent.
            notification = notification ?? new RetrieveConfigurationNotification();

            var jsonSettings = new JsonSerializerSettings { ContractResolver = new CamelCasePropertyNamesContractResolver() };
            // The payload is serialized now, so changes made to the notification object after this
            // call do not reach the event.
            var serializedNotification = JsonConvert.SerializeObject(notification, jsonSettings);

            UnitOfWorkManager.Current.Completed += (sender, args) =>
            {
                EventBus.Trigger<NotifyMachineEventData>(new NotifyMachineEventData
                {
                    TopicName = topicName,
                    NotificationData = serializedNotification
                });
            };
        }
    }
}
