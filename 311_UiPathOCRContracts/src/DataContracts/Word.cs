using System.Drawing;

namespace UiPath.OCR.Contracts.DataContracts
{
    /// <summary>
    /// Represents an OCR-extracted word.
    /// </summary>
    public class Word
    {
        /// <summary>
        /// Gets or sets the word text.
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// Gets or sets the polygon points.
        /// It's a set of 4 points with each <see cref="PointF"/> being a vertex; points start top left, going clockwise.
        /// </summary>
        public PointF[] PolygonPoints { get; set; }

        /// <summary>
        /// Gets or sets the word detection confidence (from 0-100).
        /// </summary>
        public int Confidence { get; set; }

        /// <summary>
        /// Gets or sets the characters vector, containing the individual characters, as read.
        /// </summary>
        public Character[] Characters { get; set; }

        /// <summary>
        /// Gets or sets the type of the text.
        /// </summary>
        public TextType TextType { get; set; }
    }
}
