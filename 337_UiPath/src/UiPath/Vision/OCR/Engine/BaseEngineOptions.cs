using System.Runtime.Serialization;

namespace UiPath.Vision.OCR.Engine
{
    /// <summary>
    /// Base of each engine's own settings, which travel as JSON in <see cref="IOCROptions.EngineOptions"/>.
    /// </summary>
    [DataContract]
    public abstract class BaseEngineOptions
    {
    }
}
