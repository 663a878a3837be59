/*
 * Opens an Excel workbook hidden and read-only through COM interop, then answers design-time
 * questions about it: how many columns a range spans, which cell a range starts at, its named
 * items, and its pivot table field names. The constructor runs Initialize, which either gets a
 * wrapper from the injected initializer or sets FileIsNotOpen. Every query reads the wrapper's
 * workbook, so queries belong between a successful open and Dispose. Each COM object a query
 * fetches is held by a using-scoped releaser, so it is disposed when the method returns or throws.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Office.Interop.Excel;
using UiPath.Excel.Contract;
using UiPath.Excel.Helpers;
using UiPath.Excel.OpenXml;
using UiPath.Excel.Properties;

namespace UiPath.Excel
{
    internal class InteropWorkbookFile : ISimpleWorkbookFile
    {
        /// <summary>
        /// Set only after a successful open, so NamedItems returns null when FileIsNotOpen is true.
        /// </summary>
        private InteropWorkbookFileNamedItem _namedItems;
        private IDesignTimeExcelWrapper _excelWrapper;
        private bool _isDisposed = false;
        private readonly IDesignTimeExcelProcessInitializer _excelInstanceInitializer;

        public InteropWorkbookFile(SimpleWorkbookFileOptions options, IDesignTimeExcelProcessInitializer excelInstanceInitializer)
        {
            _excelInstanceInitializer = excelInstanceInitializer;
            Initialize(options);
        }

        /// <summary>
        /// True only when GetExcelInstance returned null; the query methods dereference the
        /// wrapper, so they are not usable in that state.
        /// </summary>
        public bool FileIsNotOpen { get; set; }

        public IWorkbookNamedItems NamedItems
        {
            get { return _namedItems; }
        }

        /// <summary>
        /// For an empty address, returns the used range's last column, so a used range of A1:D10
        /// gives 4. For a single-cell address such as B1 with the same used range, it counts from
        /// that column through the last used one: 4 - 2 + 1 = 3. Any other address returns the
        /// column count of that range.
        /// </summary>
        public int GetRangeNumberOfColumns(string sheetName, string rangeAddress)
        {
            using var worksheetReleaser = ((IDesignTimeExcelWrapperInternal)_excelWrapper).Workbook.GetSheet(sheetName).DisposeWithReleaseComObject(out var worksheet);
            if (worksheet == null)
            {
                throw new ArgumentException(UiPath_Excel.SheetDoesNotExist);
            }

            if (string.IsNullOrEmpty(rangeAddress) || rangeAddress.IsSingleCell())
            {
                using var usedRangeReleaser = worksheet.UsedRange.DisposeWithReleaseComObject(out var usedRange);
                // A sheet with no used range yields 0 columns.
                if (usedRange == null)
                {
                    return 0;
                }

                using var lastCellReleaser = usedRange.GetLastCell().DisposeWithReleaseComObject(out var lastCell);
                return string.IsNullOrEmpty(rangeAddress)
                    ? new OpenXmlCellAddress(lastCell.AddressLocal).ColumnNumber
                    : new OpenXmlCellAddress(lastCell.AddressLocal).ColumnNumber -
                    new OpenXmlCellAddress(rangeAddress).ColumnNumber + 1;
            }

            using var rangeReleaser = GetRange(worksheet, rangeAddress).DisposeWithReleaseComObject(out var range);
            return range.ColumnsCount();
        }

        /// <summary>
        /// An empty address falls back to the sheet's used range; an unknown sheet or an unparsable
        /// address ends in ArgumentException.
        /// </summary>
        public ExcelRangeMetadata GetRange(string sheetName, string rangeAddress)
        {
            using var worksheetReleaser = ((IDesignTimeExcelWrapperInternal)_excelWrapper).Workbook.GetSheet(sheetName).DisposeWithReleaseComObject(out var worksheet);
            if (worksheet == null)
            {
                throw new ArgumentException(UiPath_Excel.SheetDoesNotExist);
            }

            if (string.IsNullOrEmpty(rangeAddress))
            {
                using var usedRangeReleaser = worksheet.UsedRange.DisposeWithReleaseComObject(out var usedRange);
                return GetRangeMetadata(usedRange);
            }

            using var rangeReleaser = GetRange(worksheet, rangeAddress).DisposeWithReleaseComObject(out var range);
            return GetRangeMetadata(range);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The disposing flag is not read, so the finalizer path also calls QuitIfINewInstance and
        /// disposes the wrapper. The _isDisposed flag makes any later call a no-op.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_isDisposed)
            {
                if (_excelWrapper != null)
                {
                    _excelWrapper.QuitIfINewInstance();
                    _excelWrapper.Dispose();
                    _excelWrapper = null;
                }
            }
            _isDisposed = true;
        }

        /// <summary>
        /// Any exception thrown by Dispose(false) is caught and discarded here, so it does not
        /// leave the finalizer.
        /// </summary>
        ~InteropWorkbookFile() // finalizer
        {
            // Do not re-create Dispose clean-up code here.
            // Calling Dispose(false) is optimal in terms of
            // readability and maintainability.
            try
            {
                Dispose(false);
            }
            catch (Exception)
            {
            }
        }

        private void Initialize(SimpleWorkbookFileOptions options)
        {
            // Local Excel paths are made absolute. Any other path is passed through unchanged.
            var filePath = options.FilePath.IsLocalExcelFile() ? Path.GetFullPath(options.FilePath) : options.FilePath;
            // The workbook is always opened existing, hidden and read-only, with both passwords
            // taken from the options.
            var arguments = new WorkbookArguments
            {
                Password = options.Password,
                CreateNew = false,
                EditPassword = options.EditPassword,
                Path = filePath,
                Visible = false,
                ReadOnly = true,
            };

            _excelWrapper = GetExcelInstance(options, arguments);
            if (_excelWrapper == null)
            {
                FileIsNotOpen = true;
            }
            else
            {
                _namedItems = new InteropWorkbookFileNamedItem(((IDesignTimeExcelWrapperInternal)_excelWrapper).Workbook);
            }
        }

        private IDesignTimeExcelWrapper GetExcelInstance(SimpleWorkbookFileOptions options, WorkbookArguments workbookArguments)
        {
            // With null start options, the null-conditional makes this comparison false. The
            // Application method only attaches, and a CannotOpenDesignTimeWorkbookException
            // becomes null, which marks the file as not open. Every other case goes to
            // OpenOrAttachExcelForAutoCompleteOptions, whose exceptions are not caught here.
            if (options.ExcelStartOptions?.StartMethod == ExcelStartMethod.Application)
            {
                try
                {
                    return _excelInstanceInitializer.AutoCompleteAttachOnly(workbookArguments, options.ExcelStartOptions);
                }
                catch (CannotOpenDesignTimeWorkbookException)
                {
                    return null;
                }
            }

            return _excelInstanceInitializer.OpenOrAttachExcelForAutoCompleteOptions(workbookArguments, options.ExcelStartOptions);
        }

        private Range GetRange(Worksheet sheet, string rangeAddress)
        {
            try
            {
                // Any error Excel raises while resolving the address is rethrown as
                // ArgumentException, with the address in the message.
                return ((_Worksheet)sheet).Range[rangeAddress];
            }
            catch (Exception ex)
            {
                throw new ArgumentException(string.Format(UiPath_Excel.RangeDoesNotExist, rangeAddress), ex);
            }
        }

        /// <summary>
        /// Reads the first cell of the range's rows and returns its column number and text. For
        /// C5:F9 that gives 3 and C5's value, or an empty string if C5 is empty. A range reporting
        /// zero columns gets index 0 and no name.
        /// </summary>
        private static ExcelRangeMetadata GetRangeMetadata(Range range)
        {
            using var rowsReleaser = range.Rows.DisposeWithReleaseComObject(out var rows);
            if (range.ColumnsCount() > 0)
            {
                using var firstCellReleaser = ((Range)rows.Cells[1, 1]).DisposeWithReleaseComObject(out var firstCellOfRows);
                return new ExcelRangeMetadata
                {
                    FirstAddressColumnIndex = new OpenXmlCellAddress(firstCellOfRows.AddressLocal).ColumnNumber,
                    FirstAddressColumnName = firstCellOfRows.Value2?.ToString() ?? string.Empty,
                };
            }

            return new ExcelRangeMetadata
            {
                FirstAddressColumnIndex = 0,
            };
        }

        /// <summary>
        /// Collects names in a fixed order: page (filter) fields, then row fields, then column
        /// fields. Each name gets a suffix naming its area, such as "Region [Filter]".
        /// </summary>
        public IEnumerable<string> GetPivotTableFields(string sheetName, string pivotTableName)
        {
            var fields = new List<string>();
            using var worksheetReleaser = ((IDesignTimeExcelWrapperInternal)_excelWrapper).Workbook.GetSheet(sheetName).DisposeWithReleaseComObject(out var worksheet);

            using var pivotTableReleaser = ((PivotTable)(worksheet.PivotTables(pivotTableName))).DisposeWithReleaseComObject(out var pivotTable);
            using (((PivotFields)pivotTable.get_PageFields()).DisposeWithReleaseComObject(out var pivotFields))
            {
                // Interop collections are indexed from 1, so the loop runs from 1 to Count
                // inclusive.
                for (int i = 1; i <= pivotFields.Count; i++)
                {
                    using var pivotFieldReleaser = ((PivotField)pivotFields.Item(i)).DisposeWithReleaseComObject(out var pivotField);
                    fields.Add(pivotField.Name + " [Filter]");
                }
            }

            // Row fields keep the order in which Excel returns them.
            using (((PivotFields)pivotTable.get_RowFields()).DisposeWithReleaseComObject(out var rowFields))
            {
                for (int j = 1; j <= rowFields.Count; j++)
                {
                    using var rowPivotFieldReleaser = ((PivotField)rowFields.Item(j)).DisposeWithReleaseComObject(out var columnPivotField);
                    fields.Add(columnPivotField.Name + " [Row labels]");
                }
            }

            // Column fields are appended last, after the filter and row fields.
            using (((PivotFields)pivotTable.get_ColumnFields()).DisposeWithReleaseComObject(out var columnFields))
            {
                for (int k = 1; k <= columnFields.Count; k++)
                {
                    using var columnPivotFieldReleaser = ((PivotField)columnFields.Item(k)).DisposeWithReleaseComObject(out var columnPivotField);
                    fields.Add(columnPivotField.Name + " [Column labels]");
                }
            }

            return fields;
        }
    }
}
