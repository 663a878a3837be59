/*
 * Message contracts: a callback-only base and a payload view whose out parameter lets a derived
 * payload pass as its base type.
 */
namespace UiPath.Studio.DataBaseServer.Shared.Ipc.Wrappers
{
    public interface ICoreIpcMessage
    {
        TCallbackInterface GetCallback<TCallbackInterface>() where TCallbackInterface : class;
    }

    public interface ICoreIpcMessage<out TPayload> : ICoreIpcMessage
    {
        TPayload Payload { get; }
    }
}
