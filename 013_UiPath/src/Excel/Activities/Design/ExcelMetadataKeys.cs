/*
 * Metadata key strings, each prefixed with "ExcelAutoCompleteService:". Lookups match the exact
 * text, so the values must not change.
 */
namespace UiPath.Excel.Activities.Design
{
    internal static class ExcelMetadataKeys
    {
        // Keys used in ExcelAutoCompleteService
        public const string ShowSheetNamesOnly = "ExcelAutoCompleteService:ShowSheetNamesOnly";
        public const string RefreshAllPivotTables = "ExcelAutoCompleteService:RefreshAllPivotTables";
        public const string FilterPivotTableColumnName = "ExcelAutoCompleteService:FilterPivotTableColumnName";
    }
}
