using System.Runtime.Serialization;

namespace UiPath.Vision.OCR.Engine
{
    /// <summary>Settings of the Microsoft desktop OCR engine; it has none of its own.</summary>
    [DataContract]
    public class MicrosoftOptions : BaseEngineOptions
    {
    }
}
