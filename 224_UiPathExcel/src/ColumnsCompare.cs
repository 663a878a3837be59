/*
 * Chooses whether duplicates are judged on individual columns, value 0, or on all columns, value
 * 1.
 */
using UiPath.Excel.Localization;
using UiPath.Excel.Properties;

namespace UiPath.Excel;

public enum ColumnsCompare
{
    [LocalizedDisplayName(nameof(Resources.RemoveDuplicatesX_UseIndividualColumns))] IndividualColumns,
    [LocalizedDisplayName(nameof(Resources.RemoveDuplicatesX_UseAllColumns))] AllColumns
}
