using System.Runtime.Serialization;

namespace UiPath.Vision.OCR.Engine
{
    [DataContract]
    public class GoogleOptions : BaseEngineOptions
    {
        [DataMember] public string AllowedCharacters { get; set; }
        [DataMember] public string DeniedCharacters { get; set; }
        /// <summary>Inverts the image colors before recognition (light text on a dark background).</summary>
        [DataMember] public bool Invert { get; set; }
    }
}
