using System.Drawing;

namespace UiPath.Shared.Recorder.Services
{
    /// <summary>
    /// The colours that selected elements are drawn with: anchors in blue, targets in green (as the
    /// recorder's design colours), read-only ones in grey, and their fills as see-through shades of the same colours.
    /// </summary>
    internal static class SelectionElementColors
    {
        /// <summary>
        /// Alpha of a fill: a quarter, so that what lies under the element stays readable.
        /// </summary>
        private const int FillAlpha = 64;

        public static readonly Color Anchor = Color.FromArgb(255, 0, 103, 223);

        public static readonly Color Target = Color.FromArgb(255, 3, 138, 8);

        /// <summary>Elements that can't be changed, drawn faded in grey.</summary>
        public static readonly Color ReadOnly = Color.FromArgb(255, 128, 128, 128);

        public static Color GetFillColor(Color color) => Color.FromArgb(FillAlpha, color.R, color.G, color.B);
    }
}
