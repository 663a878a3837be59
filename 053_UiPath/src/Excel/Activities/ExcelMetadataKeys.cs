/*
 * String keys and values used in Excel activity metadata.
 */
namespace UiPath.Excel.Activities
{
    internal static class ExcelMetadataKeys
    {
        public const string LinkedToResourceProperty = "LinkedToResourceProperty";
    }

    internal static class ExcelMetadataInfoValues
    {
        /// <summary>
        /// A metadata value, not a key; it goes with a key like the one above.
        /// </summary>
        public const string PivotTable = "PivotTable";
    }
}
