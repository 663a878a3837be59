/*
 * Lists the six chart families offered, area, bar, column, line, pie and scatter, in the same
 * order as the groups of ExcelChartType; Area is 0.
 */
using UiPath.Excel.Localization;
using UiPath.Excel.Properties;

namespace UiPath.Excel;

public enum ExcelChartCategory
{
    [LocalizedDisplayName(nameof(Resources.ChartCategory_Area))] Area,

    [LocalizedDisplayName(nameof(Resources.ChartCategory_Bar))] Bar,

    [LocalizedDisplayName(nameof(Resources.ChartCategory_Column))] Column,

    [LocalizedDisplayName(nameof(Resources.ChartCategory_Line))] Line,

    [LocalizedDisplayName(nameof(Resources.ChartCategory_Pie))] Pie,

    [LocalizedDisplayName(nameof(Resources.ChartCategory_Scatter))] Scatter
}
