/*
 * Reads Excel workbooks with ClosedXML for the import-data window. One call lists a workbook's
 * sheet names. The other turns a sheet's used range into a DataTable whose columns come from the
 * header row and whose cells are all strings. Both calls first check the path through the injected
 * file-system abstraction and then open the workbook again from that path, so nothing is kept
 * between calls. A missing file, an unreadable file, a missing or empty sheet, or a blank or
 * repeated header each surfaces as an ImportExcelException carrying a localized message.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using ClosedXML.Excel;
using UiPath.Studio.Plugin.Workflow.QA.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.QA.Services
{
    internal class ExcelService : IExcelService
    {
        private readonly IFileSystem _fileSystem;

        public ExcelService(IFileSystem fileSystem)
        {
            _fileSystem = fileSystem;
        }

        public IEnumerable<string> GetSheetsFromExcelFile(string path)
        {
            this.CheckPath(path);
            // Worksheets is null-checked here, so the result can be null rather than an empty
            // list.
            return OpenWorkbook(path).Worksheets?.Select(p => p.Name).ToList();
        }

        public DataTable GetDataFromExcelSheet(string path, string sheetName)
        {
            this.CheckPath(path);
            // Sheet names are compared with plain string equality, so the case must match exactly.
            var worksheet = OpenWorkbook(path).Worksheets?.FirstOrDefault(p => p.Name == sheetName);

            if (worksheet == null)
            {
                throw new ImportExcelException(LocalizationResources.strings.ImportExcelDataWindow_Error_SheetNotFound);
            }

            var rangeUsed = worksheet.RangeUsed();

            // A null range and an empty range are both reported as an empty sheet.
            if (rangeUsed == null || rangeUsed.IsEmpty())
            {
                throw new ImportExcelException(LocalizationResources.strings.ImportExcelDataWindow_Error_SheetEmpty);
            }

            // AsTable treats the first row of the used range as the header row, and the rows below
            // it become data.
            return AsDataTable(rangeUsed.AsTable());
        }

        private XLWorkbook OpenWorkbook(string path)
        {
            try
            {
                // Only IOException is wrapped in ImportExcelException; any other load error
                // propagates unchanged.
                return new XLWorkbook(path);
            }
            catch (IOException ex)
            {
                throw new ImportExcelException(LocalizationResources.strings.ImportExcelDataWindow_Error_FileOpen, ex);
            }
        }

        private DataTable AsDataTable(IXLTable table)
        {
            var dataTable = new DataTable();

            // Header cells become DataTable column names, so each must be non-empty and unique,
            // and the first bad header stops the import.
            foreach (var field in table.Fields)
            {
                if (string.IsNullOrEmpty(field.Name))
                {
                    throw new ImportExcelException(LocalizationResources.strings.ImportExcelDataWindow_Error_ColumnNameEmpty);
                }

                if (dataTable.Columns.Contains(field.Name))
                {
                    throw new ImportExcelException(LocalizationResources.strings.ImportExcelDataWindow_Error_ColumnNameDuplicate);
                }

                dataTable.Columns.Add(field.Name);
            }

            foreach (var itemArray in from row in table.DataRange.Rows()
                                      select
                                          table.Fields.Select(field => (object)row.Cell(field.Index + 1).Value.ToString()).ToArray())
            {
                dataTable.Rows.Add(itemArray);
            }

            return dataTable;
        }

        private void CheckPath(string path)
        {
            // Existence is checked through the injected IFileSystem, while OpenWorkbook then loads
            // from the same path directly.
            if (!_fileSystem.File.Exists(path))
            {
                throw new ImportExcelException(LocalizationResources.strings.ImportExcelDataWindow_Error_PathNotFound);
            }
        }
    }

    internal class ImportExcelException : Exception
    {
        internal ImportExcelException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Keeps the underlying IOException as the inner exception next to the localized message.
        /// </summary>
        internal ImportExcelException(string message, Exception innerExcetion)
           : base(message, innerExcetion)
        {
        }
    }
}
