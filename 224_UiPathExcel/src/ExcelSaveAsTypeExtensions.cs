/*
 * Maps ExcelSaveAsType values to Excel interop file formats and to file extensions, and maps an
 * extension string back to a format. The first two lookups index a dictionary directly, so an
 * unmapped type fails, while the extension lookup falls back to the Open XML workbook format.
 */
using System;
using System.Collections.Generic;
using Microsoft.Office.Interop.Excel;

namespace UiPath.Excel
{
    internal static class ExcelSaveAsTypeExtensions
    {
        private static readonly Dictionary<ExcelSaveAsType, XlFileFormat> ExcelSaveAsTypeToComType = new Dictionary<ExcelSaveAsType, XlFileFormat>
        {
            {ExcelSaveAsType.OpenXmlWorkbook, XlFileFormat.xlOpenXMLWorkbook},
            {ExcelSaveAsType.BinaryWorkbook, XlFileFormat.xlExcel12},
            {ExcelSaveAsType.MacroEnabledWorkbook, XlFileFormat.xlOpenXMLWorkbookMacroEnabled},
            {ExcelSaveAsType.OldWorkbook, XlFileFormat.xlExcel8},
        };

        private static readonly Dictionary<ExcelSaveAsType, string> ExcelSaveAsTypeToExtension = new Dictionary<ExcelSaveAsType, string>
        {
            {ExcelSaveAsType.OpenXmlWorkbook, "xlsx"},
            {ExcelSaveAsType.BinaryWorkbook, "xlsb"},
            {ExcelSaveAsType.MacroEnabledWorkbook, "xlsm"},
            {ExcelSaveAsType.OldWorkbook, "xls"},
        };

        /// <summary>
        /// Keys are bare lowercase extensions and the default case-sensitive comparer is used, so
        /// "XLSX" is not found and gets the fallback.
        /// </summary>
        private static readonly Dictionary<string, XlFileFormat> ExtensionToXlFormat = new Dictionary<string, XlFileFormat>
        {
            { "xlsx", XlFileFormat.xlOpenXMLWorkbook },
            { "xlsb", XlFileFormat.xlExcel12 },
            { "xlsm", XlFileFormat.xlOpenXMLWorkbookMacroEnabled },
            { "xls", XlFileFormat.xlExcel8 }
        };

        internal static XlFileFormat GetXlFileFormat(this ExcelSaveAsType fileType)
        {
            // Indexing throws KeyNotFoundException when fileType has no entry in the table.
            return ExcelSaveAsTypeToComType[fileType];
        }

        internal static string GetExtension(this ExcelSaveAsType fileType)
        {
            return ExcelSaveAsTypeToExtension[fileType];
        }

        internal static XlFileFormat GetXlFileFormatFromExtension(this string extension)
        {
            // Null and unrecognised extensions both yield xlOpenXMLWorkbook rather than an error.
            if (extension == null)
                return XlFileFormat.xlOpenXMLWorkbook;
            // Only one leading dot is stripped, so ".xlsm" and "xlsm" both give
            // xlOpenXMLWorkbookMacroEnabled.
            if (extension.StartsWith(".")) extension = extension.Substring(1);
            if (ExtensionToXlFormat.TryGetValue(extension, out var result))
                return result;
            return XlFileFormat.xlOpenXMLWorkbook;
        }
    }
}
