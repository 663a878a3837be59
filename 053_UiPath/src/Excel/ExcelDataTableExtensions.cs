/*
 * Stores an Excel range's metadata and its parent handle in a DataTable's extended properties and
 * reads them back; it also adds an overwrite flag under a fixed key.
 */
using System.Data;

namespace UiPath.Excel
{
    internal static class ExcelDataTableExtensions
    {
        public const string OverrideDataTablePropertyKey = "uipath:overwrite";

        public static void SetExcelProperties(this DataTable dataTable, ExcelMetadata excelMetadata, IQuickHandleParent parent)
        {
            dataTable.ExtendedProperties["ExcelMetadata"] = excelMetadata;
            dataTable.ExtendedProperties["IQuickHandleParent"] = parent;
            // Unlike the two assignments above, Add throws when the key already exists, so calling
            // this twice on the same table fails.
            dataTable.ExtendedProperties.Add(OverrideDataTablePropertyKey, true);
        }

        /// <summary>
        /// A missing key, or a stored value of another type, gives null.
        /// </summary>
        public static ExcelMetadata GetExcelMetadata(this DataTable dataTable)
        {
            return dataTable.ExtendedProperties.ContainsKey("ExcelMetadata")
                ? dataTable.ExtendedProperties["ExcelMetadata"] as ExcelMetadata
                : default;
        }

        public static IQuickHandleParent GetParent(this DataTable dataTable)
        {
            return dataTable.ExtendedProperties.ContainsKey("IQuickHandleParent")
                ? dataTable.ExtendedProperties["IQuickHandleParent"] as IQuickHandleParent
                : default;
        }
    }
}
