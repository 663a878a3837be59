/*
 * Version triple of unsigned major, minor and patch numbers, used by both request and response
 * envelopes.
 */
using System.Runtime.Serialization;

namespace UiPath.Excel.Activities.Design.Business.AddInContract
{
    [DataContract]
    class SemanticVersion
    {
        [DataMember]
        public uint Major { get; set; }
        [DataMember]
        public uint Minor { get; set; }
        [DataMember]
        public uint Patch { get; set; }
    }
}
