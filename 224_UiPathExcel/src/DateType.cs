/*
 * Picks long, value 0, or short, value 1, date formatting, with localized names.
 */
using UiPath.Excel.Localization;
using UiPath.Excel.Properties;

namespace UiPath.Excel;

public enum DateType
{
    [LocalizedDisplayName(nameof(Resources.FormatTypeDateLong))] Long,
    [LocalizedDisplayName(nameof(Resources.FormatTypeDateShort))] Short
}
