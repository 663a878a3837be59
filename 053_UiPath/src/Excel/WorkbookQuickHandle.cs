/*
 * Manages one Excel workbook for scripted access to its sheets, tables, pivot tables and current
 * selection. The workbook object is created lazily by SafeGetWorkbook, using a factory built from
 * the active Excel process scope or supplied by the caller. A single lock guards the workbook
 * object and the closed flag. Once CloseWorkbook or Dispose has run, later access fails with
 * QuickHandleClosed. When the Global scope's Excel process has died, the factory and workbook are
 * rebuilt on the next access. The read helpers switch the current sheet, read a 2-D value array
 * and its metadata, and turn it into a DataTable that carries the sheet, the address and this
 * handle.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using UiPath.Excel.Activities;
using UiPath.Excel.Activities.API;
using UiPath.Excel.Activities.QuickHandle;
using UiPath.Excel.Contract;
using UiPath.Excel.Helpers;
using UiPath.Shared.Activities.Business;
using Resources = UiPath.Excel.Activities.Properties.UiPath_Excel_Activities;

namespace UiPath.Excel
{
    public sealed class WorkbookQuickHandle : IWorkbookQuickHandleInternal, IWorkbookQuickHandle, IDisposable, IQuickHandleParent, IRuntimeUiAutomationProvider
    {
        #region Members

        internal const bool PreserveValueFormat = true;

        internal const bool VisibleValuesOnly = true;

        internal const bool ExtendSingleCellRange = true;

        /// <summary>
        /// Set by Dispose and makes later Dispose calls do nothing.
        /// </summary>
        private bool _disposed;

        /// <summary>
        /// Once true, SafeGetWorkbook and CloseWorkbook throw QuickHandleClosed. InitializeWorkbook
        /// clears it again.
        /// </summary>
        private bool _closed;

        /// <summary>
        /// Created on first access by SafeGetWorkbook. It stays null until then, and again after
        /// CloseWorkbook or a process recreation.
        /// </summary>
        private IExtendedWorkbook _workbookApp;

        private IExtendedWorkbookFactory _workbookAppFactory;

        /// <summary>
        /// Serializes creating, closing, recreating and disposing of _workbookApp, together with
        /// changes to _closed.
        /// </summary>
        private readonly object _workbookAppLock = new object();

        /// <summary>
        /// Null when the handle was built from a factory. In that case the dead-process recovery is
        /// skipped.
        /// </summary>
        private ExcelProcessScope _scope;

        private IExcelProcess _excelProcess;

        private readonly WorkbookArguments _arguments;

        /// <summary>
        /// Defaults to the shared controller instance. The internal constructor replaces it with
        /// the controller it is given.
        /// </summary>
        internal Func<IExcelActivitiesController> GetController { get; } = () => ExcelActivitiesController.Instance;

        private readonly Lazy<WorksheetIndexer> _lazyWorksheetIndexer;

        private readonly Lazy<TableIndexer> _lazyTableIndexer;

        private readonly Lazy<IPivotTableRef> _lazyAllPivotTables;
        #endregion

        #region Constructors

        public WorkbookQuickHandle()
        {

            _lazyWorksheetIndexer = new Lazy<WorksheetIndexer>(() => new WorksheetIndexer(this));
            _lazyTableIndexer = new Lazy<TableIndexer>(() => new TableIndexer(this));
            // A reference that covers all pivot tables in the workbook, built the first time it is
            // used.
            _lazyAllPivotTables = new Lazy<IPivotTableRef>(() => new RangeValue(this, new ExcelTableMetadata
            {
                RangeType = ExcelRangeType.PivotTable,
                TableName = Resources.RefreshAllPivotTables
            }));
        }

        public WorkbookQuickHandle(
            string workbookPath,
            string password = null,
            bool visible = true,
            bool autoSave = true,
            bool createNew = true,
            string editPassword = null,
            bool readOnly = false,
            bool isWorkspace = false,
            int? formatting = null) : this()
        {
            // Formatting is turned into a ReadFormattingOptions value only when that enum defines
            // it. A value that is missing or not defined, such as 99, becomes null.
            var args = new WorkbookArguments()
            {
                Path = workbookPath,
                AutoSave = autoSave,
                CreateNew = createNew,
                EditPassword = editPassword,
                Password = password,
                ReadOnly = readOnly,
                IsWorkspace = isWorkspace,
                ReadFormatting = formatting.HasValue && Enum.IsDefined(typeof(ReadFormattingOptions), formatting) ? (ReadFormattingOptions?)formatting.Value : default
            };
            _arguments = args;
            // Binds to the active process scope, builds the factory from that scope's Excel
            // process, and registers this handle for cleanup with the scope.
            InitWithActiveScope();
        }

        internal WorkbookQuickHandle(WorkbookArguments arguments, IExcelActivitiesController controller) : this()
        {
            GetController = () => controller;
            _arguments = arguments;
            InitWithActiveScope();
        }

        public WorkbookQuickHandle(IExtendedWorkbookFactory workbookAppFactory) : this()
        {
            // No scope is attached on this path, so recreating a dead process never applies.
            _workbookAppFactory = workbookAppFactory ?? throw new ArgumentNullException(nameof(workbookAppFactory));
        }
        #endregion

        #region Public Methods

        public void InitializeWorkbook(IExtendedWorkbookFactory workbookAppFactory)
        {
            // Any open workbook is closed first, so the new factory starts from scratch. On a
            // handle that is already closed, CloseWorkbook throws before the factory is replaced.
            CloseWorkbook();
            _workbookAppFactory = workbookAppFactory ?? throw new ArgumentNullException(nameof(workbookAppFactory));
            _closed = false;
        }

        public DataTable CustomReadRangeToDataTable(string range, string worksheet, IEnumerable<string> headers, ReadFormattingOptions? readFormattingOptions, bool addHeaders, bool visibleOnly, bool extendSingleCellRange, bool allowDuplicateHeaderNames)
        {
            var excelWorkbook = SafeGetWorkbook();
            if (worksheet != null)
            {
                ((Workbook)excelWorkbook).SetSheet(worksheet);
            }

            // A protected sheet is refused when only visible cells are requested.
            if (visibleOnly && excelWorkbook.WorksheetOperations.IsSheetProtected)
            {
                throw new ExcelException(Resources.ProtectedSheet_InvalidOperation_Exception);
            }

            // Raw values (ReadRange) are read only when all cells are included and DisplayValue is
            // asked for. Every other combination reads text, using the given formatting options.
            if (!visibleOnly && readFormattingOptions == ReadFormattingOptions.DisplayValue)
            {
                var values = excelWorkbook.MetadataOperations.ReadRange(range, visibleOnly, extendSingleCellRange, out ExcelMetadata excelMetadata);
                return CreateDataTable(headers, addHeaders, allowDuplicateHeaderNames, values, excelMetadata);
            }
            else
            {
                var values = excelWorkbook.MetadataOperations.ReadRangeText(range, visibleOnly, extendSingleCellRange,
                    readFormattingOptions, out ExcelMetadata excelMetadata);

                return CreateDataTable(headers, addHeaders, allowDuplicateHeaderNames, values, excelMetadata);
            }
        }

        public void CloseWorkbook()
        {
            lock (_workbookAppLock)
            {
                // Calling this a second time throws, because _closed is already set.
                if (_closed)
                {
                    throw new ExcelException(Resources.QuickHandleClosed);
                }
                // If no workbook was ever opened, nothing happens and the handle stays usable.
                if (_workbookApp == null)
                {
                    return;
                }

                ((Workbook)_workbookApp).CloseWorkbook();
                ((IDisposable)_workbookApp).Dispose();
                _workbookApp = null;
                _closed = true;
            }
        }

        public void OpenWorkbook()
        {
            // attachOnly is false here, unlike the selection properties, which pass true.
            this.SafeGetWorkbook(false);
        }
        #endregion

        #region Explicit implementations of IWorkbookQuickHandle

        IExtendedWorkbook IQuickHandleParent.GetWorkbook() => SafeGetWorkbook();

        /// <summary>
        /// This overload always reads only visible cells, always extends single-cell ranges, and
        /// never treats the first row as headers.
        /// </summary>
        System.Data.DataTable IQuickHandleParent.ReadRangeToDataTable(string range, string worksheet, IEnumerable<string> headers,
            bool useRawValues)
        {
            var excelWorkbook = SafeGetWorkbook();
            if (worksheet != null)
            {
                ((Workbook)excelWorkbook).SetSheet(worksheet);
            }

            //take the raw data if requested
            if (useRawValues)
            {
                var values = excelWorkbook.MetadataOperations.ReadRange(range, true, true, out ExcelMetadata excelMetadata);
                return CreateDataTable(headers, false, false, values, excelMetadata);
            }
            else
            {
                //read as text by default
                var values = excelWorkbook.MetadataOperations.ReadRangeText(range, true, true, null, out ExcelMetadata excelMetadata);
                return CreateDataTable(headers, false, false, values, excelMetadata);
            }
        }

        /// <summary>
        /// Always reads text, with header handling chosen by the caller. Single-cell ranges are
        /// always extended, and duplicate header names are never allowed.
        /// </summary>
        System.Data.DataTable IQuickHandleParent.ReadRangeToDataTable(string range, string worksheet, IEnumerable<string> headers, ReadFormattingOptions? readFormattingOptions, bool addHeaders, bool visibleOnly)
        {
            var excelWorkbook = SafeGetWorkbook();
            if (worksheet != null)
            {
                ((Workbook)excelWorkbook).SetSheet(worksheet);
            }

            //read as text by default
            var values = excelWorkbook.MetadataOperations.ReadRangeText(range, visibleOnly, true,
                readFormattingOptions, out ExcelMetadata excelMetadata);

            return CreateDataTable(headers, addHeaders, false, values, excelMetadata);
        }
        #endregion

        #region IWorkbookQuickHandle

        /// <summary>
        /// Gets the workbook file path
        /// </summary>
        public string FilePath => _workbookAppFactory?.WorkbookArguments?.Path;

        /// <summary>
        /// Each get makes the sheet the user has selected the current sheet, then returns a new
        /// handle for it that records the sheet's total column count.
        /// </summary>
        public WorksheetQuickHandle SelectedSheet
        {
            get
            {
                var workbook = SafeGetWorkbookOrThrow();
                string sheet = SetSelectedSheetAsCurrent(workbook);
                var metadataOperations = workbook.WorksheetOperations;
                return new WorksheetQuickHandle(
                    this,
                    sheet,
                    metadataOperations.TotalColumns);
            }
        }

        public RangeValue SelectedRange
        {
            get
            {
                var workbook = SafeGetWorkbookOrThrow();
                string selectedRangeAddress = GetAndValidateSelectedRangeAddress(workbook, out string sheet);

                // The selected range is read as text into a DataTable, converted to RangeValue,
                // and labelled with its address and sheet.
                return new RangeValue((RangeValue)((IQuickHandleParent)this).ReadRangeToDataTable(selectedRangeAddress, null, null, false), this, new ExcelTableMetadata
                {
                    Address = selectedRangeAddress,
                    Worksheet = sheet,
                    RangeType = ExcelRangeType.Range
                });
            }
            set
            {
                // The value is written back to the selected address without a header row.
                var workbook = SafeGetWorkbookOrThrow();
                string selectedRangeAddress = GetAndValidateSelectedRangeAddress(workbook, out _);
                ((Workbook)workbook).WriteRange(selectedRangeAddress, (System.Data.DataTable)value, false);
            }
        }

        public ITableIndexer Table => _lazyTableIndexer.Value;

        public ExcelValue SelectedCell
        {
            get
            {
                var workbook = SafeGetWorkbookOrThrow();
                string selectedCellAddress = GetAndValidateSelectedCellAddress(workbook, out string sheet);
                return new ExcelValue(this, new CellAddress(sheet, selectedCellAddress));
            }
            set
            {
                var workbook = SafeGetWorkbookOrThrow();
                // A null value is written as an empty string.
                var selectedCellAddress = GetAndValidateSelectedCellAddress(workbook, out _);
                ((Workbook)workbook).WriteCell(selectedCellAddress, (string)(value ?? ""));
            }
        }
        public IWorksheetIndexer Sheet => _lazyWorksheetIndexer.Value;

        public IPivotTableRef AllPivotTables => _lazyAllPivotTables.Value;

        #endregion

        /// <summary>
        /// Returns the window handle, the process id and a formatted description of the workbook's
        /// file. Any failure, including one while opening the workbook, is rethrown as an
        /// ExcelException carrying FilePath and the original message.
        /// </summary>
        public Dictionary<string, object> GetInfo()
        {
            try
            {
                var result = new Dictionary<string, object>();
                var excelWorkbook = SafeGetWorkbook();
                result.Add("hwnd", excelWorkbook.WorkbookHwnd);
                result.Add("pid", excelWorkbook.Pid);
                result.Add("info", string.Format(Resources.UiAutomationProvider_DocumentInfo, ((Workbook)excelWorkbook).FilePath));
                return result;
            }
            catch (Exception ex)
            {
                throw new ExcelException(string.Format(Resources.WorkbookUiAutomation_FailedToGetInfo_Message, FilePath, ex.Message));
            }
        }

        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }
            lock (_workbookAppLock)
            {
                // If forcing a UI refresh fails, the failure is only traced, and disposal
                // continues.
                if (_workbookApp?.TryForceUiRefresh() == false)
                {
                    Trace.TraceError("Failed to refresh the workbook UI");
                }
                ((IDisposable)_workbookApp)?.Dispose();
                // The workbook is disposed without CloseWorkbook being called. Setting _closed
                // makes any later access throw.
                _closed = true;
            }
            _disposed = true;
        }

        #region Private Methods
        /// <summary>
        /// The factory must exist before the lock is taken. Inside the lock, closed handles are
        /// refused, a dead Global process is replaced, and then the workbook is created if it is
        /// missing. Repeated calls return the same instance.
        /// </summary>
        private IExtendedWorkbook SafeGetWorkbook(bool attachOnly = false)
        {
            if (_workbookAppFactory == null)
            {
                throw new ArgumentException(Resources.WorkbookNotInitiliazed);
            }
            lock (_workbookAppLock)
            {
                if (_closed) // usecase: handle.CloseWorkbook() then handle.Sheet[""].Range[""];
                {
                    throw new ExcelException(Resources.QuickHandleClosed);
                }
                RecreateGlobalProcessIfNotAlive();
                if (_workbookApp == null)
                {
                    // A closed handle is refused above, so creating a workbook only happens on an
                    // open handle.
                    _workbookApp = _workbookAppFactory.Create(attachOnly);
                }
                return _workbookApp;
            }
        }

        /// <summary>
        /// Works only when a workbook exists, the scope kind is Global, and the stored process
        /// reports IsAlive() as false. A null process or a live one leaves everything unchanged. On
        /// recovery the old workbook is disposed and a new factory is built from the scope's
        /// current process, so SafeGetWorkbook creates a fresh workbook right after.
        /// </summary>
        private void RecreateGlobalProcessIfNotAlive()
        {
            if (_workbookApp == null)
                return;

            // for UI, we can no longer have this approach, because the process will remain open,
            // which will break the Activities logic
            // _scope == null for persistent readers, should not be cleaned here
            if (_scope?.Kind != ProcessScopeKind.Global || _excelProcess?.IsAlive() != false)
                return;

            ((IDisposable)_workbookApp).Dispose();
            _workbookApp = null;
            CreateWorkbookFactory();
        }

        private IExtendedWorkbook SafeGetWorkbookOrThrow()
        {
            try
            {
                // Attach-only access. Any failure is reported as SelectedSheetNotOpen, with the
                // cause kept as the inner exception.
                return SafeGetWorkbook(attachOnly: true);
            }
            catch (Exception ex)
            {
                throw new ExcelException(Resources.SelectedSheetNotOpen, ex);
            }
        }

        private string GetAndValidateSelectedCellAddress(IExtendedWorkbook workbook, out string sheet)
        {
            // The selected sheet is made current first, so the returned address refers to that
            // sheet.
            sheet = SetSelectedSheetAsCurrent(workbook);
            var selectedCellAddress = workbook.GetSelectedCell();
            if (string.IsNullOrEmpty(selectedCellAddress))
            {
                throw new ExcelException(Resources.NoCellSelected);
            }

            return selectedCellAddress;
        }

        private string GetAndValidateSelectedRangeAddress(IExtendedWorkbook workbook, out string sheet)
        {
            sheet = SetSelectedSheetAsCurrent(workbook);
            string selectedRangeAddress = ((Workbook)workbook).GetSelectedRange();
            if (string.IsNullOrEmpty(selectedRangeAddress))
            {
                throw new ExcelException(Resources.NoRangeSelected);
            }

            return selectedRangeAddress;
        }

        private string SetSelectedSheetAsCurrent(IExtendedWorkbook workbook)
        {
            var sheet = workbook.GetSelectedSheet();
            ((Workbook)workbook).SetSheet(sheet);
            return sheet;
        }

        /// <summary>
        /// With no headers given, the array's dimensions set the table's shape: GetLength(1)
        /// columns and GetLength(0) rows. A null array yields an empty table. With headers, those
        /// become the column names and every row of the array is filled in as data.
        /// </summary>
        private System.Data.DataTable CreateDataTable<T>(IEnumerable<string> headers, bool addHeaders, bool allowDuplicateHeaderNames, T[,] values, ExcelMetadata excelMetadata)
        {
            DataTable dataTable;
            if (headers == null)
            {
                dataTable = values?.MakeDataTableGeneric(addHeaders, values.GetLength(1), values.GetLength(0), excelMetadata.IsWholeRange, true, allowDuplicateHeaderNames) ?? new DataTable();
            }
            else
            {
                dataTable = new DataTable();
                dataTable.GenerateHeader(headers);

                dataTable.FillRows(false, values.GetLength(1), values.GetLength(0), excelMetadata.IsWholeRange, values);
            }
            // The table is named Sheet!Address, for example Sheet1!A1:C5, and the metadata and
            // handle are attached so later writes can find their source.
            dataTable.TableName = excelMetadata.Worksheet + "!" + excelMetadata.Address;
            dataTable.SetExcelProperties(excelMetadata, this);
            return dataTable;
        }

        private void InitWithActiveScope()
        {
            _scope = GetController().GetActiveProcessScope();
            CreateWorkbookFactory();
            _scope.RegisterCleanup(this);
        }

        private void CreateWorkbookFactory()
        {
            // A scope that is missing or has no process makes this throw. InitWithActiveScope then
            // never reaches RegisterCleanup.
            var excelProcess = _scope?.GetExcelProcess();
            if (excelProcess != null)
            {
                _workbookAppFactory = GetController().CreateWorkbookFactory(_arguments, excelProcess);
                _excelProcess = excelProcess;
            }
            else
            {
                throw new InvalidOperationException("Failed to initialize workbook handle, no excel process available");
            }
        }
        #endregion
    }
}
