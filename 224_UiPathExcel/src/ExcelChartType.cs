/*
 * Lists the chart subtypes the library names, in groups that follow ExcelChartCategory's order,
 * with doughnut placed beside pie. Other is the catch-all for any chart type outside the list and,
 * unlike the rest, carries no localized display name.
 */
using UiPath.Excel.Localization;
using UiPath.Excel.Properties;
using ExcelInterop = Microsoft.Office.Interop.Excel;

namespace UiPath.Excel;

public enum ExcelChartType
{
    /// <summary>
    /// Values are list positions, xlArea 0 up to xlXYScatter 21 and Other 22, not the values of
    /// Excel's chart type constants of the same names, so a plain cast to Excel's type gives the
    /// wrong chart.
    /// </summary>
    [LocalizedDisplayName(nameof(Resources.xlArea))] xlArea,
    [LocalizedDisplayName(nameof(Resources.xlAreaStacked))] xlAreaStacked,
    [LocalizedDisplayName(nameof(Resources.xlAreaStacked100))] xlAreaStacked100,

    [LocalizedDisplayName(nameof(Resources.xlBarClustered))] xlBarClustered,
    [LocalizedDisplayName(nameof(Resources.xlBarStacked))] xlBarStacked,
    [LocalizedDisplayName(nameof(Resources.xlBarStacked100))] xlBarStacked100,

    [LocalizedDisplayName(nameof(Resources.xlColumnClustered))] xlColumnClustered,
    [LocalizedDisplayName(nameof(Resources.xlColumnStacked))] xlColumnStacked,
    [LocalizedDisplayName(nameof(Resources.xlColumnStacked100))] xlColumnStacked100,

    /// <summary>
    /// Six line variants: plain and with markers, each also stacked and 100% stacked.
    /// </summary>
    [LocalizedDisplayName(nameof(Resources.xlLine))] xlLine,
    [LocalizedDisplayName(nameof(Resources.xlLineMarkers))] xlLineMarkers,
    [LocalizedDisplayName(nameof(Resources.xlLineMarkersStacked))] xlLineMarkersStacked,
    [LocalizedDisplayName(nameof(Resources.xlLineMarkersStacked100))] xlLineMarkersStacked100,
    [LocalizedDisplayName(nameof(Resources.xlLineStacked))] xlLineStacked,
    [LocalizedDisplayName(nameof(Resources.xlLineStacked100))] xlLineStacked100,

    [LocalizedDisplayName(nameof(Resources.xlDoughnut))] xlDoughnut,
    [LocalizedDisplayName(nameof(Resources.xlPie))] xlPie,

    [LocalizedDisplayName(nameof(Resources.xlXYScatterSmoothNoMarkers))] xlXYScatterSmoothNoMarkers,
    [LocalizedDisplayName(nameof(Resources.xlXYScatterSmooth))] xlXYScatterSmooth,
    [LocalizedDisplayName(nameof(Resources.xlXYScatterLinesNoMarkers))] xlXYScatterLinesNoMarkers,
    [LocalizedDisplayName(nameof(Resources.xlXYScatterLines))] xlXYScatterLines,
    [LocalizedDisplayName(nameof(Resources.xlXYScatter))] xlXYScatter,

    //Not the whole XlChartType is covered in this version
    Other
}
