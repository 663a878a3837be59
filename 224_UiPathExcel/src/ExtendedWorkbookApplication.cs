/*
 * Extends the base workbook wrapper with sheet, range, format, clipboard, window and macro
 * operations, each driven through Excel Interop COM calls. Most methods resolve a sheet or range,
 * wrap each COM object in a using block that releases it, perform one change, and then call
 * AutoSaveWorkbook. The auto-save hook overridden here either saves now or records a pending
 * request that SetAutoSaveEnabledState flushes once auto-save is turned back on. The operation
 * groups, such as filtering, sorting and pivot tables, are created on first access and then
 * reused. Several methods also depend on CurrentWorksheet, and CreateRange changes it through
 * SetSheet.
 */
#region

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.Office.Interop.Excel;
using UiPath.CSV;
using UiPath.Excel.Contract;
using UiPath.Excel.Helpers;
using UiPath.Excel.Helpers.ComApp;
using UiPath.Excel.Properties;
using Range = Microsoft.Office.Interop.Excel.Range;

#endregion

namespace UiPath.Excel
{
    /// <summary>
    /// Adds to the base workbook a shared application window, clipboard access and a deferrable
    /// auto-save. Callers reach the finer-grained work through the lazily built operation objects
    /// below.
    /// </summary>
    public class ExtendedWorkbookApplication :
        WorkbookApplication, IExtendedWorkbook
    {
        /// <summary>
        /// Win32 ShowWindow command used by KeyboardPaste to show a window that is in the normal
        /// state.
        /// </summary>
        private const int SwShow = 5;
        /// <summary>
        /// ShowWindow command used by MinimizeWindow.
        /// </summary>
        private const int SwMinimize = 6;
        /// <summary>
        /// ShowWindow command used by KeyboardPaste to bring a minimized workbook window back
        /// before sending keystrokes.
        /// </summary>
        private const int SwRestore = 9;
        /// <summary>
        /// Keyboard scan code sent first in the synthesized Ctrl+V sequence.
        /// </summary>
        private const ushort CtrlKeyScanCode = 29;
        /// <summary>
        /// Keyboard scan code sent second in the Ctrl+V sequence, so Ctrl is already held when V
        /// arrives.
        /// </summary>
        private const ushort VKeyScanCode = 47;

        /// <summary>
        /// Backing fields for the lazily created operation groups. Each one stays null until its
        /// property is first read, and is then cached for the life of this instance.
        /// </summary>
        private UiPath.Excel.Contract.IWorkbookMetadataOperations _metadataOperations;
        private UiPath.Excel.Contract.IWorksheetMetadataOperations _worksheetOperations;
        private IWorbookColumnOperations _columnOperations;
        private IPivotTableOperations _pivotTableOperations;
        private UiPath.Excel.Contract.IFilterOperations _filterOperations;
        private UiPath.Excel.Contract.ISortOperations _sortOperations;
        /// <summary>
        /// Starts true, so saves happen right away until SetAutoSaveEnabledState(false) is called.
        /// </summary>
        private bool _isAutoSaveEnabled = true;
        /// <summary>
        /// Set when a save was requested while auto-save was off. SetAutoSaveEnabledState(true)
        /// then performs that one deferred save and clears the flag.
        /// </summary>
        private bool _wasSaveRequested;
        private IRowOperations _rowOperations;
        private ISaveOperations _saveOperations;
        private IClearOperations _clearOperations;
        private IAutoFitOperations _autoFitOperations;
        private IChartOperations _chartOperations;
        private IFindReplaceOperations _findReplaceOperations;
        private IRangeOperations _rangeOperations;
        /// <summary>
        /// Each read builds a new ExcelActionExecutor bound to this instance. The operation groups
        /// that take an executor therefore each get their own.
        /// </summary>
        private ExcelActionExecutor _executor => new ExcelActionExecutor(this);

        /// <summary>
        /// Wraps an already running Excel application wrapper and, optionally, a workbook already
        /// opened in it.
        /// </summary>
        internal ExtendedWorkbookApplication(ExcelComAppWrapper excelApp, bool autoSave = true,
            Microsoft.Office.Interop.Excel.Workbook workbook = null)
            : base(excelApp, autoSave, workbook)
        {
        }

        /// <summary>
        /// Opens or creates the workbook at workbookPath through the shared single-application
        /// manager, with macros fully enabled. passwords, visibility, read-only and createNew go
        /// straight to the base constructor.
        /// </summary>
        public ExtendedWorkbookApplication(string workbookPath, string password = null, bool visible = true,
            bool autoSave = true, bool createNew = true, string editPassword = null, bool readOnly = false)
            : base(workbookPath, password, visible, autoSave, createNew, editPassword, readOnly, MacroSetting.EnableAll,
                ExcelSingleComAppManager.Instance, ComAppOptions.None)
        {
        }

        /// <summary>
        /// Null when no current worksheet is set, instead of throwing.
        /// </summary>
        public string CurrentWorksheetName => CurrentWorksheet?.Name;

        /// <summary>
        /// Lazily created with this workbook and a fresh executor. Later reads return the same
        /// instance.
        /// </summary>
        public IWorkbookMetadataOperations MetadataOperations =>
            _metadataOperations ?? (_metadataOperations = new WorkbookMetadataOperations(this, _executor));
        
        public IWorksheetMetadataOperations WorksheetOperations =>
            _worksheetOperations ?? (_worksheetOperations = new WorksheetMetadataOperations(this));

        public IWorbookColumnOperations ColumnOperations => _columnOperations ?? (_columnOperations =
            new WorkbookColumnOperations(this));
        
        public IRowOperations RowOperations => _rowOperations ?? (_rowOperations = new RowOperations(this));

        public IPivotTableOperations PivotTableOperations =>
            _pivotTableOperations ?? (_pivotTableOperations = new PivotTableOperations(this));

        /// <summary>
        /// Unlike most groups, filtering is built only from the executor and not from this workbook
        /// directly.
        /// </summary>
        public IFilterOperations FilterOperations => _filterOperations ?? (_filterOperations =
            new FilterOperations(_executor));

        public ISortOperations SortOperations => _sortOperations ?? (_sortOperations = new SortOperations(this));

        public ISaveOperations SaveOperations => _saveOperations ?? (_saveOperations = new SaveOperations(this));

        public IClearOperations ClearOperations => _clearOperations ?? (_clearOperations = new ClearOperations(this));

        public IAutoFitOperations AutoFitOperations => _autoFitOperations ?? (_autoFitOperations =
            new AutoFitOperations(this));

        public IChartOperations ChartOperations => _chartOperations ?? (_chartOperations =
            new ChartOperations(this));

        public IFindReplaceOperations FindReplaceOperations => _findReplaceOperations ?? (_findReplaceOperations =
            new FindReplaceOperations(this));

        /// <summary>
        /// Lazily created. Like MetadataOperations, it receives both this workbook and a fresh
        /// executor.
        /// </summary>
        public IRangeOperations RangeOperations => _rangeOperations ?? (_rangeOperations =
            new RangeOperations(this, _executor));

        /// <summary>
        /// When Excel follows the system separators, the current thread's culture is reported
        /// instead of Excel's own setting. Excel's custom separator is used only when that option
        /// is off.
        /// </summary>
        public string DecimalSeparator => ExcelApp.ComObj.UseSystemSeparators
            ? Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator
            : ExcelApp.ComObj.DecimalSeparator;

        /// <summary>
        /// Same rule as DecimalSeparator, but for the digit grouping character.
        /// </summary>
        public string ThousandsSeparator => ExcelApp.ComObj.UseSystemSeparators
            ? Thread.CurrentThread.CurrentCulture.NumberFormat.NumberGroupSeparator
            : ExcelApp.ComObj.ThousandsSeparator;

        /// <summary>
        /// Cache for ListSeparator. Null means it has not been computed yet.
        /// </summary>
        private string _listSeparator;

        /// <summary>
        /// Computed once on first read and cached. RetrieveActualUsedListSeparator falls back to a
        /// default, so it does not return null and the cache sticks.
        /// </summary>
        public string ListSeparator
        {
            get
            {
                if (_listSeparator == null)
                {
                    _listSeparator = RetrieveActualUsedListSeparator();
                }
                return _listSeparator;
            }
        }

        /// <summary>
        /// Refreshes every data connection and blocks until the refresh finishes. It does this by
        /// turning background querying off on each OLE DB connection around RefreshAll.
        /// </summary>
        public void RefreshDataConnections()
        {
            // The original BackgroundQuery flags are queued in the order connections are visited.
            // The second pass dequeues them in that same order, so each connection gets its own
            // value back.
            var initialValues = new Queue<bool>();
            ForEachOleDbConnection(c =>
            {
                initialValues.Enqueue(c.BackgroundQuery);
                // With background querying off, RefreshAll runs synchronously, so the save below
                // sees the refreshed data.
                c.BackgroundQuery = false;
            });

            CurrentWorkbook.RefreshAll();

            ForEachOleDbConnection(c => c.BackgroundQuery = initialValues.Dequeue());

            AutoSaveWorkbook();
        }

        /// <summary>
        /// Returns the address of the active cell in Excel's default absolute form, for example
        /// "$B$3". If Excel has no active cell, it raises an ExcelException.
        /// </summary>
        public string GetSelectedCell()
        {
            using (XlRange(() => ExcelApp.ComObj.ActiveCell, out var selectedRange))
            {
                if (selectedRange == null)
                {
                    throw new ExcelException(UiPath_Excel.GetSelectedCellException);
                }
                var address = selectedRange.get_Address();
                return address;
            }
        }

        /// <summary>
        /// Returns null when the active sheet is not a Worksheet, for example a chart sheet,
        /// because the "as" cast yields null. COM failures are rewrapped as ExcelException.
        /// </summary>
        public string GetSelectedSheet()
        {
            try
            {
                using (this.XlObject(() => CurrentWorkbook.ActiveSheet as Worksheet, out var sheet))
                {
                    return sheet?.Name;
                }
            }
            catch (COMException exception)
            {
                throw new ExcelException(UiPath_Excel.SelectedSheetException, exception);
            }
        }

        public string FullName => CurrentWorkbook.FullName;

        /// <summary>
        /// Window handle of this workbook's own window, found through the helper from the
        /// application and workbook, narrowed to an int.
        /// </summary>
        public int WorkbookHwnd => ExcelInteropHelpers.GetWorkbookHwnd(ExcelApp.ComObj, CurrentWorkbook).ToInt32();

        /// <summary>
        /// Process id of the Excel instance. GetWindowThreadProcessId is called on the
        /// application's main window handle.
        /// </summary>
        public int Pid
        {
            get
            {
                NativeMethods.GetWindowThreadProcessId(ExcelApp.ComObj.Hwnd, out var pid);
                return pid;
            }
        }

        /// <summary>
        /// Acts on the workbook window found by WorkbookHwnd, not on the application's main window.
        /// </summary>
        public void MinimizeWindow() => NativeMethods.ShowWindow((IntPtr) WorkbookHwnd, SwMinimize);

        public void MaximizeWindow() => NativeMethods.ShowWindow((IntPtr) WorkbookHwnd, NativeMethods.SW_SHOWMAXIMIZED);

        /// <summary>
        /// Turning auto-save back on performs a save only if one was requested while it was off.
        /// Turning it off only stops later saves until it is re-enabled.
        /// </summary>
        public void SetAutoSaveEnabledState(bool enabled)
        {
            _isAutoSaveEnabled = enabled;

            if (enabled && _wasSaveRequested)
            {
                // The flag is cleared before saving, so a save that throws, for example on a
                // read-only workbook, is not retried on the next enable.
                _wasSaveRequested = false;
                SaveWorkbookInternal();
            }
        }

        /// <summary>
        /// Side effect: SetSheet makes srcSheet the current worksheet before the range is resolved,
        /// and it stays current afterwards. Errors are reported through ExcelContextHelper with the
        /// range address as context.
        /// </summary>
        public RangeWrapper CreateRange(string srcSheet, string srcRange)
        {
            return ExcelContextHelper.Execute(() =>
                {
                    SetSheet(srcSheet, false);
                    return new RangeWrapper(CurrentWorksheet.Range[srcRange]);
                },
                ExcelContext.RangeWithAddress, srcRange);
        }

        /// <summary>
        /// Only stores the workbook and range description in the builder. No range is resolved
        /// here.
        /// </summary>
        public RangeWrapperBuilder CreateRangeBuilder(ExcelRangeInfo source)
        {
            return new RangeWrapperBuilder(CurrentWorkbook, source);
        }

        /// <summary>
        /// Resolves the table and then its column. Both are released by the using blocks after the
        /// delete and auto-save run under the Table error context.
        /// </summary>
        public override void DeleteColumn(string tableName, string columnName)
        {
            using (this.XlObject(() => GetTable(tableName), out var table))
            using (this.XlObject(() => GetColumn(columnName, table), out var column))
            {
                Execute(() =>
                {
                    column.Delete();
                    AutoSaveWorkbook();
                }, ExcelContext.Table);
            }
        }

        /// <summary>
        /// Always works on the same column index. After each insert the existing column shifts
        /// right, and after each delete the next column shifts left into that position. For
        /// example, position 3 with noColumns 2 and add=true inserts two blank columns at C and D,
        /// and the old column C ends up at E. A single auto-save runs after all repetitions.
        /// </summary>
        public override void AddRemoveColumns(int position, int noColumns, bool add)
        {
            while (noColumns-- > 0)
            {
                using (XlRange(() => CurrentWorksheet.Columns[position], out var range))
                {
                    // The cast to Action lets the conditional choose between two lambdas. Insert
                    // and delete get different error contexts.
                    Execute(add ? (Action) (() => range.Insert()) : (() => range.Delete()), add ? ExcelContext.InsertColumn : ExcelContext.RemoveColumn);
                }
            }

            AutoSaveWorkbook();
        }

        /// <summary>
        /// Copies the range to the clipboard. An ExcelException is raised both when Copy returns
        /// false and when it throws a COM error.
        /// </summary>
        public void CopyRange(RangeWrapper range)
        {
            var source = range.Range;
            if (!InternalCopyRange(source))
            {
                throw new ExcelException(string.Format(UiPath_Excel.CopyRangeException,
                    source?.get_Address()?.RemoveAbsoluteReference()));
            }
        }

        /// <summary>
        /// rawPaste selects a plain Worksheet.Paste of whatever the clipboard holds, which ignores
        /// options. Otherwise PasteSpecial applies the Excel paste type mapped from options. A
        /// false result from the paste raises an ExcelException.
        /// </summary>
        public void PasteFromCliboard(RangeWrapper range, CopyPasteRangeOptions options, bool rawPaste)
        {
            var destination = range.Range;
            var pasteOptions = options.GetExcelFormat();
            if (!InternalPasteFromCliboard(destination, pasteOptions, rawPaste))
            {
                throw new ExcelException(
                    string.Format(UiPath_Excel.PasteRangeException, destination?.get_Address()?.RemoveAbsoluteReference()));
            }

            AutoSaveWorkbook();
        }

        /// <summary>
        /// Pastes by simulating Ctrl+V keystrokes, so the order of steps matters. The workbook
        /// window is shown or restored, brought to the foreground and activated, and the target is
        /// selected. Only then are the keys sent, because SendInput delivers them to whichever
        /// window has focus.
        /// </summary>
        public void KeyboardPaste(RangeWrapper range)
        {
            using (this.XlObject(() => ExcelApp.ComObj.Windows, out var windows))
            using (this.XlObject(() => windows[CurrentWorkbook.Name], out var window))
            {
                var hWindow = ExcelInteropHelpers.GetWindowHwnd(window);

                // Maximized windows are left as they are. Only normal and minimized states need a
                // ShowWindow call before focusing.
                switch (window.WindowState)
                {
                    case XlWindowState.xlNormal:
                        NativeMethods.ShowWindow(hWindow, SwShow);
                        break;

                    case XlWindowState.xlMinimized:
                        NativeMethods.ShowWindow(hWindow, SwRestore);
                        break;
                }

                NativeMethods.SetForegroundWindow(hWindow);

                // Activation goes through MarshalHelpers.Retry with arguments 3 and 50, because
                // Activate can fail transiently while the window is still coming to the front.
                MarshalHelpers.Retry(() => window.Activate(), 3, 50);
            }

            range.Range.Select();

            var inputs = ExcelInteropHelpers.GetKeyboarInput(new ushort[] {CtrlKeyScanCode, VKeyScanCode});
            // The last argument is the size of one Input structure, which SendInput needs to read
            // the array correctly.
            NativeMethods.SendInput((uint) inputs.Length, inputs, Marshal.SizeOf(typeof(NativeMethods.Input)));
        }

        /// <summary>
        /// Copies the source range to the clipboard and pastes it into destRange on destSheet with
        /// the mapped paste type. transpose swaps rows and columns in the pasted result.
        /// </summary>
        public void CopyPasteRange(RangeWrapper range, string destSheet, string destRange, bool transpose,
            CopyPasteRangeOptions options)
        {
            var source = range.Range;
            XlPasteType pasteOptions = options.GetExcelFormat();
            InternalCopyPasteRange(source, destSheet, destRange, transpose, pasteOptions);
            AutoSaveWorkbook();
        }

        /// <summary>
        /// For a range inside a table, the table's column names are returned. Otherwise the first
        /// row's cell values are returned as text, with empty cells giving an empty string. For
        /// example, a plain range B2:D5 where B2="Id", C2 is empty and D2=5 gives "Id", "", "5".
        /// </summary>
        public IEnumerable<string> GetRangeHeaders(RangeWrapper range)
        {
            var resultHeaders = new List<string>();
            var table = range.ListObject;

            if (table != null)
            {
                using (table.ListColumns.DisposeWithReleaseComObject(out var columns))
                {
                    for (var i = 1; i <= columns.Count; i++)
                    {
                        using (columns[i].DisposeWithReleaseComObject(out var columnHeaderRange))
                        {
                            resultHeaders.Add(columnHeaderRange.Name);
                        }
                    }
                }

                // The early return keeps table headers from being mixed with first-row cell
                // values.
                return resultHeaders;
            }

            var sourceRange = range.Range;

            for (var i = 1; i <= sourceRange.Columns.Count; i++)
            {
                using (this.XlObject(() => sourceRange.Cells[1, i] as Range, out var headerRange))
                {
                    var headerName = headerRange.Value2;
                    resultHeaders.Add(headerName == null ? string.Empty : headerName.ToString());
                }
            }

            return resultHeaders;
        }

        /// <summary>
        /// rowIndex counts from 1 within the chosen range. With extendUsedRange the whole address
        /// is read. Otherwise only its overlap with the sheet's used range is read, so rows and
        /// columns outside the used area are dropped.
        /// </summary>
        public IEnumerable<string> ReadRangeRow(string sheetName, string address, int rowIndex,
            bool extendUsedRange = true)
        {
            return GetRowValues(sheetName, rowIndex, sheet =>
            {
                if (extendUsedRange)
                {
                    return sheet.Range[address, Type.Missing];
                }

                using (XlRange(() => sheet.Range[address, Type.Missing], out var addressRange))
                using (XlRange(() => sheet.UsedRange, out var usedRange))
                {
                    // Intersect returns the overlap of the address and the used range. The
                    // intermediate ranges are released by the using blocks after the result is
                    // computed.
                    return ExcelApp.ComObj.Intersect(addressRange, usedRange);
                }
            });
        }

        /// <summary>
        /// Reads a row of the whole used range. extendUsedRange chooses the helper-extended used
        /// range instead of Excel's UsedRange.
        /// </summary>
        public IEnumerable<string> ReadRangeRow(string sheetName, int rowIndex, bool extendUsedRange = true)
        {
            return GetRowValues(sheetName, rowIndex,
                sheet => extendUsedRange ? sheet.GetUsedRangeExtendedTopLeft().Rows : sheet.UsedRange.Rows);
        }

        /// <summary>
        /// Splits the source range's text into columns starting at destinationRange. The separator
        /// must also implement ITextToColumnsSeparatorInternal, otherwise the cast throws
        /// InvalidCastException.
        /// </summary>
        public void TextToColumns(string sheet, string sourceRange, string destinationRange,
            ITextToColumnsSeparator separator)
        {
            var xSourceSheet = GetSheetByNameOrThrow(sheet);
            using (xSourceSheet.DisposeWithReleaseComObject())
            using (XlRange(() => (Range) xSourceSheet.Range[sourceRange, Type.Missing], out var srcRange, sourceRange))
            using (XlRange(() => (Range) xSourceSheet.Range[destinationRange, Type.Missing], out var destRange,
                destinationRange))
            {
                // Excel's alert setting is saved and restored in finally, so prompts during the
                // split are suppressed without changing the user's setting even when the split
                // throws.
                var initialAlert = ExcelApp.ComObj.DisplayAlerts;
                try
                {
                    ExcelApp.ComObj.DisplayAlerts = false;
                    ((ITextToColumnsSeparatorInternal) separator).SplitTextToColumns(srcRange, destRange);
                }
                finally
                {
                    ExcelApp.ComObj.DisplayAlerts = initialAlert;
                }
            }

            AutoSaveWorkbook();
        }

        /// <summary>
        /// useLocal selects NumberFormatLocal, which reads format codes in the user's locale, for
        /// example "#.##0,00" under a German locale. NumberFormat expects the invariant codes, for
        /// example "#,##0.00".
        /// </summary>
        public void SetFormat(string sheetName, string rangeAddress, string format, bool useLocal)
        {
            var sheet = GetSheetByNameOrThrow(sheetName);
            using (sheet.DisposeWithReleaseComObject())
            using (XlRange(() => (Range) sheet.Range[rangeAddress, Type.Missing], out var xRange, rangeAddress))
            {
                if (useLocal)
                {
                    xRange.NumberFormatLocal = format;
                }
                else
                {
                    xRange.NumberFormat = format;
                }
            }

            AutoSaveWorkbook();
        }

        /// <summary>
        /// Applies the number format, and then the alignment and font options when each is
        /// non-null. Options left null leave those properties untouched. The value round trip at
        /// the end makes Excel re-display the cells in the new format.
        /// </summary>
        public void SetFormatAndStyle(string sheetName, string rangeAddress, string format, bool useLocal,
            AlignmentOptions alignmentOptions, FontOptions fontOptions)
        {
            var sheet = GetSheetByNameOrThrow(sheetName);
            using (sheet.DisposeWithReleaseComObject())
            using (XlRange(() => (Range) sheet.Range[rangeAddress, Type.Missing], out var xRange, rangeAddress))
            {
                if (useLocal)
                {
                    xRange.NumberFormatLocal = format;
                }
                else
                {
                    xRange.NumberFormat = format;
                }

                if (alignmentOptions != null)
                {
                    // The helper maps translate the public enum values into Interop constants.
                    // Each property is set on the whole range.
                    xRange.HorizontalAlignment = ExcelRangeFormatHelper
                        .ExcelRangeHorizontalAlignmentToInteropMap[alignmentOptions.HorizontalAlignment];
                    xRange.VerticalAlignment =
                        ExcelRangeFormatHelper.ExcelRangeVerticalAlignmentToInteropMap[
                            alignmentOptions.VerticalAlignment];
                    xRange.WrapText = alignmentOptions.WrapText;
                }

                if (fontOptions != null)
                {
                    xRange.Font.Name = fontOptions.FontFamilyName;
                    xRange.Font.Size = fontOptions.Size;
                    xRange.Font.FontStyle = ExcelRangeFormatHelper.ExcelRangeFontStyleToStringMap[fontOptions.Style];
                    xRange.Font.Underline =
                        ExcelRangeFormatHelper.ExcelRangeUnderlineToInteropMap[fontOptions.UnderlineStyle];
                    // Colors are converted to OLE color integers, which is what the Interop Color
                    // properties take.
                    xRange.Font.Color = fontOptions.ColorToOleColor();

                    // A transparent fill is not a color Excel can store. Instead, the interior
                    // pattern is cleared and its tint values reset, which removes any fill.
                    if (fontOptions.FillColor == Color.Transparent)
                    {
                        xRange.Interior.Pattern = Constants.xlNone;
                        xRange.Interior.TintAndShade = 0;
                        xRange.Interior.PatternTintAndShade = 0;
                    }
                    else
                    {
                        xRange.Interior.Color = fontOptions.FillColorToOleColor();
                    }
                }

                // Best effort: any failure inside TryForceValueRefresh is swallowed, so the format
                // change still stands and auto-save still runs.
                TryForceValueRefresh(xRange);
            }

            AutoSaveWorkbook();
        }

        /// <summary>
        /// Reads the range's current alignment back through the reverse Interop-to-enum maps.
        /// </summary>
        public AlignmentOptions GetRangeAlignmentOptions(string sheetName, string rangeAddress)
        {
            var sheet = GetSheetByNameOrThrow(sheetName);
            using (sheet.DisposeWithReleaseComObject())
            using (XlRange(() => (Range) sheet.Range[rangeAddress, Type.Missing], out var xRange, rangeAddress))
            {
                return new AlignmentOptions
                {
                    HorizontalAlignment =
                        ExcelRangeFormatHelper.InteropToExcelRangeHorizontalAlignmentMap[
                            (XlHAlign) xRange.HorizontalAlignment],
                    VerticalAlignment = ExcelRangeFormatHelper.InteropToExcelRangeVerticalAlignmentMap[
                        (XlVAlign) xRange.VerticalAlignment],
                    WrapText = xRange.WrapText,
                };
            }
        }

        /// <summary>
        /// Reads the font back. FromOle turns Excel's OLE color integers into Color values for both
        /// the text color and the interior fill.
        /// </summary>
        public FontOptions GetRangeFontOptions(string sheetName, string rangeAddress)
        {
            var sheet = GetSheetByNameOrThrow(sheetName);
            using (sheet.DisposeWithReleaseComObject())
            using (XlRange(() => (Range) sheet.Range[rangeAddress, Type.Missing], out var xRange, rangeAddress))
            {
                return new FontOptions
                {
                    FontFamilyName = xRange.Font.Name,
                    Size = xRange.Font.Size,
                    Style = ExcelRangeFormatHelper.StringToExcelRangeFontStyleMap[xRange.Font.FontStyle],
                    UnderlineStyle =
                        ExcelRangeFormatHelper.InteropToExcelRangeUnderlineMap[(XlUnderlineStyle) xRange.Font.Underline],
                    Color = ColorTranslator.FromOle((int) xRange.Font.Color),
                    FillColor = ColorTranslator.FromOle((int) xRange.Interior.Color),
                };
            }
        }

        /// <summary>
        /// Runs InsertInternal under the Sheet error context. position is zero-based, and -1 means
        /// no position.
        /// </summary>
        public void InsertSheet(string sheetName, string insertBefore = null, string insertAfter = null,
            int position = -1)
        {
            ExcelContextHelper.Execute(
                () => InsertInternal(sheetName, insertBefore, insertAfter, position),
                ExcelContext.Sheet);
        }

        /// <summary>
        /// Runs CopyInternal under the Sheet error context, with the same placement rules as
        /// InsertSheet.
        /// </summary>
        public void CopySheet(string sourceSheetName, string destinationSheetName, string insertBefore = null,
            string insertAfter = null, int position = -1)
        {
            ExcelContextHelper.Execute(
                () => CopyInternal(sourceSheetName, destinationSheetName, insertBefore, insertAfter, position),
                ExcelContext.Sheet);
        }

        /// <summary>
        /// Renames by the old name. A missing sheet or a rejected new name surfaces as an error
        /// under the Sheet context.
        /// </summary>
        public void RenameSheet(string oldName, string newName)
        {
            ExcelContextHelper.Execute(() =>
                {
                    using (this.XlObject(() => CurrentWorkbook.Worksheets[oldName], out var sheet))
                    {
                        sheet.Name = newName;
                    }

                    AutoSaveWorkbook();
                },
                ExcelContext.Sheet);
        }

        /// <summary>
        /// Deletes a sheet without Excel's confirmation prompt. If the sheet is the one held as
        /// CurrentWorksheet, CloseSheet is called first, before the sheet object is removed.
        /// </summary>
        public void DeleteSheet(string sheetName)
        {
            ExcelContextHelper.Execute(() =>
                {
                    if (CurrentWorksheetName == sheetName)
                    {
                        CloseSheet();
                    }

                    using (this.XlObject(() => CurrentWorkbook.Worksheets[sheetName], out var sheet))
                    {
                        // The alert setting is restored in finally, so a failed delete leaves it
                        // as it was.
                        var displayAlerts = ExcelApp.ComObj.DisplayAlerts;
                        try
                        {
                            ExcelApp.ComObj.DisplayAlerts = false;
                            sheet.Delete();
                        }
                        finally
                        {
                            ExcelApp.ComObj.DisplayAlerts = displayAlerts;
                        }
                    }

                    AutoSaveWorkbook();
                },
                ExcelContext.Sheet);
        }

        /// <summary>
        /// Protects a sheet with an optional password, and each additional-permission flag is
        /// passed to Protect as its own argument. A sheet whose contents, drawing objects or
        /// scenarios are already protected is rejected with an ExcelException instead of being
        /// re-protected.
        /// </summary>
        public void ProtectSheet(string sheetName, string password, ProtectSheetAdditionalPermissions additionalPermissions)
        {
            ExcelContextHelper.Execute(() =>
                {
                    using (this.XlObject(() => CurrentWorkbook.Worksheets[sheetName], out var sheet))
                    {
                        var displayAlerts = ExcelApp.ComObj.DisplayAlerts;
                        try
                        {
                            // The protection check runs inside the try, but alerts are only turned
                            // off after it, so the finally restores an unchanged value in the
                            // rejection case.
                            var contentsProtected = sheet.ProtectContents
                                                    || sheet.ProtectDrawingObjects
                                                    || sheet.ProtectScenarios;

                            if (contentsProtected)
                            {
                                throw new ExcelException(
                                    string.Format(UiPath_Excel.Exception_SheetIsAlreadyProtected, sheetName));
                            }

                            ExcelApp.ComObj.DisplayAlerts = false;
                            // Contents and UserInterfaceOnly are passed as Missing, so Excel uses
                            // its own defaults for them. Every other argument comes from a HasFlag
                            // test on additionalPermissions.
                            sheet.Protect(
                                Password: password,
                                DrawingObjects: additionalPermissions.HasFlag(ProtectSheetAdditionalPermissions.DrawingObjects),
                                Contents: Type.Missing,
                                Scenarios: additionalPermissions.HasFlag(ProtectSheetAdditionalPermissions.Scenarios),
                                UserInterfaceOnly: Type.Missing,
                                AllowFormattingCells: additionalPermissions.HasFlag(ProtectSheetAdditionalPermissions.AllowFormattingCells),
                                AllowFormattingColumns: additionalPermissions.HasFlag(ProtectSheetAdditionalPermissions.AllowFormattingColumns),
                                AllowFormattingRows: additionalPermissions.HasFlag(ProtectSheetAdditionalPermissions.AllowFormattingRows),
                                AllowInsertingColumns: additionalPermissions.HasFlag(ProtectSheetAdditionalPermissions.AllowInsertingColumns),
                                AllowInsertingRows: additionalPermissions.HasFlag(ProtectSheetAdditionalPermissions.AllowInsertingRows),
                                AllowInsertingHyperlinks: additionalPermissions.HasFlag(ProtectSheetAdditionalPermissions.AllowInsertingHyperlinks),
                                AllowDeletingColumns: additionalPermissions.HasFlag(ProtectSheetAdditionalPermissions.AllowDeletingColumns),
                                AllowDeletingRows: additionalPermissions.HasFlag(ProtectSheetAdditionalPermissions.AllowDeletingRows),
                                AllowSorting: additionalPermissions.HasFlag(ProtectSheetAdditionalPermissions.AllowSorting),
                                AllowFiltering: additionalPermissions.HasFlag(ProtectSheetAdditionalPermissions.AllowFiltering),
                                AllowUsingPivotTables: additionalPermissions.HasFlag(ProtectSheetAdditionalPermissions.AllowUsingPivotTables)
                            );
                        }
                        finally
                        {
                            ExcelApp.ComObj.DisplayAlerts = displayAlerts;
                        }
                    }

                    AutoSaveWorkbook();
                },
                ExcelContext.Sheet);
        }

        /// <summary>
        /// Unprotects with the given password while alerts are off. The alert setting is restored
        /// in finally whether or not the password is accepted.
        /// </summary>
        public void UnprotectSheet(string sheetName, string password)
        {
            ExcelContextHelper.Execute(() =>
                {
                    using (this.XlObject(() => CurrentWorkbook.Worksheets[sheetName], out var sheet))
                    {
                        var displayAlerts = ExcelApp.ComObj.DisplayAlerts;
                        try
                        {
                            ExcelApp.ComObj.DisplayAlerts = false;
                            sheet.Unprotect(password);
                        }
                        finally
                        {
                            ExcelApp.ComObj.DisplayAlerts = displayAlerts;
                        }
                    }

                    AutoSaveWorkbook();
                },
                ExcelContext.Sheet);
        }

        /// <summary>
        /// Fills the formulas or series from startRange downward. When startRange touches a table's
        /// data body, the fill covers as many rows as that table body. Otherwise it extends to the
        /// last row of the surrounding current region. The workbook is auto-saved on every path
        /// that does not throw.
        /// </summary>
        public void AutoFillDown(string startRange)
        {
            ExcelContextHelper.Execute(() =>
                {
                    using (this.XlObject(() => CurrentWorksheet.Range[startRange, Type.Missing], out var sourceRange))
                    {
                        // if the startRange intersects with a table we want to autofill the
                        // entire table
                        var tableRangeAddress = GetAddressOfTableThatIntersectsRange(startRange);
                        if (tableRangeAddress != null)
                        {
                            using (this.XlObject(
                                () => (Range) CurrentWorksheet.Range[tableRangeAddress, Type.Missing],
                                out var tableRange))
                            using (this.XlObject(() => tableRange.Rows, out var tableRows))
                            using (this.XlObject(() => sourceRange.Resize[tableRows.CountLarge],
                                out var targetRange))
                            {
                                sourceRange.AutoFill(targetRange);
                            }

                            AutoSaveWorkbook();
                            // Returns early so the current-region logic below does not run for
                            // table ranges.
                            return;
                        }

                        using (
                            this.XlObject(() => sourceRange.GetFirstCell(), out var sourceRangeFirstRow))
                        using (
                            this.XlObject(() => sourceRange.CurrentRegion, out var currentRegion))
                        using (
                            this.XlObject(() => currentRegion.GetLastCell(), out var currentRegionLastCell))
                        {
                            // The fill runs only when the region ends below the source's first
                            // row. For example, source B2 with current region A1:C10 resizes to
                            // 10-2+1 = 9 rows, giving B2:B10. A region ending at or above row 2
                            // fills nothing.
                            if (currentRegionLastCell.Row > sourceRangeFirstRow.Row)
                            {
                                using (this.XlObject(
                                    () => sourceRange.Resize[currentRegionLastCell.Row - sourceRangeFirstRow.Row + 1],
                                    out var targetRange))
                                {
                                    var sourceRef = sourceRange.get_Address();
                                    var targetRef = targetRange.get_Address();

                                    // When the computed target has the same address as the source,
                                    // for example a source of B2:B10 already reaching the region's
                                    // last row, there is nothing to fill and an ArgumentException
                                    // is raised.
                                    if (sourceRef == targetRef)
                                    {
                                        throw new ArgumentException(
                                            string.Format(UiPath_Excel.AutoFillException));
                                    }

                                    // Rejects a source taller than the target. For example, source
                                    // B2:B12 (11 cells) against a region ending at row 10 gives
                                    // target B2:B10 (9 cells).
                                    if (sourceRange.CountLarge > targetRange.CountLarge)
                                    {
                                        throw new ArgumentException(string.Format(
                                            UiPath_Excel
                                                .AutofillX_ComputedDestinationRange_SmallerThan_SourceRange_Exception,
                                            targetRef, sourceRef));
                                    }

                                    sourceRange.AutoFill(targetRange);
                                }
                            }
                        }
                    }

                    AutoSaveWorkbook();
                },
                ExcelContext.Sheet);
        }

        /// <summary>
        /// Treats tableName as a range reference and fills from its first row down through the
        /// whole range, then auto-saves.
        /// </summary>
        public void AutoFillDownTable(string tableName)
        {
            using (this.XlObject(() => (Range) CurrentWorksheet.Range[tableName, Type.Missing], out var targetRange))
            using (this.XlObject(() => targetRange.Rows[1], out var columnRow))
            {
                columnRow.Autofill(targetRange);
                AutoSaveWorkbook();
            }
        }

        /// <summary>
        /// Delegates to the COM extension that waits for Excel to be ready. The default timeout of
        /// 300000 ms is five minutes.
        /// </summary>
        public void ExecuteInReadyState(Action actionToExecuteWhenReady, long timeoutMilliseconds = 300000)
        {
            ExcelApp.ComObj.ExecuteInReadyState(actionToExecuteWhenReady, timeoutMilliseconds);
        }

        /// <summary>
        /// The argument count is checked against the allowed maximum before anything runs. A
        /// parameter-count mismatch raised by RunMacro is reported as the same wrong-parameters
        /// ExcelException.
        /// </summary>
        public object ExecuteMacro(string macroName, IList<object> arguments)
        {
            if (arguments.Count > ExcelConstants.MaxNumberOfMacroArguments)
            {
                throw new ExcelException(UiPath_Excel.ExecuteMacro_WrongNumberOfParameters);
            }

            return ExcelContextHelper.Execute(() =>
            {
                try
                {
                    return RunMacro(macroName, arguments);
                }
                catch (System.Reflection.TargetParameterCountException)
                {
                    throw new ExcelException(UiPath_Excel.ExecuteMacro_WrongNumberOfParameters);
                }
            }, ExcelContext.Macro);
        }

        /// <summary>
        /// Turning ScreenUpdating off and on again prompts Excel to repaint. Any failure is
        /// reported as false instead of thrown.
        /// </summary>
        public bool TryForceUiRefresh()
        {
            try
            {
                ExcelApp.ComObj.ScreenUpdating = false;
                ExcelApp.ComObj.ScreenUpdating = true;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Forces Excel to re-evaluate how cells display by reading the range's Value and writing
        /// it straight back. This is skipped when the visible cells split into two or more separate
        /// areas, since the round trip is only done for a single block.
        /// </summary>
        public void TryForceValueRefresh(Range range)
        {
            var areasCount = 1;

            using (this.XlObject(() => range.Cells, out var cells))
            {
                // A single cell always counts as one area, so the visible-cells lookup runs only
                // for larger ranges.
                if (cells.CountLarge > 1)
                {
                    using (this.XlObject(() => range.GetSpecialCellsOrNull(XlCellType.xlCellTypeVisible),
                        out var specialCells))
                    using (this.XlObject(() => specialCells.Areas, out var areas))
                    {
                        areasCount = areas.Count;
                    }
                }
            }

            if (areasCount < 2)
            {
                try
                {
                    // The inner finally turns screen updating back on even if the write-back
                    // fails. The outer catch then swallows the failure, so this method never
                    // throws from the round trip.
                    try
                    {
                        ExcelApp.ComObj.ScreenUpdating = false;
                        var value = range.Value;
                        range.Value = value;
                    }
                    finally
                    {
                        ExcelApp.ComObj.ScreenUpdating = true;
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Returns the raw Worksheet COM object, and the caller is responsible for releasing it. An
        /// unknown name makes Worksheets[...] throw a COMException, which is rewrapped as
        /// SheetDoesNotExist.
        /// </summary>
        internal Worksheet GetSheetByNameOrThrow(string sheetName)
        {
            try
            {
                return CurrentWorkbook.Worksheets[sheetName];
            }
            catch (COMException exception)
            {
                throw new ExcelException(UiPath_Excel.SheetDoesNotExist, exception);
            }
        }

        /// <summary>
        /// Replaces each OLE DB connection's source connection file with the value returned by the
        /// mapping function for its current value.
        /// </summary>
        internal void ForEachOleDbConnectionUpdateSourceFile(Func<string, string> getNewSourceFile)
        {
            ForEachOleDbConnection(c => { c.SourceConnectionFile = getNewSourceFile(c.SourceConnectionFile); });
        }

        internal void SetUserControl(bool userControl)
        {
            ExcelApp.ComObj.UserControl = userControl;
        }

        internal bool GetUserControl()
        {
            return ExcelApp.ComObj.UserControl;
        }

        /// <summary>
        /// A null or empty password becomes Type.Missing, so the COM call sees the optional
        /// argument as omitted instead of receiving an empty string.
        /// </summary>
        protected override object GetPasswordParameter(string password)
        {
            return string.IsNullOrEmpty(password) ? Type.Missing : password;
        }

        /// <summary>
        /// When auto-save is off, the request is only remembered. At most one deferred save
        /// results, however many changes were made.
        /// </summary>
        protected override void AutoSaveWorkbookInternal()
        {
            if (_isAutoSaveEnabled)
            {
                SaveWorkbookInternal();
            }
            else
            {
                _wasSaveRequested = true;
            }
        }

        /// <summary>
        /// Refuses to save a read-only workbook with NotSupportedException. Because auto-save goes
        /// through here, a change to a read-only workbook is applied first and the exception
        /// follows it.
        /// </summary>
        protected override void SaveWorkbookInternal()
        {
            if (CurrentWorkbook.ReadOnly)
            {
                throw new NotSupportedException(string.Format(UiPath_Excel.WriteExcelFile_ReadOnlyException,
                    CurrentWorkbook.FullName));
            }

            base.SaveWorkbookInternal();
        }

        /// <summary>
        /// Returns Copy's own success flag, so callers can treat false as a failure. COM errors
        /// become an ExcelException carrying the range address without '$' markers.
        /// </summary>
        private bool InternalCopyRange(Range range)
        {
            try
            {
                return range.Copy();
            }
            catch (COMException exception)
            {
                throw new ExcelException(
                    string.Format(UiPath_Excel.CopyRangeException,
                        range?.get_Address()?.RemoveAbsoluteReference()),
                    exception);
            }
        }

        /// <summary>
        /// Static because it only needs the range itself. Worksheet.Paste has no result, so that
        /// path reports success as true.
        /// </summary>
        private static bool InternalPasteFromCliboard(Range range, XlPasteType options, bool useWorksheetPaste)
        {
            try
            {
                if (useWorksheetPaste)
                {
                    range.Worksheet.Paste(range);
                    return true;
                }

                return range.PasteSpecial(Paste: options);
            }
            catch (COMException exception)
            {
                throw new ExcelException(
                    string.Format(UiPath_Excel.PasteRangeException, range?.get_Address()?.RemoveAbsoluteReference()),
                    exception);
            }
        }

        /// <summary>
        /// Copy and PasteSpecial must run back to back so the clipboard still holds the source. A
        /// false Copy or any COM error becomes a CopyPasteRangeException naming the source and
        /// destination addresses.
        /// </summary>
        private void InternalCopyPasteRange(Range range, string destinationSheetName, string destRange,
            bool transpose, XlPasteType options)
        {
            Worksheet destinationSheet;
            try
            {
                destinationSheet = GetSheetByNameOrThrow(destinationSheetName);
                using (destinationSheet.DisposeWithReleaseComObject())
                using (XlRange(() => destinationSheet.Range[destRange], out var destinationRange, destRange))
                {
                    if (range.Copy())
                    {
                        // The operation is set to none so values are placed instead of combined.
                        // SkipBlanks is left to Excel's default, and transpose is passed through.
                        destinationRange.PasteSpecial(options, XlPasteSpecialOperation.xlPasteSpecialOperationNone,
                            Type.Missing, transpose);
                    }
                    else
                    {
                        throw new ExcelException(
                            string.Format(UiPath_Excel.CopyPasteRangeException,
                                range.get_Address().RemoveAbsoluteReference(), destRange));
                    }
                }
            }
            catch (COMException exception)
            {
                throw new ExcelException(
                    string.Format(UiPath_Excel.CopyPasteRangeException,
                        range.get_Address().RemoveAbsoluteReference(), destRange),
                    exception);
            }
        }

        /// <summary>
        /// Builds the row's text values. getRangeFromSheet decides which range the 1-based rowIndex
        /// is counted within. A rowIndex larger than that range's row count raises
        /// ArgumentException before any cell is read.
        /// </summary>
        private IEnumerable<string> GetRowValues(string sheetName, int rowIndex, Func<Worksheet, Range> getRangeFromSheet)
        {
            var xSourceSheet = GetSheetByNameOrThrow(sheetName);
            using (XlRange(() => getRangeFromSheet(xSourceSheet), out var range))
            {
                if (range.Rows.Count < rowIndex)
                    throw new ArgumentException(string.Format(UiPath_Excel.InvalidRowIndexSpecified, rowIndex));

                var rowValues = new List<string>();
                using (this.XlObject(() => range.Rows[rowIndex, Type.Missing], out var row, ExcelContext.Row,
                    rowIndex.ToString()))
                {
                    ExcelContextHelper.Execute(() =>
                    {
                        using (this.XlObject<Range>(() => row.Cells, out var rowCells))
                        {
                            for (var i = 1; i <= rowCells.Count; i++)
                            {
                                using (this.XlObject<Range>(() => rowCells[i, Type.Missing], out var cell))
                                {
                                    // An empty cell contributes its column letter instead of a
                                    // value. The absolute address "$C$7" splits on '$' into "",
                                    // "C", "7", and element 1 is "C".
                                    if (cell.Value != null)
                                        rowValues.Add(cell.Value.ToString());
                                    else
                                        rowValues.Add(cell.get_Address()?.Split('$')[1]);
                                }
                            }
                        }
                    }, ExcelContext.RangeValue);

                    // The list is complete here because ExcelContextHelper.Execute has already run
                    // the lambda synchronously.
                    return rowValues;
                }
            }
        }

        /// <summary>
        /// Names the newly created sheet and makes it current. If Excel rejects the name, for
        /// example because it is already used, the new sheet is deleted so no unnamed extra sheet
        /// is left, and the COM error is rethrown.
        /// </summary>
        private void ChangeNewSheetNameAndSetCurrent(Worksheet newSheet, string sheetName)
        {
            try
            {
                newSheet.Name = sheetName;
                SetSheet(sheetName, false);
            }
            catch (COMException)
            {
                newSheet.Delete();
                throw;
            }
        }

        /// <summary>
        /// Adds a sheet at the requested place, or does nothing if a sheet with that name already
        /// exists, matched case-insensitively. Sheets are scanned in order. position (zero-based)
        /// or insertBefore is checked first at each sheet, then insertAfter or the last sheet's
        /// name. For example, with sheets A, B, C and position 1, the new sheet goes before B. With
        /// no placement given, the scan reaches C and appends after it.
        /// </summary>
        private void InsertInternal(string sheetName, string insertBefore, string insertAfter, int position)
        {
            // sheet already exists, just return
            if (SheetExists(sheetName, out var lastSheetName))
            {
                return;
            }

            using (this.XlObject(() => CurrentWorkbook.Worksheets, out var worksheets))
            {
                for (var i = 1; i <= worksheets.Count; i++)
                {
                    using (this.XlObject(() => (Worksheet) worksheets[i], out var worksheet))
                    {
                        // i is 1-based but position is 0-based, hence i - 1. The default position
                        // -1 never matches.
                        if (i - 1 == position || worksheet.Name.ToLowerInvariant().Equals(insertBefore?.ToLowerInvariant()))
                        {
                            using (this.XlObject(() => CurrentWorkbook.Sheets.Add(Before: worksheet), out var beforeSheet))
                            {
                                ChangeNewSheetNameAndSetCurrent(beforeSheet, sheetName);
                            }

                            AutoSaveWorkbook();
                            return;
                        }

                        // lastSheetName is the final sheet's name, so the loop inserts after the
                        // last sheet at the latest when nothing earlier matched.
                        if (worksheet.Name.ToLowerInvariant().Equals(insertAfter?.ToLowerInvariant()) || worksheet.Name.ToLowerInvariant().Equals(lastSheetName?.ToLowerInvariant()))
                        {
                            using (this.XlObject(() => CurrentWorkbook.Sheets.Add(After: worksheet), out var afterSheet))
                            {
                                ChangeNewSheetNameAndSetCurrent(afterSheet, sheetName);
                            }

                            AutoSaveWorkbook();
                            return;
                        }
                    }
                }

                // default behavior (when sheet is not specified) is insert before
                // so if we didn't find the sheet to place it before or after, use the default
                SetSheet(sheetName, true);
                AutoSaveWorkbook();
            }
        }

        // tries to find the specified sheet in Workbook
        // returns true if sheet exists
        // returns false if it doesn't exist but populates lastSheetName with the name of the last sheet in the Sheets enumerator
        private bool SheetExists(string sheetName, out string lastSheetName)
        {
            lastSheetName = null;
            using (this.XlObject(() => CurrentWorkbook.Worksheets, out var worksheets))
            {
                // ExcelInterop only lets you iterate the sheets using an index counter which starts at 1
                for (var i = 1; i <= worksheets.Count; i++)
                {
                    using (this.XlObject(() => (Worksheet) worksheets[i], out var worksheet))
                    {
                        if (worksheet.Name.ToLowerInvariant().Equals(sheetName.ToLowerInvariant()))
                        {
                            return true;
                        }
                        lastSheetName = worksheet.Name;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Copies the source sheet next to a target sheet chosen by the same position, insertBefore
        /// and insertAfter rules as InsertInternal. When nothing matches, the copy is placed after
        /// the last sheet. A source name that does not exist fails at worksheets[sourceSheetName].
        /// </summary>
        private void CopyInternal(string sourceSheetName, string destinationSheetName, string insertBefore = null,
            string insertAfter = null, int position = -1)
        {
            using (this.XlObject(() => CurrentWorkbook.Worksheets, out var worksheets))
            {
                // ExcelInterop only lets you iterate the sheets using an index counter which starts at 1
                for (var index = 1; index <= worksheets.Count; index++)
                {
                    using (this.XlObject(() => (Worksheet) worksheets[index], out var worksheet))
                    {
                        if (index - 1 == position || worksheet.Name.ToLowerInvariant().Equals(insertBefore?.ToLowerInvariant()))
                        {
                            using (this.XlObject(() => worksheets[sourceSheetName], out var obj))
                            {
                                obj.Copy(Before: worksheet);
                            }

                            // Worksheet.Copy with Before or After makes the new copy the active
                            // sheet, so ActiveSheet is the sheet to rename.
                            ChangeNewSheetNameAndSetCurrent(CurrentWorkbook.ActiveSheet, destinationSheetName);

                            AutoSaveWorkbook();
                            return;
                        }

                        // index >= Count makes the last sheet the fallback target, so every
                        // non-empty workbook returns from inside the loop.
                        if (worksheet.Name.ToLowerInvariant().Equals(insertAfter?.ToLowerInvariant()) || index >= worksheets.Count)
                        {
                            using (this.XlObject(() => worksheets[sourceSheetName], out var obj))
                            {
                                obj.Copy(After: worksheet);
                            }

                            ChangeNewSheetNameAndSetCurrent(CurrentWorkbook.ActiveSheet, destinationSheetName);

                            AutoSaveWorkbook();
                            return;
                        }
                    }
                }

                // Reached only when the loop runs no iterations, that is when Worksheets.Count is
                // zero.
                throw new InvalidOperationException("Worksheets.Count is inconsistent with the number of items its enumerator returns.");
            }
        }

        /// <summary>
        /// Returns the data-body address of the first table on the current worksheet whose data
        /// body overlaps the range, or null when none does. Header and total rows are not part of
        /// the data body, so touching only them does not count.
        /// </summary>
        private string GetAddressOfTableThatIntersectsRange(string range)
        {
            using (this.XlObject(() => CurrentWorksheet.Range[range, Type.Missing], out var sourceRange))
            using (this.XlObject(() => CurrentWorksheet.ListObjects, out var listObjects))
            {
                for (var i = 1; i <= listObjects.Count; i++)
                {
                    using (this.XlObject(() => listObjects[i], out var obj))
                    using (this.XlObject(() => obj.DataBodyRange, out var tableRange))
                    using (this.XlObject(() => ExcelApp.ComObj.Intersect(sourceRange, tableRange),
                        out var intersectionRange))
                    {
                        if (intersectionRange != null)
                        {
                            return tableRange.get_Address();
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Visits connections in index order and runs the action only on those of OLE DB type. An
        /// exception from any single connection is swallowed so the remaining connections are still
        /// visited.
        /// </summary>
        private void ForEachOleDbConnection(Action<OLEDBConnection> action)
        {
            using (CurrentWorkbook.Connections.DisposeWithReleaseComObject(out var connections))
            {
                for (var i = 1; i <= connections.Count; i++)
                {
                    using (CurrentWorkbook.Connections[i].DisposeWithReleaseComObject(out var connection))
                    {
                        try
                        {
                            if (connection.Type == XlConnectionType.xlConnectionTypeOLEDB)
                            {
                                using (connection.OLEDBConnection.DisposeWithReleaseComObject(out var oleDbConnection))
                                {
                                    action(oleDbConnection);
                                }
                            }
                        }
                        catch (Exception)
                        {
                            //unhandled case
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads Excel's International settings array. The string at index 5 is used when it
        /// differs from the value at index 3. Otherwise a string at index 16 is used. If neither
        /// applies, or reading the settings fails, the default from DelimitatorOptions.Comma is
        /// returned.
        /// </summary>
        private string RetrieveActualUsedListSeparator()
        {
            var actualSeparator = DelimitatorOptions.Comma.ToString();

            try
            {
                using (this.XlObject(
                    () => ExcelApp.ComObj.International[Type.Missing],
                    out var separatorObj))
                {
                    if (separatorObj is Array settingsArray)
                    {
                        using (this.XlObject(() => settingsArray.GetValue(5), out var actualSeparatorValue))
                        using (this.XlObject(() => settingsArray.GetValue(3), out var cultureNumberListSeparator))
                        using (this.XlObject(() => settingsArray.GetValue(16), out var cultureTextListSeparator))
                        {
                            if (actualSeparatorValue is string actualValue &&
                                actualValue != cultureNumberListSeparator as string)
                            {
                                actualSeparator = actualValue;
                            }
                            else if (cultureTextListSeparator is string cultureValue)
                            {
                                actualSeparator = cultureValue;
                            }
                        }
                    }
                }
            }
            catch
            {
                /* default value is in place */
            }

            return actualSeparator;
        }
    }
}
