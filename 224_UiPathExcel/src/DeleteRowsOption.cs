/*
 * Selects which rows a delete acts on: specific rows, visible or hidden ones, or duplicates;
 * Specific is 0 and so the default.
 */
using UiPath.Excel.Localization;
using UiPath.Excel.Properties;

namespace UiPath.Excel;

public enum DeleteRowsOption
{
    [LocalizedDisplayName(nameof(Resources.DeleteRowOptionSpecific))] Specific,
    [LocalizedDisplayName(nameof(Resources.DeleteRowOptionVisible))] Visible,
    [LocalizedDisplayName(nameof(Resources.DeleteRowOptionHidden))] Hidden,
    [LocalizedDisplayName(nameof(Resources.DeleteRowOptionDuplicates))] Duplicates
}
