/*
 * Data contract holding one error message string for serialization.
 */
using System.Runtime.Serialization;

namespace UiPath.Excel.Activities.Design.Business.AddInContract
{
    [DataContract]
    class ErrorResponse
    {
        [DataMember]
        public string Message { get; set; }
    }
}
