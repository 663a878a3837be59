using System.Runtime.Serialization;

namespace UiPath.Vision.OCR.Engine
{
    [DataContract]
    public class MicrosoftCloudOptions : BaseEngineOptions
    {
        [DataMember] public string ApiKey { get; set; }
    }
}
