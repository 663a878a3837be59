using UiPath.CoreIpc;

namespace UiPath.Studio.Ipc.Shared.Wrappers
{
    public interface ICoreIpcMessage<out TPayload>
    {
        TPayload Payload { get; }

        TCallbackInterface GetCallback<TCallbackInterface>() where TCallbackInterface : class;
    }

    /// <summary>
    /// An IPC message with its payload and the caller's callback.
    /// </summary>
    public class CoreIpcMessageWrapper<TPayload> : ICoreIpcMessage<TPayload>
    {
        public delegate ICoreIpcMessage<TPayload> Factory(Message<TPayload> message);

        private readonly Message<TPayload> _message;

        public CoreIpcMessageWrapper(Message<TPayload> message)
        {
            _message = message;
        }

        public TPayload Payload => _message.Payload;

        public TCallbackInterface GetCallback<TCallbackInterface>() where TCallbackInterface : class =>
            _message.GetCallback<TCallbackInterface>();
    }
}
