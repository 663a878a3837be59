using System.Drawing;

namespace UiPath.OCR.Contracts.DataContracts
{
    /// <summary>
    /// Represents a character as return by OCR engines.
    /// </summary>
    public class Character
    {
        /// <summary>
        /// Gets or sets the character.
        /// </summary>
        public char Char { get; set; }

        /// <summary>
        /// Gets or sets the polygon points.
        /// It's a set of 4 points with each <see cref="PointF"/> being a vertex; points start top left, going clockwise.
        /// </summary>
        public PointF[] PolygonPoints { get; set; }

        /// <summary>
        /// Gets or sets the confidence that the OCR token is one of the available ones (from 0-100).
        /// </summary>
        public int Confidence { get; set; }

        /// <summary>
        /// Gets or sets the font family.
        /// </summary>
        public string FontFamily { get; set; }

        /// <summary>
        /// Gets or sets the size in pixels.
        /// </summary>
        public int FontSize { get; set; }

        /// <summary>
        /// Gets or sets the character style.
        /// </summary>
        public FontStyles Style { get; set; }

        /// <summary>
        /// Gets or sets the character rotation.
        /// </summary>
        public OCRRotation Rotation { get; set; }
    }
}
