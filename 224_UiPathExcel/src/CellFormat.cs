/*
 * Lists the cell number formats a user can pick, each shown through a localized resource name.
 */
using UiPath.Excel.Localization;
using UiPath.Excel.Properties;

namespace UiPath.Excel;

/// <summary>
/// Values are implicit, General 0 through Custom 7, so adding a member mid-list shifts the numbers
/// after it.
/// </summary>
public enum CellFormat
{
    [LocalizedDisplayName(nameof(Resources.FormatGeneral))] General,
    [LocalizedDisplayName(nameof(Resources.FormatNumber))] Number,
    [LocalizedDisplayName(nameof(Resources.FormatDate))] Date,
    [LocalizedDisplayName(nameof(Resources.FormatTime))] Time,
    [LocalizedDisplayName(nameof(Resources.FormatPercentage))] Percentage,
    [LocalizedDisplayName(nameof(Resources.FormatCurrency))] Currency,
    [LocalizedDisplayName(nameof(Resources.FormatText))] Text,
    [LocalizedDisplayName(nameof(Resources.FormatCustom))] Custom
}
