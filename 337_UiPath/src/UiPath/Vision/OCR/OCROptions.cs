using System.Drawing;
using System.Runtime.Serialization;
using UiPath.Vision.OCR.Engine;

namespace UiPath.Vision.OCR
{
    /// <summary>
    /// The options of one OCR call; EngineOptions holds the engine's own settings as JSON.
    /// </summary>
    [DataContract]
    public class OCROptions : IOCROptions
    {
        [DataMember] public bool ExtractWords { get; set; }
        /// <summary>Milliseconds the recognition may take; none means no limit.</summary>
        [DataMember] public int? Timeout { get; set; }
        [DataMember] public OCRProfile Profile { get; set; }
        [DataMember] public string Language { get; set; }
        [DataMember] public double? Scale { get; set; }
        [DataMember] public Rectangle? FilterRegion { get; set; }
        [DataMember] public string EngineOptions { get; set; }
        /// <summary>The engine that reads the image.</summary>
        [DataMember] public Engines Engine { get; set; }

        /// <summary>Options for the engine, with its default settings and the given language.</summary>
        public static OCROptions Create(Engines engine, string language = null)
        {
            return new OCROptions { Engine = engine, Language = language, Profile = OCRProfile.Default };
        }

        /// <summary>The engine's own settings, read from <see cref="EngineOptions"/>.</summary>
        public T GetEngineOptions<T>() where T : BaseEngineOptions, new()
        {
            return EngineOptionsHelper.Deserialize<T>(EngineOptions);
        }
    }
}
