using UiPath.DocumentProcessing.Contracts.Dom;
using UiPath.OCR.Contracts;

namespace UiPath.TorvaVio.OCR
{
    /// <summary>
    /// How a character was recognized. A confidence of -1 means the engine gave none (None).
    /// </summary>
    internal sealed class OcrContext
    {
        public static readonly OcrContext None = new OcrContext(-1);

        public readonly float Confidence;
        public readonly float FontSize;
        public readonly FontStyles FontStyle;
        public readonly Rotation Rotation;

        public OcrContext(float confidence, float fontSize = -1, FontStyles fontStyle = FontStyles.None, Rotation rotation = Rotation.Rotate0)
        {
            Confidence = confidence;
            FontSize = fontSize;
            FontStyle = fontStyle;
            Rotation = rotation;
        }
    }
}
