/*
 * Describes the packet envelopes exchanged with the server: every packet has a Type and a Seq
 * number, and requests, responses and events each add their own fields.
 */
namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Analysis.Protocol
{
    internal class OmnisharpWireProtocol
    {
        public class Packet
        {
            public string Type { get; set; }
            public int Seq { get; set; }
        }

        public class RequestPacket : Packet
        {
            public string Command { get; set; }
            /// <summary>
            /// Typed as object so any request payload can be attached without this type knowing its
            /// shape, the same as Body on responses and events.
            /// </summary>
            public object Arguments { get; set; }
        }

        public class ResponsePacket : Packet
        {
            public string Command { get; set; }
            public int Request_seq { get; set; }
            public bool Running { get; set; }
            public bool Success { get; set; }
            public string Message { get; set; }
            public object Body { get; set; }
        }

        public class EventPacket : Packet
        {
            public string Event { get; set; }
            public object Body { get; set; }
        }
    }
}
