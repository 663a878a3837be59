// Stand-in for the IPC library's message with a payload: the payload is sent as the call's
// argument; the callback comes from the host as for Message.
namespace UiPath.CoreIpc
{
    public class Message<TPayload> : Message
    {
        public Message()
        {
        }

        public Message(TPayload payload)
        {
            Payload = payload;
        }

        public TPayload Payload { get; set; }
    }
}
