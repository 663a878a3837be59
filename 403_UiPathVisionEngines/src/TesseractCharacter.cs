/*
 * Mutable record of one recognized symbol, or a blank word separator, with its confidence and
 * estimated pixel region.
 */
using System.Drawing;

namespace UiPath.Vision.Engines
{
    internal class TesseractCharacter
    {
        public string Text;
        public float Confidence;
        public Rectangle Region;

        public TesseractCharacter(string text, float confidence, Rectangle region)
        {
            Text = text;
            Confidence = confidence;
            Region = region;
        }
    }
}
