/*
 * Adapts a CoreIpc Message to ICoreIpcMessage by forwarding its payload and callback lookup, so
 * code can depend on the interface.
 */
using UiPath.CoreIpc;

namespace UiPath.Studio.DataBaseServer.Shared.Ipc.Wrappers
{
    public class CoreIpcMessageWrapper<TPayload> : ICoreIpcMessage<TPayload>
    {
        private readonly Message<TPayload> _message;

        public CoreIpcMessageWrapper(Message<TPayload> message)
        {
            _message = message;
        }

        public TPayload Payload => _message.Payload;

        public TCallbackInterface GetCallback<TCallbackInterface>()
            where TCallbackInterface : class
        {
            return _message.GetCallback<TCallbackInterface>();
        }

        /// <summary>
        /// Delegate matching the constructor, for code that wraps incoming messages.
        /// </summary>
        public delegate ICoreIpcMessage<TPayload> Factory(Message<TPayload> message);
    }
}
