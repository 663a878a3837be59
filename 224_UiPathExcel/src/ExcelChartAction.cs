/*
 * Picks whether a chart is copied to the clipboard, value 0, or saved as a picture, value 1.
 */
using UiPath.Excel.Localization;
using UiPath.Excel.Properties;

namespace UiPath.Excel;

public enum ExcelChartAction
{
    [LocalizedDisplayName(nameof(Resources.ExcelChartAction_CopyToClipboard))] CopyToClipboard,

    [LocalizedDisplayName(nameof(Resources.ExcelChartAction_SaveAsPicture))] SaveAsPicture
}
