using System.Drawing;
using System.Runtime.Serialization;

namespace UiPath.Vision.OCR.Engine
{
    /// <summary>
    /// A recognized word: its text, its box on the image and, where the text is turned or skewed,
    /// the four corners of the turned box.
    /// </summary>
    [DataContract]
    public class TextInfo
    {
        [DataMember] public string Text { get; set; }
        [DataMember] public RectangleF Box { get; set; }
        [DataMember] public PointF[] Polygon { get; set; }
        [DataMember] public int Confidence { get; set; }
        /// <summary>The box in whole pixels.</summary>
        [IgnoreDataMember] public Rectangle Rectangle => Rectangle.Round(Box);

        public TextInfo(string text, RectangleF box, int confidence)
        {
            Text = text;
            Box = box;
            Confidence = confidence;
        }

        public TextInfo(string text, RectangleF box, PointF[] polygon, int confidence)
            : this(text, box, confidence)
        {
            Polygon = polygon;
        }
    }
}
