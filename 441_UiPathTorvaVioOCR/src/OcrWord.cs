using UiPath.DocumentProcessing.Contracts;
using UiPath.DocumentProcessing.Contracts.Dom;

namespace UiPath.TorvaVio.OCR
{
    /// <summary>
    /// One recognized word: its text, its box and, when the engine gives one, its outline polygon.
    /// </summary>
    internal sealed class OcrWord
    {
        public readonly string Text;
        public readonly Box Box;
        public readonly Polygon Polygon;

        public OcrWord(string text, Box box, Polygon polygon)
        {
            Text = text;
            Box = box;
            Polygon = polygon;
        }
    }
}
