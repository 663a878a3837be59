/*
 * Font styles for a range: regular, italic, bold and both; Regular is 0, the default.
 */
using UiPath.Excel.Localization;
using UiPath.Excel.Properties;

namespace UiPath.Excel;

public enum ExcelRangeFontStyle
{
    [LocalizedDisplayName(nameof(Resources.FontStyleRegular))] Regular,
    [LocalizedDisplayName(nameof(Resources.FontStyleItalic))] Italic,
    [LocalizedDisplayName(nameof(Resources.FontStyleBold))] Bold,
    [LocalizedDisplayName(nameof(Resources.FontStyleBoldItalic))] BoldItalic
}
