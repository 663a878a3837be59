/*
 * Contract of an in-process bus, where T picks the subscriber list: in the implementation shown,
 * events go to all subscribers of T, commands to one, and raw subscribers get a serialized copy of
 * each message.
 */
using System.Threading.Tasks;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.SimpleServiceBus.Messages;

namespace UiPath.TestManagementHub.SimpleServiceBus
{
    public interface ISimpleServiceBus
    {
        Task Publish<T>(IEvent message) where T : IEvent;
        Task Send<T>(ICommand message) where T : ICommand;
        void Subscribe<T>(object subscriber) where T : IMessage;
        void Unsubscribe<T>(object subscriber) where T : IMessage;

        void SubscribeToRawMessages(IHandle<RawMessage> subscriber);
        void UnsubscribeFromRawMessages(IHandle<RawMessage> subscriber);
    }
}
