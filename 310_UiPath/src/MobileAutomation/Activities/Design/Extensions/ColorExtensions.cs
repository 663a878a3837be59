/*
 * Packs a color's red, green and blue into one uint laid out as 0x00BBGGRR, dropping alpha.
 */
using System.Drawing;

namespace UiPath.MobileAutomation.Activities.Design.Extensions
{
    internal static class ColorExtensions
    {
        public static uint ToUint(this Color _this)
        {
            return _this.R + ((uint)_this.G << 8) + ((uint)_this.B << 16);
        }
    }
}
