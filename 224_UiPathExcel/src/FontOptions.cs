using System.Drawing;

namespace UiPath.Excel
{
    /// <summary>
    /// Font format settings
    /// </summary>
    public class FontOptions
    {
        /// <summary>
        /// Font family name
        /// </summary>
        public string FontFamilyName { get; set; }

        /// <summary>
        /// Font style
        /// </summary>
        public ExcelRangeFontStyle Style { get; set; }

        /// <summary>
        /// Font size
        /// </summary>
        public double Size { get; set; }

        /// <summary>
        /// Font color
        /// </summary>
        public Color Color { get; set; }

        /// <summary>
        /// Cell background color
        /// </summary>
        public Color FillColor { get; set; }

        /// <summary>
        /// Font underline style
        /// </summary>
        public ExcelRangeUnderlineStyle UnderlineStyle { get; set; }

        /// <summary>
        /// Convert the font color from .NET mode to OLE mode stored in int32.
        /// </summary>
        /// <returns>Font color stored as OLE color</returns>
        public int ColorToOleColor()
        {
            // Alpha is dropped. A non-system colour packs as 0x00BBGGRR, e.g. (255, 0, 0) gives
            // 255 and (0, 0, 255) gives 0xFF0000.
            return ColorTranslator.ToOle(Color);
        }

        /// <summary>
        /// Convert the fill color from .NET mode RGB to OLE mode stored in int32.
        /// </summary>
        /// <returns>Fill color stored as OLE color</returns>
        public int FillColorToOleColor()
        {
            // Same conversion as ColorToOleColor, applied to the cell fill colour.
            return ColorTranslator.ToOle(FillColor);
        }
    }
}
