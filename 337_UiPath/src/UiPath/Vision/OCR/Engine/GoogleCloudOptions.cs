using System.Runtime.Serialization;

namespace UiPath.Vision.OCR.Engine
{
    [DataContract]
    public class GoogleCloudOptions : BaseEngineOptions
    {
        [DataMember] public string ApiKey { get; set; }
    }
}
