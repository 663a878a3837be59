/*
 * Autocomplete source choices with localized display names. The settings tab stores member names,
 * not these numbers.
 */
using UiPath.Excel.Localization;

namespace UiPath.Excel
{
    public enum ExcelAutoCompleteOptions
    {
        [LocalizedDisplayName("ExcelAutoCompleteOptions_Default")]
        Default = 0,
        [LocalizedDisplayName("ExcelAutoCompleteOptions_UseXmlFile")]
        UseXmlFile = 1,
        [LocalizedDisplayName("ExcelAutoCompleteOptions_UseExcelInstance")]
        UseExcelInstance = 2,
    }
}
