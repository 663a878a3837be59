/*
 * Creates, inspects and reconfigures Excel pivot tables through COM interop on the workbook held
 * by the shared ExtendedWorkbookApplication. Most COM objects are obtained through _app.XlObject
 * or DisposeWithReleaseComObject inside using blocks, so each one is released when its block ends.
 * CreatePivotTable checks the requested field names against the source headers, clears any table
 * with the same name, rejects an overlapping destination, then builds the cache and table, styles
 * it, sets the row layout, places each field and finally places the values field. Name lookups all
 * go through SearchPivotTableByName, which scans the current workbook's sheets, and
 * CreatePivotTable and ChangePivotTableDataSource end by calling AutoSaveWorkbook.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Interop.Excel;
using UiPath.Excel.Activities;
using UiPath.Excel.Contract;
using UiPath.Excel.Helpers;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using UiPath.Excel.Properties;

namespace UiPath.Excel
{
    using Excel = Microsoft.Office.Interop.Excel;

    internal class PivotTableOperations : IPivotTableOperations
    {
        /// <summary>
        /// Shared wrapper that supplies the current workbook and worksheet, the Excel application
        /// object and the XlObject helper that ties COM objects to a using scope.
        /// </summary>
        private readonly ExtendedWorkbookApplication _app;

        public PivotTableOperations(ExtendedWorkbookApplication app)
        {
            this._app = app;
        }

        public void CreatePivotTable(RangeWrapper sourceRange, string destSheet, string destRange, string pivotTableName, PivotTableDescriptor descriptor)
        {
            // A ListObject is preferred as the cache source when the wrapper has one; otherwise an
            // absolute, sheet-qualified address string is built. The cast to object lets ??
            // combine the two types.
            var actualSourceRange = (object)sourceRange.ListObject ?? GetRangeAbsoluteAddress(sourceRange.Range);
            // Runs before destRange is resolved against _app.CurrentWorksheet below.
            _app.SetSheet(destSheet);

            // Gathers requested fields in the order rows, columns, filters, values; Union also
            // drops repeated descriptors. Fields are later placed in this same order.
            var allFields = new List<PivotTableFieldDescriptionBase>(descriptor.Rows.Union<PivotTableFieldDescriptionBase>(descriptor.Columns).Union(descriptor.Filters).Union(descriptor.Values));

            string[] headers = _app.GetRangeHeaders(sourceRange).ToArray();
            // Matching is exact and case-sensitive, so a request for "Region" against a header
            // "region" is reported; every missing name is listed in the message, joined by ", ".
            var extraFields = allFields.Where(f => !headers.Any(h => f.Name.Equals(h))).Select(f => f.Name).ToArray();
            if (extraFields.Any())
                throw new ArgumentException(string.Format(UiPath_Excel.PivotColumnsTableNotFound, string.Join(", ", extraFields)));

            // GetPivotTable returns null when destSheet has no table with this name, because its
            // lookup swallows COM errors.
            using (_app.XlObject(() => _app.CurrentWorkbook.PivotCaches().Add(Excel.XlPivotTableSourceType.xlDatabase, actualSourceRange), out var pivotCache))
            using (_app.XlObject(() => _app.CurrentWorksheet.Range[destRange], out var destinationRange))
            using (_app.XlObject(() => GetPivotTable(pivotTableName, destSheet), out Excel.PivotTable pivotTable))
            {
                if (pivotTable != null)
                {
                    // We need to delete the pivot table if it already exists on sheet
                    DeletePivotTable(pivotTable);
                }

                // Checked against the pivot tables left on destSheet after the clear above, using
                // each table's full range including the filter area.
                if (OverlapsAnotherPivotTable(destSheet, destinationRange))
                    throw new ArgumentException(UiPath_Excel.CreatePivotTable_OverlapsAnotherPivotTable);

                _app.XlObject(() => pivotCache.CreatePivotTable(destinationRange, pivotTableName, Type.Missing, Type.Missing),
                    out pivotTable, ExcelContext.CreatePivotTable, pivotTableName);

                ApplyDefaultStyle(pivotTable);
                // The row layout is applied before any field is placed.
                Excel.XlLayoutRowType layoutRowType = ConvertLayoutArgument(descriptor.LayoutRowType);
                pivotTable.RowAxisLayout(layoutRowType);

                // For each requested field, the source fields are scanned by 1-based index up to
                // the header count and matched by exact name, so one descriptor can match more
                // than one field if headers repeat.
                foreach (var fieldDesc in allFields)
                {
                    for (int i = 1; i <= headers.Length; i++)
                    {
                        using (_app.XlObject(() => pivotTable.PivotFields(i) as Excel.PivotField,out Excel.PivotField field))
                        {
                            if (fieldDesc.Name != field.Name)
                            {
                                continue;
                            }

                            ProcessPivotTableField(field, fieldDesc);
                        }
                    }
                }

                // DataPivotField is the pivot table's combined Values field, whose items are the
                // value fields placed so far; its orientation decides whether several values
                // spread across columns or down rows.
                using (_app.XlObject(() => pivotTable.DataPivotField, out Excel.PivotField dataField))
                {
                    if (dataField != null) // when no valuers are being put in the values bucket
                    {
                        if (dataField.PivotItems().Count > 1) // Do nothing when only one value is placed in the values bucket
                        {
                            // Any ValuesMode other than Columns places the values on the row axis.
                            if (descriptor.ValuesMode == PivotTableValuesMode.Columns)
                            {
                                dataField.Orientation = Excel.XlPivotFieldOrientation.xlColumnField;
                            }
                            else
                            {
                                dataField.Orientation = Excel.XlPivotFieldOrientation.xlRowField;
                            }
                        }
                    }
                }

            }
            _app.AutoSaveWorkbook();
        }

        public void ChangePivotTableDataSource(string pivotTableName, string pivotTableSheetName,
            RangeWrapper newDataSourceRange)
        {
            using (_app.XlObject(() => GetPivotTable(pivotTableName, pivotTableSheetName), out Excel.PivotTable pivotTable))
            {
                try
                {
                    // The worksheet is needed only for its name, which qualifies the new source
                    // address.
                    using (newDataSourceRange.Range.Worksheet.DisposeWithReleaseComObject(out var worksheet))
                    {
                        // A ListObject is used directly; otherwise the address is taken in R1C1
                        // style, the notation SourceData reads, and prefixed with the sheet name.
                        pivotTable.SourceData = (object)newDataSourceRange.ListObject
                                                ?? ExcelUtilities.GetRangeFullName(newDataSourceRange.Range.Address[Type.Missing, Type.Missing, XlReferenceStyle.xlR1C1],
                                                        worksheet.Name);

                        // The cache is refreshed so the table shows the new source data at once.
                        using (_app.XlObject(() => pivotTable.PivotCache(), out Excel.PivotCache pivotCache))
                            pivotCache.Refresh();
                    }
                }
                catch (COMException)
                {
                    // Any COM failure in setting the source or refreshing is reported as an
                    // ExcelException naming the table; the COM error details are not carried over.
                    throw new ExcelException(string.Format(UiPath_Excel.ChangePivotDataSourceXException, pivotTableName));
                }
            }

            _app.AutoSaveWorkbook();
        }

        public bool PivotTableExists(string pivotTableName, string sheetName)
        {
            // Lookup errors are swallowed, so a sheet or table that cannot be found yields false
            // rather than an exception.
            using (_app.XlObject(() => SearchPivotTableByName(sheetName, pivotTableName, true), out Excel.PivotTable pivotTable))
            {
                return pivotTable != null;
            }
        }

        /// <summary>
        /// Returns the A1 address of the data rows only, leaving out the header rows and any
        /// trailing grand-total row.
        /// </summary>
        public string GetDataAreaAddress(string pivotTableName, string sheetName)
        {
            using (_app.XlObject(() => GetPivotTable(pivotTableName, sheetName), out Excel.PivotTable pivotTable))
            {
                using (_app.XlObject(() => pivotTable.TableRange1, out Excel.Range wholePivotTableRange))
                {
                    // Worked example: TableRange1 has 10 rows and the column area has 2, so 8 rows
                    // remain; if the last row is the grand total it drops to 7, and the result is
                    // rows 3 to 9 of the table, such as "$A$3:$C$9".
                    var pivotTableRowCount = wholePivotTableRange.RowsCount();
                    var headersRowCount = this.GetPivotTableHeaderRowsCount(pivotTable);

                    var dataRangeRowCount = pivotTableRowCount - headersRowCount;

                    using (_app.XlObject(() => wholePivotTableRange.Cells[pivotTableRowCount, 1] as Excel.Range,out Excel.Range lastCell))
                    {
                            // Only the text of the first cell of the last row is compared, so a
                            // grand total is detected only when it is labelled there.
                            if (lastCell.Text == pivotTable.GrandTotalName) dataRangeRowCount--;
                    }
                    // Offset moves down by the header row count and Resize keeps the column count
                    // while setting the row count.
                    using (_app.XlObject(() => wholePivotTableRange.Offset[headersRowCount],out Excel.Range offsetRange))
                    using (_app.XlObject(() => offsetRange.Resize[dataRangeRowCount],out Excel.Range dataRange))
                        return dataRange.Address[Type.Missing, Type.Missing, XlReferenceStyle.xlA1];
                }
            }
        }

        /// <summary>
        /// Always searches with traceException set, so COM lookup errors give null instead of
        /// throwing.
        /// </summary>
        internal PivotTable GetPivotTable(string pivotTableName, string sheetName)
        {
            return SearchPivotTableByName(sheetName, pivotTableName, true);
        }

        private string GetRangeAbsoluteAddress(Excel.Range range)
        {
            using (range.Worksheet.DisposeWithReleaseComObject(out var worksheet))
            using (worksheet.Rows.DisposeWithReleaseComObject(out var rows))
            {
                // Any $ markers are removed before the address is rebuilt with the sheet name, and
                // the sheet's total row count is passed along as well.
                string rangeAddress = range.Address[RowAbsolute: Type.Missing, ColumnAbsolute: Type.Missing, XlReferenceStyle.xlA1].RemoveAbsoluteReference();
                return ExcelUtilities.GetRangeAbsoluteName(rangeAddress, worksheet.Name, rows.Count);
            }
        }

        private void ApplyDefaultStyle(PivotTable pivotTable)
        {
            // Sets a fixed set of display, print and cache options on a new table, starting from
            // the workbook's default pivot style and with both row and column grand totals turned
            // on.
            pivotTable.TableStyle2 = _app.CurrentWorkbook.DefaultPivotTableStyle;
            pivotTable.ColumnGrand = true;
            pivotTable.HasAutoFormat = true;
            pivotTable.DisplayErrorString = false;
            pivotTable.DisplayNullString = true;
            pivotTable.EnableDrilldown = true;
            pivotTable.ErrorString = "";
            pivotTable.MergeLabels = false;
            pivotTable.NullString = "";
            pivotTable.PageFieldOrder = (int)XlPageFieldOrder.xlDownThenOver;
            pivotTable.PageFieldWrapCount = 0;
            pivotTable.PreserveFormatting = true;
            pivotTable.RowGrand = true;
            pivotTable.SaveData = true;
            pivotTable.PrintTitles = false;
            pivotTable.RepeatItemsOnEachPrintedPage = true;
            pivotTable.TotalsAnnotation = false;
            pivotTable.CompactRowIndent = 1;
            pivotTable.InGridDropZones = false;
            pivotTable.DisplayFieldCaptions = true;
            pivotTable.ShowDrillIndicators = true;
            pivotTable.PrintDrillIndicators = false;
            pivotTable.SortUsingCustomLists = true;
            pivotTable.FieldListSortAscending = false;
            pivotTable.ShowValuesRow = false;
            pivotTable.PivotCache().MissingItemsLimit = XlPivotTableMissingItems.xlMissingItemsDefault;
            pivotTable.RepeatAllLabels(XlPivotFieldRepeatLabels.xlRepeatLabels);
            pivotTable.DisplayImmediateItems = true;
        }

        public void SetLayoutRowType(string pivotTableName, string sheetName, PivotTableLayoutRowType layout)
        {
            // Unlike GetPivotTable, this lookup rethrows COM errors from the sheet scan.
            using (_app.XlObject(() => SearchPivotTableByName(sheetName, pivotTableName), out Excel.PivotTable pivotTable))
            {
                Excel.XlLayoutRowType layoutRowType = ConvertLayoutArgument(layout);
                pivotTable.RowAxisLayout(layoutRowType);
            }
        }

        public void SetLayoutRowTypeForAllPivotTables(IEnumerable<string> sheets, PivotTableLayoutRowType layout)
        {
            foreach (string sheet in sheets)
            {
                // Each name is read as a worksheet, and every pivot table on it is looked up again
                // by name through SetLayoutRowType.
                using (_app.XlObject(() => (Excel.Worksheet)_app.CurrentWorkbook.Sheets[sheet], out Excel.Worksheet worksheet))
                using (((Excel.PivotTables)worksheet.PivotTables(Type.Missing)).DisposeWithReleaseComObject(out var pivotTables))
                {
                    for (int i = 1; i <= pivotTables.Count; i++)
                    {
                        using (_app.XlObject(() => pivotTables.Item(i), out Excel.PivotTable pivotTable))
                            this.SetLayoutRowType(pivotTable.Name, sheet, layout);
                    }
                }
            }
        }

        private Excel.XlLayoutRowType ConvertLayoutArgument(PivotTableLayoutRowType layout)
        {
            // Any layout value not listed falls back to the compact row layout.
            switch (layout)
            {
                case PivotTableLayoutRowType.Compact:
                    return Excel.XlLayoutRowType.xlCompactRow;

                case PivotTableLayoutRowType.Tabular:
                    return Excel.XlLayoutRowType.xlTabularRow;

                case PivotTableLayoutRowType.Outline:
                    return Excel.XlLayoutRowType.xlOutlineRow;

                default:
                    return Excel.XlLayoutRowType.xlCompactRow;
            }
        }

        /// <summary>
        /// Clears the contents of all cells of the pivot table.
        /// </summary>
        private void DeletePivotTable(PivotTable pivotTable)
        {
            // TableRange2 covers the whole table including the filter area, so clearing it removes
            // every cell the table occupies.
            using (_app.XlObject(() => pivotTable.TableRange2, out Excel.Range range))
            {
                // The clear works on the application Selection, so this changes the user's current
                // selection as a side effect.
                range.Select();
                using (_app.XlObject(() => _app.ExcelApp.ComObj.Selection, out dynamic selection))
                {
                    selection.ClearContents();
                }
            }
        }

        private void ProcessPivotTableField(PivotField field, PivotTableFieldDescriptionBase fieldDesc)
        {
            // The descriptor's runtime type picks the pivot area; a descriptor of any other type
            // leaves the field as it is.
            switch (fieldDesc)
            {
                case ColumnPivotTableFieldDescription _:
                    field.Orientation = Excel.XlPivotFieldOrientation.xlColumnField;
                    break;
                case RowPivotTableFieldDescription _:
                    field.Orientation = Excel.XlPivotFieldOrientation.xlRowField;
                    break;

                case ValuePivotTableFieldDescription valueDesc:
                    field.Orientation = Excel.XlPivotFieldOrientation.xlDataField;
                    field.Function = ToExcelFunction(valueDesc.Function);
                    break;

                case FilterPivotTableFieldDescription _:
                    field.Orientation = Excel.XlPivotFieldOrientation.xlPageField;
                    // Filter fields allow several items to be chosen at once.
                    field.EnableMultiplePageItems = true;
                    break;
            }
        }

        private Excel.XlConsolidationFunction ToExcelFunction(PivotTableFunction function)
        {
            // A function not listed maps to xlUnknown.
            switch (function)
            {
                case PivotTableFunction.Sum:
                    return Excel.XlConsolidationFunction.xlSum;

                case PivotTableFunction.Count:
                    return Excel.XlConsolidationFunction.xlCount;

                case PivotTableFunction.Average:
                    return Excel.XlConsolidationFunction.xlAverage;

                case PivotTableFunction.Max:
                    return Excel.XlConsolidationFunction.xlMax;

                case PivotTableFunction.Min:
                    return Excel.XlConsolidationFunction.xlMin;

                case PivotTableFunction.Product:
                    return Excel.XlConsolidationFunction.xlProduct;

                case PivotTableFunction.CountNumbers:
                    return Excel.XlConsolidationFunction.xlCountNums;

                case PivotTableFunction.StdDev:
                    return Excel.XlConsolidationFunction.xlStDev;

                case PivotTableFunction.StdDevp:
                    return Excel.XlConsolidationFunction.xlStDevP;

                case PivotTableFunction.Var:
                    return Excel.XlConsolidationFunction.xlVar;

                case PivotTableFunction.Varp:
                    return Excel.XlConsolidationFunction.xlVarP;

                default:
                    return Excel.XlConsolidationFunction.xlUnknown;
            }
        }

        /// <summary>
        /// Gets the PivotTable object by its name from the given sheet of current workbook
        /// </summary>
        /// <returns>PivotTable object or null if no PivotTable with such name and in given sheet is found</returns>
        private PivotTable SearchPivotTableByName(string sheetName, string tableName, bool traceException = false)
        {
            // Sheets are taken by 1-based index; chart sheets and other non-worksheets are
            // skipped, and the finally block releases each sheet object, including the one whose
            // pivot table is returned.
            using (_app.XlObject(() => _app.CurrentWorkbook.Sheets, out Sheets sheets))
                for (int i = 1; i <= sheets.Count; i++)
                {
                    dynamic sheet = sheets[i];
                    try
                    {
                        if (!(sheet is Worksheet))
                        {
                            continue;
                        }

                        Worksheet currentSheet = sheet;
                        if (currentSheet.Name != sheetName)
                        {
                            continue;
                        }

                        // PivotTables(name) throws a COMException when no table has this name,
                        // which the catch below handles.
                        return currentSheet.PivotTables(tableName) as Excel.PivotTable;
                    }
                    catch (COMException)
                    {
                        // Despite its name, traceException set to true means the COM error is
                        // swallowed and the scan moves on, ending in null; when false it is
                        // rethrown.
                        if (!traceException)
                        {
                            throw;
                        }

                        continue;
                    }
                    finally
                    {
                        if (sheet != null)
                        {
                            Marshal.ReleaseComObject(sheet);
                        }
                    }
                }

            return null;
        }
        /// <summary>
        /// Only pivot tables on the named sheet are compared, each by its full range including the
        /// filter area.
        /// </summary>
        private bool OverlapsAnotherPivotTable(string sheetName, Excel.Range rangeToFormat)
        {
            using (_app.CurrentWorkbook.Sheets.DisposeWithReleaseComObject(out var sheets))
                for (int i = 1; i <= sheets.Count; i++)
                {
                    using (_app.XlObject(() => sheets[i] as Excel.Worksheet, out Excel.Worksheet currentSheet))
                    {
                        if (currentSheet == null || currentSheet.Name != sheetName)
                            continue;
                        using (_app.XlObject(() => (Excel.PivotTables)currentSheet.PivotTables(Type.Missing), out Excel.PivotTables pivotTables))
                        {
                            for (int j = 1; j <= pivotTables.Count; j++)
                            {
                                using (_app.XlObject(() => (Excel.PivotTable)currentSheet.PivotTables(j), out Excel.PivotTable existingPivotTable))
                                using (_app.ExcelApp.ComObj.Intersect(rangeToFormat,
                                        existingPivotTable.TableRange2).DisposeWithReleaseComObject(out var range))
                                {
                                    // Intersect returns null when the two ranges share no cell, so
                                    // any non-null result means an overlap.
                                    if (range != null)
                                    {
                                        return true;
                                    }
                                }
                            }
                        }
                    }


                }

            return false;
        }

        private void RefreshAllPivotTables()
        {
            // Refreshes every pivot cache in the current workbook by 1-based index.
            using (_app.XlObject(() => _app.CurrentWorkbook.PivotCaches(), out PivotCaches pivotCachesCollection))
                for (int i = 1; i <= pivotCachesCollection.Count; i++)
                {
                    using (_app.XlObject(() => pivotCachesCollection.Item(i), out PivotCache pivotCache))
                        pivotCache.Refresh();
                }
        }

        /// <summary>
        /// The header row count is the row count of the column-label area.
        /// </summary>
        private int GetPivotTableHeaderRowsCount(PivotTable pivotTable)
        {
            try
            {
                using (_app.XlObject(() => pivotTable.ColumnRange, out Excel.Range columnRange))
                {
                    return columnRange.RowsCount();
                }
            }
            catch (Exception)
            {
                // If ColumnRange cannot be read, one header row is assumed.
                return 1;
            }
        }
    }
}
