/*
 * Data contract that holds only a session identifier string.
 */
using System.Runtime.Serialization;

namespace UiPath.Excel.Activities.Design.Business.AddInContract
{
    [DataContract]
    class SessionToken
    {
        [DataMember]
        public string SessionId { get; set; }
    }
}
