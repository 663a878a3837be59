/*
 * Reply envelope that pairs an operation status and the add-in's version with a string body, in
 * the same shape as the request.
 */
using System.Runtime.Serialization;

namespace UiPath.Excel.Activities.Design.Business.AddInContract
{
    [DataContract]
    class Response
    {
        [DataMember]
        public OperationStatus Status { get; set; }
        
        [DataMember]
        public SemanticVersion AddInVersion { get; set; }

        [DataMember]
        public string Body { get; set; }
    }
}
