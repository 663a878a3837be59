using System.Windows.Media;
using ActiproSoftware.Windows.Media;

namespace UiPath.Studio.App.Desktop.Themes
{
    /// <summary>
    /// Holds methods that extend the base implementation of a given theme feature
    /// </summary>
    public static class ThemeUtils
    {
        /// <summary>
        /// Lightens a <see cref="Color"/>
        /// </summary>
        /// <param name="color">The color to lighten</param>
        /// <param name="percentage">The percentage to which it should be lightened</param>
        /// <returns>The resulting <see cref="Color"/></returns>
        public static Color Lighten(this Color color, double percentage)
        {
            // Round-trips through Actipro's UIColor, which performs the lightening itself.
            var uiColor = UIColor.FromColor(color);
            uiColor.Lighten(percentage);
            return uiColor.ToColor();
        }

        /// <summary>
        /// Darkens a <see cref="Color"/>
        /// </summary>
        /// <param name="color">The color to darken</param>
        /// <param name="percentage">The percentage to which it should be darkened</param>
        /// <returns>The resulting <see cref="Color"/></returns>
        public static Color Darken(this Color color, double percentage)
        {
            // The same round-trip as Lighten, using UIColor.Darken.
            var uiColor = UIColor.FromColor(color);
            uiColor.Darken(percentage);
            return uiColor.ToColor();
        }
    }
}
