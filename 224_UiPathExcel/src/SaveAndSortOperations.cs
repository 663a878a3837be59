/*
 * Saving and sorting for the current workbook of an ExtendedWorkbookApplication. The save
 * operations export to PDF, write CSV either from a DataTable through CsvHelper or by copying a
 * sheet into a temporary workbook saved as CSV, and save the workbook in another format. Excel
 * alerts are turned off around saves and restored afterwards. The sort operation rebuilds the
 * worksheet's sort fields from a descriptor, sets the range, applies the sort and autosaves. Most
 * Excel calls run inside ExcelContextHelper.Execute, tagged with an ExcelContext value.
 */
using System;
using System.Collections.Generic;
using System.Data;
using CsvHelper;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Excel;
using Excel = Microsoft.Office.Interop.Excel;
using UiPath.Excel.Contract;

namespace UiPath.Excel
{
    /// <summary>
    /// A span of row indices with both ends inclusive, since SingleRow sets start and end to the
    /// same index.
    /// </summary>
    public struct RowRange
    {
        internal int StartRowIndex { get; set; }

        internal int EndRowIndex { get; set; }

        internal bool RowNeighborsRange(int consideredRowIndex)
        {
            // True only when the row directly follows the end. With EndRowIndex 7, row 8 gives
            // true and row 9 gives false.
            return this.EndRowIndex == consideredRowIndex - 1;
        }

        /// <summary>
        /// Returns a new value with a later end and leaves this one unchanged. For example, 3..5
        /// expanded by 2 gives 3..7.
        /// </summary>
        internal RowRange Expand(int toAdd = 1)
        {
            return new RowRange
            {
                StartRowIndex = this.StartRowIndex,
                EndRowIndex = this.EndRowIndex + toAdd
            };
        }

        internal static RowRange SingleRow(int rowIndex)
        {
            return new RowRange
            {
                StartRowIndex = rowIndex,
                EndRowIndex = rowIndex
            };
        }
    }
    internal class SaveOperations : ISaveOperations
    {
        private readonly ExtendedWorkbookApplication _app;

        public SaveOperations(ExtendedWorkbookApplication app)
        {
            _app = app;
        }

        public void SaveAsPdf(string filePath, int? startPage, int? endPage, PdfSaveQuality saveQuality)
        {
            ExcelContextHelper.Execute(() =>
            {
                // A null page bound becomes Type.Missing, so Excel treats that bound as omitted.
                object objectStartPage = startPage ?? Type.Missing;
                object objectEndPage = endPage ?? Type.Missing;
                // Any value other than StandardQuality maps to minimum quality.
                XlFixedFormatQuality quality = saveQuality == PdfSaveQuality.StandardQuality ? XlFixedFormatQuality.xlQualityStandard : XlFixedFormatQuality.xlQualityMinimum;

                // The last argument, OpenAfterPublish, is false, so the PDF is not opened after
                // export.
                _app.CurrentWorkbook.ExportAsFixedFormat(XlFixedFormatType.xlTypePDF, filePath, quality,
                    Type.Missing, Type.Missing, objectStartPage, objectEndPage, false);
            }, ExcelContext.SaveAsPdf);
        }

        public void ExportRangeAsCsv(string filePath, DataTable dataTable, ExcelRangeInfo rangeInfo)
        {
            // Separator of the current culture's list, for example "," under en-US.
            string separator = System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator;
            switch (rangeInfo.Type)
            {
                case ExcelRangeType.Table:
                    // Tables get a header line of column names. Ranges and pivot tables get data
                    // rows only.
                    WriteDataTableToCsv(filePath, dataTable, true, separator);
                    break;
                case ExcelRangeType.Range:
                case ExcelRangeType.PivotTable:
                    WriteDataTableToCsv(filePath, dataTable, false, separator);
                    break;
                default:
                    // Any other range type throws.
                    throw new ArgumentException("rangeInfo");
            }
        }

        public void ExportSheetAsCsv(string filePath, string sheetName)
        {
            // The sheet is selected before the lambda reads CurrentWorksheet, so that sheet is the
            // one copied.
            _app.SetSheet(sheetName, false);
            ExcelContextHelper.Execute(() =>
            {
                Worksheet currentSheet = _app.CurrentWorksheet;
                var app = _app.ExcelApp.ComObj;
                // Each COM object is released when its using block ends, in reverse order of
                // acquisition.
                using (app.Workbooks.DisposeWithReleaseComObject(out var workbooks))
                using (workbooks.Add().DisposeWithReleaseComObject(out var tempWorkbook))
                using (tempWorkbook.WebOptions.DisposeWithReleaseComObject(out var webOptions))
                using (app.DefaultWebOptions.DisposeWithReleaseComObject(out var defaultWebOptions))
                using (tempWorkbook.Worksheets.DisposeWithReleaseComObject(out var worksheets))
                using ((worksheets.Add() as Worksheet).DisposeWithReleaseComObject(out Worksheet tempSheet))
                {
                    // These settings are captured so the finally block can put them back, even if
                    // the copy or save throws.
                    var originalDisplayAlerts = app.DisplayAlerts;
                    var originalWebOptionsEncoding = defaultWebOptions.Encoding;
                    var originalWebOptionsActiveWorkbookEncoding = webOptions.Encoding;
                    try
                    {
                        // Alerts are suppressed so that prompts such as overwrite or CSV-format
                        // warnings do not block the save.
                        app.DisplayAlerts = false;
                        defaultWebOptions.Encoding = MsoEncoding.msoEncodingUTF8;
                        webOptions.Encoding = MsoEncoding.msoEncodingUTF8;
                        // The copy is placed before the blank sheet in the temporary workbook.
                        currentSheet.Copy(tempSheet);
                        tempWorkbook.SaveAs(filePath, XlFileFormat.xlCSV);
                    }
                    finally
                    {
                        app.DisplayAlerts = originalDisplayAlerts;
                        defaultWebOptions.Encoding = originalWebOptionsEncoding;
                        webOptions.Encoding = originalWebOptionsActiveWorkbookEncoding;
                        try
                        {
                            // The temporary workbook is closed without saving, and any failure
                            // while closing is discarded.
                            tempWorkbook.Close(false);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }, ExcelContext.SaveAsCsv);
        }

        public void SaveAs(string filePath, ExcelSaveAsType fileType)
        {
            ExcelContextHelper.Execute(() =>
            {
                var xlFileFormat = fileType.GetXlFileFormat();
                var originalDisplayAlerts = _app.ExcelApp.ComObj.DisplayAlerts;
                try
                {
                    // Overwrite prompts are suppressed, and the finally block restores the setting
                    // even when SaveAs throws.
                    _app.ExcelApp.ComObj.DisplayAlerts = false;
                    _app.CurrentWorkbook.SaveAs(filePath, xlFileFormat);
                }
                finally
                {
                    _app.ExcelApp.ComObj.DisplayAlerts = originalDisplayAlerts;
                }
            }, ExcelContext.Save);
        }

        private static void WriteDataTableToCsv(string filePath, DataTable table, bool includeDataTableColumns, string separator)
        {
            // StreamWriter overwrites any existing file. The explicit Delimiter overrides the
            // separator that CsvHelper would take from CurrentUICulture.
            using (var writer = new System.IO.StreamWriter(filePath))
            using (var csvWriter = new CsvWriter(writer, System.Globalization.CultureInfo.CurrentUICulture))
            {
                csvWriter.Configuration.Delimiter = separator;
                if (includeDataTableColumns)
                {
                    foreach (DataColumn column in table.Columns)
                    {
                        csvWriter.WriteField(column.ColumnName);
                    }
                    csvWriter.NextRecord();
                }

                foreach (DataRow row in table.Rows)
                {
                    foreach (DataColumn column in table.Columns)
                    {
                        // Each cell is written through ToString, so a DBNull value becomes an
                        // empty field.
                        csvWriter.WriteField(row[column].ToString());
                    }

                    csvWriter.NextRecord();
                }
            }
        }
    }

    internal class SortOperations : ISortOperations
    {
        private readonly ExtendedWorkbookApplication _app;

        public SortOperations(ExtendedWorkbookApplication app)
        {
            _app = app;
        }

        public void SortRange(RangeWrapper range, SortXDescriptor descriptor, bool shouldSkipFirstRow = false)
        {
            // Worksheet, Sort and SortFields are fetched through XlObject and released at the end
            // of the block.
            using (_app.XlObject(() => range.Range.Worksheet, out var worksheet)) 
            using (_app.XlObject(() => worksheet.Sort, out var sort))
            using (_app.XlObject(() => sort.SortFields, out var sortFields))
            {
                // Clearing first stops keys from earlier sorts on this sheet from being kept.
                sortFields.Clear();
                
                // Fields are added in list order, so the first SortColumns entry is the primary
                // key.
                foreach (var sortColumn in descriptor.SortColumns)
                {
                    XlSortOrder xlSortOrder = sortColumn.SortOrder == OrderType.Ascending ? XlSortOrder.xlAscending : XlSortOrder.xlDescending;

                    ExcelContextHelper.Execute(() =>
                    {
                        // The key is the cell in the range's first row at ColumnIndex, counted
                        // from 1 within the range. The constructor leaves ColumnIndex at 0, so it
                        // must be set before this call.
                        sortFields.Add(Key: range.Range.Cells[1, sortColumn.ColumnIndex],
                                        SortOn: XlSortOn.xlSortOnValues,
                                        Order: xlSortOrder,
                                        DataOption: XlSortDataOption.xlSortNormal);
                    }, ExcelContext.Range);
                }
                // To skip the header, the range runs from row 2, column 1 to the last cell. A 10×3
                // range sorts its rows 2 to 10.
                if (shouldSkipFirstRow)
                {
                    using (_app.XlObject(() => range.Range.Cells[2, 1], out var from))
                    using (_app.XlObject(() => range.Range.Cells[range.Range.Rows.Count, range.Range.Columns.Count], out var to))
                    {
                        sort.SetRange(worksheet.Range[from, to]);
                    }
                }
                else
                {
                    sort.SetRange(range.Range);
                }
                
                sort.Apply();
            }

            // The workbook is autosaved after the sort has been applied.
            _app.AutoSaveWorkbook();
        }
    }

    public class SortXColumnModel
    {
        public string ColumnName { get; }
        public OrderType SortOrder { get; }
        /// <summary>
        /// Settable because the constructor does not assign it, and SortRange uses it as the column
        /// offset of the sort key.
        /// </summary>
        public int ColumnIndex { get; set; }

        public SortXColumnModel(string columnName, OrderType sortOrder)
        {
            ColumnName = columnName;
            SortOrder = sortOrder;
        }
    }

    public class SortXDescriptor
    {
        public List<SortXColumnModel> SortColumns { get; } = new List<SortXColumnModel>();
    }
}
