/*
 * Holds the optional minimum and maximum scale and the title of a chart axis.
 */
namespace UiPath.Excel
{
    public class AxisInfo
    {
        internal double? MinimumScale { get; set; }
        internal double? MaximumScale { get; set; }
        internal string Title { get; set; }
    }
}
