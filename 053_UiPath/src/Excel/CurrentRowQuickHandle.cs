/*
 * Walks a worksheet range, table or pivot-table data area one row at a time as an enumerator,
 * exposing the current row as cell values readable by column name, column letter or relative
 * position, and convertible to a one-row DataTable. Range metadata is resolved lazily from the
 * workbook on first use, and a requested header row is consumed in the constructor, so iteration
 * starts on the first data row. Each MoveNext advances a relative row index, drops the cached row,
 * and lets a processor chosen from the empty-row behavior decide whether to skip the row, stop, or
 * yield it. Reads and writes inside the range go through the cached row's ExcelValue objects,
 * while positions outside it address absolute cells built from the metadata's start row and
 * column.
 */
using UiPath.Excel.Activities.QuickHandle;
using UiPath.Excel.Activities.Properties;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using UiPath.Excel.Helpers;

namespace UiPath.Excel
{
    [TypeConverter(typeof(CurrentRowQuickHandleTypeConverter))]
    public sealed class CurrentRowQuickHandle : WorkbookQuickHandlePart, ICurrentRowQuickHandle, IWellDefinedReadWriteRangeRef, IWellDefinedReadRangeRef, IReadRangeRef, IReadWriteRangeRef, IEnumerator<ExcelValue[]>, IEnumerator, IDisposable, IInternalRangeRef
    {
        /// <summary>
        /// Count of rows yielded so far by MoveNext: it is 1 on the first data row, 0 before any,
        /// and GetCurrentIndex returns it.
        /// </summary>
        private int _publicRowIndex;
        /// <summary>
        /// Zero-based row offset from the metadata's RowStart; -1 means before the first row, and a
        /// consumed header row leaves it at 0.
        /// </summary>
        private int _relativeRowIndex;
        /// <summary>
        /// Column names from the table or the header row; null when the range has neither, in which
        /// case string lookups are treated as column letters.
        /// </summary>
        private readonly string[] _columns;
        /// <summary>
        /// Cells of the row at _relativeRowIndex, built on first access to Current and cleared
        /// whenever the index moves.
        /// </summary>
        private ExcelValue[] _currentRowCache;

        private readonly Lazy<CurrentRowByNumberIndexer> _lazyCurrentRowByNumberIndexer;
        private readonly Lazy<CurrentRowByNameIndexer> _lazyCurrentRowByNameIndexer;
        private readonly Lazy<ExcelMetadata> _lazySrcMetadataResolver;

        /// <summary>
        /// Decides for each row whether to skip it, stop, or yield it, according to the empty-row
        /// behavior passed to the constructor.
        /// </summary>
        private readonly RowsProcessor _rowProcessor;
        public ExcelRangeType RangeType { get; }
        /// <summary>
        /// Without column names the key is read as a letter with range bounds ignored, so with
        /// ColumnStart 2 (B) the key "D" maps to relative index 2 and "A" to -1, which reads a cell
        /// outside the range. With names, the lookup is an exact, case-sensitive match.
        /// </summary>
        public ExcelValue this[string column]
        {
            get
            {
                if (_columns == null)
                {
                    var columnRelativeIndex = CalculateRelativeColumnIndexFromLetter(column, true);
                    return GetValueByRelativeColIndex(columnRelativeIndex);
                }

                var index = Array.IndexOf(_columns, column);
                if (index >= 0)
                    return GetValueByRelativeColIndex(index);
                
                throw new ArgumentException(string.Format(UiPath_Excel_Activities.CurrentRow_ColumnDoesNotExist, column));
            }
            set
            {
                if (_columns == null)
                {
                    var columnRelativeIndex = CalculateRelativeColumnIndexFromLetter(column, true);
                    SetValueByRelativeColIndex(columnRelativeIndex, value);
                    return;
                }

                var index = Array.IndexOf(_columns, column);
                if (index >= 0)
                {
                    SetValueByRelativeColIndex(index, value);
                    return;
                }
                
                throw new ArgumentException(string.Format(UiPath_Excel_Activities.CurrentRowColumnIndexOutsideRange, column, SrcExcelMetadata.Address));
            }
        }

        public ICurrentRowByNumberIndexer ByIndex => _lazyCurrentRowByNumberIndexer.Value;

        public ICurrentRowByNameIndexer ByField => _lazyCurrentRowByNameIndexer.Value;

        /// <summary>
        /// The getter always returns a new empty table. Assigning writes the table at the current
        /// row's address and passes whether its columns carry the default names Column1, Column2
        /// and so on; a null table throws ArgumentNullException from that check.
        /// </summary>
        public DataTable DataTableOutValue
        {
            get => new DataTable();
            set => ((Workbook)Parent.GetWorkbook()).WriteRange(Address, value, value.HasDefaultColumnNames());
        }

        internal IExtendedWorkbook SrcWorkbook { get; }
        internal ExcelMetadata SrcExcelMetadata => _lazySrcMetadataResolver.Value;

        internal CurrentRowQuickHandle(IReadRangeRef rangeRef, EmptyRowBehavior emptyRowBehavior, bool firstRowAreHeaders = false) : base(rangeRef.AsInternal().Parent)
        {
            if (rangeRef == null)
                throw new ArgumentNullException(nameof(rangeRef));

            _rowProcessor = GetProcessor(emptyRowBehavior);

            RangeType = ExcelRangeType.Row;
            // -1 places the enumerator before the first row, because MoveNext advances before the
            // row is read.
            _relativeRowIndex = -1;
            SrcWorkbook = Parent.GetWorkbook();

            // This must run before the column lookup: for pivot tables it clears
            // firstRowAreHeaders through the ref parameter, and GetColumnsFromRange reads the
            // resolver it assigns.
            _lazySrcMetadataResolver = GetLazySrcMetadataResolver(rangeRef, ref firstRowAreHeaders);
            // When headers are read, this also advances the row index to 0, so the header row is
            // never yielded.
            var columns = GetColumnsFromRange(rangeRef, firstRowAreHeaders, out var hasColumns);
            _columns = hasColumns ? columns : null;

            _publicRowIndex = 0;
            _lazyCurrentRowByNumberIndexer = new Lazy<CurrentRowByNumberIndexer>(() =>
            {
                return new CurrentRowByNumberIndexer(this);
            });
            _lazyCurrentRowByNameIndexer = new Lazy<CurrentRowByNameIndexer>(() =>
            {
                return new CurrentRowByNameIndexer(this);
            });
        }

        void IDisposable.Dispose()
        {
        }

        bool IEnumerator.MoveNext()
        {
            // With no metadata for the source range there is nothing to iterate.
            if (SrcExcelMetadata == null)
                return false;
            
            // The loop steps past skipped rows and ends at the last row; with 4 rows and a header
            // consumed at index 0, it visits indexes 1 to 3.
            while (_relativeRowIndex < SrcExcelMetadata.NumberOfRows - 1)
            {
                MoveCurrentRowToNextIndex();
                _currentRowCache = null;
                
                // Wrapped in Lazy, so the workbook emptiness query runs only if the processor asks
                // for it, and at most once per row.
                var isCurrentRowEmpty = new Lazy<bool>(IsCurrentRowEmpty);
                if (!_rowProcessor.ShouldSkipCurrentRow(isCurrentRowEmpty))
                {
                    // A row that is not skipped can still end the iteration when the processor
                    // says so; otherwise it becomes the current row and the public count grows by
                    // one.
                    if (_rowProcessor.IteratorShouldStop(isCurrentRowEmpty))
                        return false;
                    _publicRowIndex++;
                    return true;
                }
            }

            return false;
        }

        void IEnumerator.Reset()
        {
            _currentRowCache = null;
            _relativeRowIndex = -1;
            _publicRowIndex = 0;
        }

        /// <summary>
        /// Built once per row and reused until MoveNext or Reset clears it; GetCurrentRow throws
        /// when no row is current.
        /// </summary>
        public ExcelValue[] Current => _currentRowCache ??= GetCurrentRow();

        object IEnumerator.Current => Current;

        public string Worksheet => SrcExcelMetadata.Worksheet;
        public string Address => GetCurrentRowAbsoluteAddress();
        public string FirstCell => GetCurrentRowFirstCellAddress();
        public string FullRangeName => Worksheet + "!" + Address;
        IQuickHandleParent IInternalRangeRef.Parent => Parent;
        public int RowCount => 1;

        int IReadRangeRef.GetNumberOfColumns()
        {
            return SrcExcelMetadata.NumberOfColumns;
        }

        IEnumerable<string> IReadRangeRef.GetTableOrRangeColumns(bool extendUsedRange)
        {
            return _columns ?? Array.Empty<string>().AsEnumerable();
        }

        bool IInternalRangeRef.IsAttachedToExcel() => true;

        public DataTable ToDataTable() => ConvertToDataTable();

        public DataTable ToRawDataTable() => ConvertToDataTable(true);

        /// <summary>
        /// Reads the current row through the parent workbook handle, passing the known column
        /// names. When names exist, the result must have exactly that many columns, or an
        /// ApplicationException is thrown. The table is named after the row address.
        /// </summary>
        public DataTable ReadAsDataTable(
            bool hasHeaders,
            bool allowDuplicateHeaderNames,
            bool visibleOnly,
            bool extendSingleCellRanges,
            ReadFormattingOptions? readFormattingOptions)
        {
            if (Address == null)
                throw new NotSupportedException();

            var returnValue = ((IWorkbookQuickHandleInternal)Parent).CustomReadRangeToDataTable(
                Address,
                Worksheet,
                _columns,
                readFormattingOptions,
                hasHeaders,
                visibleOnly,
                extendSingleCellRanges,
                allowDuplicateHeaderNames);

            if (_columns != null && returnValue.Columns.Count != _columns.Count())
                throw new ApplicationException(UiPath_Excel_Activities.TableOnDataColumnsMismatch);

            returnValue.TableName = Address;
            return returnValue;
        }

        internal int GetCurrentIndex()
        {
            return _publicRowIndex;
        }

        /// <summary>
        /// Positions inside the range return the cached cell. Others get a fresh ExcelValue for the
        /// absolute cell: with ColumnStart 3 (C) and row 6, index -1 gives B6, while index -3 gives
        /// column 0 and throws.
        /// </summary>
        internal ExcelValue GetValueByRelativeColIndex(int relativeColIndex)
        {
            // Without a source worksheet, the cached row array is indexed directly, so a position
            // outside it throws from the array.
            if (SrcExcelMetadata?.Worksheet == null)
                return Current[relativeColIndex];

            if (relativeColIndex < Current.Length && relativeColIndex >= 0)
                return Current[relativeColIndex];

            var columnIndex = SrcExcelMetadata.ColumnStart + relativeColIndex;
            if (columnIndex < 1)
                throw new IndexOutOfRangeException();

            var columnLetter = ExcelUtilities.ConvertColumnIndexToColumnLetter(columnIndex);
            var rowIndex = SrcExcelMetadata.RowStart + _relativeRowIndex;

            return new ExcelValue(Parent, new CellAddress(SrcExcelMetadata.Worksheet, $"{columnLetter}{rowIndex}"));
        }

        /// <summary>
        /// Mirrors the read path. Without a source worksheet the array element is replaced; inside
        /// the range the cached cell persists the value; outside it, the value's string form is
        /// written to the absolute cell. A null SrcWorkbook turns the outside write into a silent
        /// no-op.
        /// </summary>
        internal void SetValueByRelativeColIndex(int relativeColIndex, ExcelValue value)
        {
            var srcWorksheet = SrcExcelMetadata?.Worksheet;
            if (string.IsNullOrEmpty(srcWorksheet))
            {
                Current[relativeColIndex] = value;
                return;
            }

            if (relativeColIndex < Current.Length && relativeColIndex >= 0)
            {
                // A null cached cell is skipped without writing anything.
                Current[relativeColIndex]?.SetOriginalValueAndPersist(value);
                return;
            }

            if (SrcWorkbook == null) 
                return;
            
            // A null value is written as a null string.
            var cellValue = value?.ToString();
            var columnIndex = SrcExcelMetadata.ColumnStart + relativeColIndex;
            if (columnIndex < 1)
                throw new IndexOutOfRangeException();
            var columnLetter = ExcelUtilities.ConvertColumnIndexToColumnLetter(columnIndex);
            var rowIndex = SrcExcelMetadata.RowStart + _relativeRowIndex;

            var cellAddress = $"{columnLetter}{rowIndex}";
            SrcWorkbook.MetadataOperations.WriteCellWithOffset(SrcExcelMetadata.Worksheet, cellAddress, cellValue, 0, false);
        }

        /// <summary>
        /// The implicit conversion gives the same one-row table as ToDataTable, with display
        /// strings.
        /// </summary>
        public static implicit operator DataTable(CurrentRowQuickHandle currentRow) => currentRow.ToDataTable();

        /// <summary>
        /// Each processor is given this handle; values outside the four listed behaviors throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        private RowsProcessor GetProcessor(EmptyRowBehavior emptyRowBehavior)
        {
            return emptyRowBehavior switch
            {
                EmptyRowBehavior.StopAfterThreeConsecutiveEmptyRows => new StopAfterThreeConsecutiveEmptyProcessor(this),
                EmptyRowBehavior.Stop => new StopAtEmptyProcessor(this),
                EmptyRowBehavior.Skip => new SkipEmptyProcessor(this),
                EmptyRowBehavior.Process => new ProcessAllProcessor(this),
                _ => throw new ArgumentOutOfRangeException(nameof(emptyRowBehavior), emptyRowBehavior, "Row behavior not supported")
            };
        }

        /// <summary>
        /// The address is wrapped lazily as well, so neither the range address nor the pivot data
        /// area is queried until metadata is first needed.
        /// </summary>
        private Lazy<ExcelMetadata> GetLazySrcMetadataResolver(IReadRangeRef rangeRef, ref bool firstRowAreHeaders)
        {
            var iterationAddressRange = GetLazyIterationAddress(rangeRef, ref firstRowAreHeaders);
            
            return new Lazy<ExcelMetadata>(() =>
            {
                return SrcWorkbook.MetadataOperations.GetExcelMetadataForRange(iterationAddressRange.Value, rangeRef.Worksheet, true, true);
            });
        }

        /// <summary>
        /// Non-pivot ranges iterate their own address. Pivot tables iterate their data area instead
        /// and force firstRowAreHeaders to false. A pivot-typed range that is not an IPivotTableRef
        /// falls back to its address and keeps the flag.
        /// </summary>
        private Lazy<string> GetLazyIterationAddress(IReadRangeRef rangeRef, ref bool firstRowAreHeaders)
        {
            var iterationAddressRange = new Lazy<string>(() => rangeRef.Address);
            if (rangeRef.AsInternal().RangeType != ExcelRangeType.PivotTable) 
                return iterationAddressRange;
            
            {
                if (rangeRef is not IPivotTableRef pivotTable)
                    return iterationAddressRange;
                
                firstRowAreHeaders = false;
                iterationAddressRange = new Lazy<string>(() => Parent.GetWorkbook().PivotTableOperations.GetDataAreaAddress(pivotTable.TableName, pivotTable.Worksheet));
            }

            return iterationAddressRange;
        }
        
        /// <summary>
        /// Builds one ExcelValue per column of the range for the current row: with RowStart 5,
        /// ColumnStart 2, three columns and relative row 1, the cells are B6, C6 and D6. Throws
        /// before the first row or past the last one.
        /// </summary>
        private ExcelValue[] GetCurrentRow()
        {
            if (_relativeRowIndex < 0 || _relativeRowIndex >= SrcExcelMetadata.NumberOfRows)
                throw new IndexOutOfRangeException($"RelativeRowIndex {_relativeRowIndex} outside the range: 0 to {SrcExcelMetadata.NumberOfRows}");

            var resultRowValues = new ExcelValue[SrcExcelMetadata.NumberOfColumns];
            for (var i = 0; i < SrcExcelMetadata.NumberOfColumns; i++)
            {
                var colLetter = ExcelUtilities.ConvertColumnIndexToColumnLetter(SrcExcelMetadata.ColumnStart + i);
                var rowIndex = SrcExcelMetadata.RowStart + _relativeRowIndex;
                resultRowValues[i] = new ExcelValue(Parent, new CellAddress(SrcExcelMetadata.Worksheet, $"{colLetter}{rowIndex}"));
            }

            return resultRowValues;
        }

        /// <summary>
        /// Converts a letter to an absolute column, then to an offset from ColumnStart: "E" with
        /// ColumnStart 3 gives 2. Unless bounds are ignored, offsets outside 0 to NumberOfColumns -
        /// 1 throw.
        /// </summary>
        private int CalculateRelativeColumnIndexFromLetter(string columnLetter, bool ignoreRangeBounds = false)
        {
            var columnIndex = ExcelUtilities.ConvertColumnLetterToColumnIndex(columnLetter);

            // no range specified; cell just carries the column relative index
            if (SrcExcelMetadata == null)
                return columnIndex;

            var relativeColumnIndex = columnIndex - SrcExcelMetadata.ColumnStart;

            // some activities mandate ignoring the range when accessing a column
            if (ignoreRangeBounds)
                return relativeColumnIndex;

            if (relativeColumnIndex >= SrcExcelMetadata.NumberOfColumns || relativeColumnIndex < 0)
                throw new ArgumentException(string.Format(UiPath_Excel_Activities.CurrentRowColumnIndexOutsideRange, columnLetter, SrcExcelMetadata.Address));

            return relativeColumnIndex;
        }

        /// <summary>
        /// Uses the metadata's visible row ranges when present, treating both ends as inclusive and
        /// a row outside all of them as hidden. Otherwise it asks the workbook about the whole
        /// sheet row, for example "7:7".
        /// </summary>
        internal bool IsCurrentRowVisible()
        {
            EnsureSourceSheetIsOriginal();

            var cellRowPosition = SrcExcelMetadata.RowStart + _relativeRowIndex;            
            if (SrcExcelMetadata.VisibleRowIds?.Any() == true)
            {
                foreach (var absoluteRowRangeAddress in SrcExcelMetadata.VisibleRowIds)
                    if (cellRowPosition >= absoluteRowRangeAddress.Start && cellRowPosition <= absoluteRowRangeAddress.End)
                        return true;

                return false;
            }

            var cellRowAddress = $"{cellRowPosition}:{cellRowPosition}";
            return SrcWorkbook.RangeOperations.IsRangeRowVisible(SrcExcelMetadata.Worksheet, cellRowAddress);
        }

        /// <summary>
        /// The check runs on Address, which carries no sheet name, after the source sheet is made
        /// current.
        /// </summary>
        internal bool IsCurrentRowEmpty()
        {
            EnsureSourceSheetIsOriginal();
            return SrcWorkbook.RangeOperations.IsRangeEmpty(Address);
        }

        /// <summary>
        /// Switches the workbook's current sheet to the source sheet when another sheet is active;
        /// both row checks call this first.
        /// </summary>
        private void EnsureSourceSheetIsOriginal()
        {
            if (Parent.GetWorkbook().CurrentWorksheetName != SrcExcelMetadata.Worksheet)
                ((Workbook)Parent!.GetWorkbook()).SetSheet(SrcExcelMetadata.Worksheet, true);
        }

        /// <summary>
        /// Table columns take priority over a header row. With headers, the row index moves to 0
        /// and the first row's original values become the names, or an empty array if the range has
        /// no rows; a null cell gives a null name. Otherwise hasColumns is false and the caller
        /// stores null.
        /// </summary>
        private string[] GetColumnsFromRange(IReadRangeRef rangeRef, bool firstRowAreHeaders, out bool hasColumns)
        {
            hasColumns = true;
            
            if (rangeRef is ITableRef tableRef && tableRef.Columns != null)
                return tableRef.Columns.ToArray();
            
            if (firstRowAreHeaders)
            {
                MoveCurrentRowToNextIndex();

                return _lazySrcMetadataResolver.Value.NumberOfRows == 0
                    ? Array.Empty<string>()
                    : Current?.Select(cell => cell?.OriginalValue?.ToString()).ToArray();
            }

            hasColumns = false;
            return Array.Empty<string>();
        }

        /// <summary>
        /// Covers every column of the range on the current row: RowStart 5, relative row 1,
        /// ColumnStart 2 and 3 columns give B6:D6.
        /// </summary>
        private string GetCurrentRowAbsoluteAddress()
        {
            var currentAbsoluteRow = SrcExcelMetadata.RowStart + _relativeRowIndex;
            var minColumnLetter = ExcelUtilities.ConvertColumnIndexToColumnLetter(SrcExcelMetadata.ColumnStart);
            var maxColumnLetter = ExcelUtilities.ConvertColumnIndexToColumnLetter(SrcExcelMetadata.ColumnStart + SrcExcelMetadata.NumberOfColumns - 1);

            return $"{minColumnLetter}{currentAbsoluteRow}:{maxColumnLetter}{currentAbsoluteRow}";
        }

        private string GetCurrentRowFirstCellAddress()
        {
            var currentAbsoluteRow = SrcExcelMetadata.RowStart + _relativeRowIndex;
            var minColumnLetter = ExcelUtilities.ConvertColumnIndexToColumnLetter(SrcExcelMetadata.ColumnStart);

            return $"{minColumnLetter}{currentAbsoluteRow}";
        }

        /// <summary>
        /// Columns take the known names, or null names, which DataTable replaces with Column1,
        /// Column2 and so on, matching HasDefaultColumnNames. Raw mode keeps original values in
        /// object columns; otherwise each cell's ToString fills string columns. The attached
        /// metadata describes only this row, including its current visibility.
        /// </summary>
        private DataTable ConvertToDataTable(bool useRawValues = false)
        {
            var dataTable = new DataTable { TableName = FullRangeName };
            if (_columns != null)
                foreach (var columnName in _columns)
                    dataTable.Columns.Add(columnName, useRawValues ? typeof(object) : typeof(string));
            else
                for (var i = 0; i < SrcExcelMetadata.NumberOfColumns; i++)
                    dataTable.Columns.Add(null, useRawValues ? typeof(object) : typeof(string));

            dataTable.Rows.Add(Current.Select(v => useRawValues ? v?.OriginalValue : v?.ToString()).ToArray());
            var excelMetadata = new ExcelMetadata()
            {
                Address = Address,
                Worksheet = Worksheet,
                ColumnEnd = SrcExcelMetadata.ColumnStart + SrcExcelMetadata.NumberOfColumns - 1,
                ColumnStart = SrcExcelMetadata.ColumnStart,
                IsVisible = IsCurrentRowVisible(),
                IsWholeRange = SrcExcelMetadata.IsWholeRange,
                NumberOfColumns = SrcExcelMetadata.NumberOfColumns,
                NumberOfRows = 1,
                RowStart = SrcExcelMetadata.RowStart + _relativeRowIndex,
                RowEnd = SrcExcelMetadata.RowStart + _relativeRowIndex
            };
            // Stores the metadata and parent in the table's extended properties, where
            // GetExcelMetadata and GetParent read them back.
            dataTable.SetExcelProperties(excelMetadata, Parent);
            return dataTable;
        }

        private void MoveCurrentRowToNextIndex() => _relativeRowIndex++;
    }
}
