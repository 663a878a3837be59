namespace UiPath.TorvaVio.OCR
{
    /// <summary>
    /// How a character was recognized. A confidence of -1 means the engine gave none.
    /// </summary>
    internal sealed class OcrContext
    {
        public readonly float Confidence;

        public OcrContext(float confidence)
        {
            Confidence = confidence;
        }
    }
}
