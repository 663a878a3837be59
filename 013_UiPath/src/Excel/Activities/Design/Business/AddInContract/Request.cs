/*
 * Envelope that carries the client's version, a session identifier and a string body; only
 * DataMember members are serialized.
 */
using System.Runtime.Serialization;

namespace UiPath.Excel.Activities.Design.Business.AddInContract
{
    [DataContract]
    class Request
    {
        [DataMember]
        public SemanticVersion ClientVersion { get; set; }
        [DataMember]
        public string SessionId { get; set; }
        [DataMember]
        public string Body { get; set; }
    }
}
