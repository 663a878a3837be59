using System.Linq;
using System.Drawing;
using UiPath.DocumentProcessing.Contracts;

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

        /// <summary>
        /// Divides the box and the polygon by the factors, as <see cref="OcrCharacter.Scale"/> does.
        /// </summary>
        public OcrWord Scale(float horizontalFactor, float verticalFactor)
        {
            var box = Box.CreateUnchecked(Box.Top / verticalFactor, Box.Left / horizontalFactor, Box.Width / horizontalFactor, Box.Height / verticalFactor);
            var polygon = Polygon == null ? null : new Polygon(Polygon.Points.Select(p => new PointF(p.X / horizontalFactor, p.Y / verticalFactor)).ToArray());
            return new OcrWord(Text, box, polygon);
        }
    }
}
