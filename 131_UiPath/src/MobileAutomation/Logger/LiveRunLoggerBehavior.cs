/*
 * WCF endpoint behavior that installs the message-id inspectors: on a client runtime it adds the
 * one that writes the id header to requests, on a dispatcher the one that reads it into storage.
 * Both get the storage passed to the constructor, so one storage instance can carry an id between
 * incoming and outgoing calls.
 */
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Description;
using System.ServiceModel.Channels;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Description;

namespace UiPath.MobileAutomation.Logger
{
    public class LiveRunLoggerBehavior : IEndpointBehavior
    {
        private readonly IMessageIdStorage _messageIdStorage;

        public LiveRunLoggerBehavior(IMessageIdStorage messageIdStorage)
        {
            _messageIdStorage = messageIdStorage;
        }

        /// <summary>
        /// Binding parameters and validation need nothing from this behavior, so both are empty.
        /// </summary>
        public void AddBindingParameters(ServiceEndpoint endpoint, System.ServiceModel.Channels.BindingParameterCollection bindingParameters)
        { }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
            clientRuntime.MessageInspectors.Add(new LiveRunClientMessageInspector(_messageIdStorage));
        }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
            endpointDispatcher.DispatchRuntime.MessageInspectors.Add(new LiveRunDispatchMessageInspector(_messageIdStorage));
        }

        public void Validate(ServiceEndpoint endpoint)
        { }
    }
}
