/*
 * Represents one named worksheet of a parent handle, exposing range, cell, pivot and chart
 * indexers, lookups, and DataTable read and write. The sheet's range is every column from the
 * first one up to the last column recorded when the handle was created. Reads go through the
 * parent with the sheet name. Writes make this sheet current and start at the first cell.
 */
using System;
using System.Collections.Generic;
using UiPath.Excel.Activities;
using UiPath.Excel.Activities.API;
using UiPath.Excel.Contract;
using UiPath.Excel.Helpers;
namespace UiPath.Excel
{
    /// <summary>
    /// Provides a indexer for a excel sheet.
    /// It is used for activities.
    /// </summary>
    public class WorksheetQuickHandle : WorkbookQuickHandlePart, IInternalRangeRef, ISheetRef, IReadWriteRangeRef, IReadRangeRef
    {
        /// <summary>
        /// Each indexer is built on first use, with the parent and this sheet's name.
        /// </summary>
        private readonly Lazy<RangeIndexer> _lazyRangeIndexer;
        private readonly Lazy<CellIndexer> _lazyCellIndexer;
        private readonly Lazy<PivotIndexer> _lazyPivotIndexer;
        private readonly Lazy<ChartIndexer> _lazyChartIndexer;

        /// <summary>
        /// The column count passed in at creation. It is not refreshed if the sheet grows later.
        /// </summary>
        private readonly int _colums;

        private string LastColumn => ExcelUtilities.ConvertColumnIndexToColumnLetter(_colums);

        internal WorksheetQuickHandle(IQuickHandleParent parent, string sheetName, int columns) : base(parent)
        {
            Name = sheetName ?? throw new ArgumentNullException(nameof(sheetName));
            RangeType = ExcelRangeType.Sheet;
            _lazyCellIndexer = new Lazy<CellIndexer>(() => new CellIndexer(Parent, sheetName));
            _lazyRangeIndexer = new Lazy<RangeIndexer>(() => new RangeIndexer(Parent, sheetName));
            _lazyPivotIndexer = new Lazy<PivotIndexer>(() => new PivotIndexer(Parent, sheetName));
            _lazyChartIndexer = new Lazy<ChartIndexer>(() => new ChartIndexer(Parent, sheetName));
            _colums = columns;
        }

        #region IWorksheetQuickHandle

        public ExcelRangeType RangeType { get; }

        public string Name { get; }

        public IRangeIndexer Range => _lazyRangeIndexer.Value;

        public ICellIndexer Cell => _lazyCellIndexer.Value;

        public IPivotIndexer PivotTable => _lazyPivotIndexer.Value;

        public IChartIndexer Chart => _lazyChartIndexer.Value;

        public int GetNumberOfColumns()
            => _colums;

        /// <summary>
        /// Reads the sheet's first row as the column names, extending the used range by default.
        /// </summary>
        public IEnumerable<string> GetTableOrRangeColumns(bool extendUsedRange = true)
            => Parent.GetWorkbook().ReadRangeRow(Name, rowIndex: 1, extendUsedRange);

        #endregion
        #region Computed properties and functions

        public string Worksheet => Name;

        /// <summary>
        /// A whole-column address that runs from the first column to the letter computed from
        /// _colums.
        /// </summary>
        public string Address => $"{ExcelConstants.FirstColumnName}:{LastColumn}";

        public string FirstCell => $"{ExcelConstants.FirstColumnName}" +
            $"{ExcelConstants.FirstRowIndex}";

        public string FullRangeName => ExcelUtilities.GetRangeFullName(Address, Worksheet);

        /// <summary>
        /// The lookup range is qualified with this sheet's name before the call.
        /// </summary>
        public ExcelValue HLookup(object value, string range, int resultRowIndex, bool findExactMatch)
            => new(MetadataOps.HLookup(value, Name, ExcelUtilities.GetRangeFullName(range, Name), resultRowIndex, findExactMatch));

        public ExcelValue VLookup(object value, string range, int resultRowIndex, bool findExactMatch)
            => new(MetadataOps.VLookup(value, Name, ExcelUtilities.GetRangeFullName(range, Name), resultRowIndex, findExactMatch));
        #endregion
        #region IInternalRangeReference
        bool IInternalRangeRef.IsAttachedToExcel() => true;

        IQuickHandleParent IInternalRangeRef.Parent => Parent;

        System.Data.DataTable IInternalRangeRef.ToDataTable()
            => this;
        /// <summary>
        /// An empty range with raw values makes the parent read the sheet using default bounds.
        /// </summary>
        public System.Data.DataTable ToRawDataTable() =>
           Parent.ReadRangeToDataTable(string.Empty, worksheet: Name, headers: null, useRawValues: true);

        public System.Data.DataTable ReadAsDataTable(bool hasHeaders, bool allowDuplicateHeaderNames, bool visibleOnly, bool extendSingleCellRanges,  ReadFormattingOptions? readFormattingOptions)
        {
            if (Address == null)
                throw new System.NotSupportedException();

            // The parent must also implement IWorkbookQuickHandleInternal, or this cast throws.
            // The resulting table is renamed to the sheet name.
            var table = ((IWorkbookQuickHandleInternal)Parent).CustomReadRangeToDataTable(Address, Worksheet, null, readFormattingOptions, hasHeaders, visibleOnly, extendSingleCellRanges, allowDuplicateHeaderNames);
            table.TableName = Name ?? Address;
            return table;
        }

        #endregion
        #region Libraries based read/write methods
        /// <summary>
        /// Reads the sheet as text, with no headers.
        /// </summary>
        public static implicit operator System.Data.DataTable(WorksheetQuickHandle worksheetQuickHandle) =>
            worksheetQuickHandle.Parent.ReadRangeToDataTable(string.Empty, worksheet: worksheetQuickHandle.Name, headers: null, useRawValues: false);

        [Obsolete("Use DataTableOutValue instead")]
        public System.Data.DataTable DataTableValue
        {
            get => this;
            set
            {
                // Worksheet always equals Name, which the constructor never allows to be null, so
                // the sheet is always switched before writing.
                if (Worksheet != null)
                {
                    ((Workbook)Parent.GetWorkbook()).SetSheet(Worksheet);
                }
                ((Workbook)Parent.GetWorkbook()).WriteRange(FirstCell, value, false);
            }
        }
        public System.Data.DataTable DataTableOutValue
        {
            // The getter returns a new empty table and does not read the sheet.
            get => new System.Data.DataTable();
            set
            {
                if (Worksheet != null)
                {
                    ((Workbook)Parent.GetWorkbook()).SetSheet(Worksheet);
                }
                // Column names are written as a header row only when they differ from the default
                // generated names.
                var hasHeaders = !value.HasDefaultColumnNames();
                ((Workbook)Parent.GetWorkbook()).WriteRange(FirstCell, value, hasHeaders);
            }
        }

        /// <summary>
        /// Reads the whole sheet into a DataTable on every access.
        /// </summary>
        public int RowCount => ((System.Data.DataTable)this).Rows.Count;

        #endregion
    }
}
