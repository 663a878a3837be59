using System.Runtime.Serialization;

namespace UiPath.Vision.OCR.Engine
{
    /// <summary>Settings of the ABBYY cloud service: its application id, password and address.</summary>
    [DataContract]
    public class AbbyyCloudOptions : BaseEngineOptions
    {
        [DataMember] public string ApplicationId { get; set; }
        [DataMember] public string Password { get; set; }
        [DataMember] public string ServerUrl { get; set; }
    }
}
