/*
 * Rendering resolutions, where each member's numeric value is the DPI used directly.
 */
using System.ComponentModel;

namespace UiPath.PDF
{
    [TypeConverter(typeof(ImageDpiEnumConverter))]
    public enum ImageDpi
    {
        Low = 96,
        Medium = 150,
        High = 300
    }
}
