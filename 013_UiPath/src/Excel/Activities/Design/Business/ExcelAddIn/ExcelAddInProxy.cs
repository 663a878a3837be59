/*
 * Gives the designer its Excel add-in features: range selection, writing a DataTable into a
 * running Excel instance, installing the add-in and closing sessions. Selection work goes to an
 * ExcelAddInSessionManager built in the constructor, and its SelectionDone event is raised again
 * from this object so that subscribers see the proxy as the sender. Writing does not use the
 * session manager; it goes straight through the COM API connector. One constructor takes every
 * collaborator, while the other builds the defaults, with a single ExcelConnector serving as both
 * the API connector and the add-in connector. Dispose releases only the session manager.
 */
using System;
using System.Data;
using System.Threading.Tasks;
using UiPath.Excel.Activities.Design.Business.AddInContract;
using UiPath.Excel.Activities.Design.Services;
using UiPath.Excel.Activities.Design.Business.ExcelAddIn;
using UiPath.Excel;

namespace UiPath.Excel.Activities.Design.Business.ExcelAddIn
{
    public sealed class ExcelAddInProxy : IExcelAddInProxy
    {
        /// <summary>
        /// Interval given to the timer settings in the default constructor; the session manager
        /// polls open sessions each time that timer elapses.
        /// </summary>
        private const int PingTimeInterval = 1000;

        private readonly ExcelAddInProxySettings _settings;

        private readonly IExcelApiConnector _excelApiConnector;

        private readonly IExcelAddInConnector _excelAddInConnector;

        private readonly ExcelAddInSessionManager _sessionManager;
        private readonly IOfficeExtensionsService _officeExtensionsService;

        internal ExcelAddInProxy(
            ExcelAddInProxySettings settings,
            ITimer timer, 
            IJsonSerializer jsonSerializer, 
            IExcelApiConnector excelApiConnector,
            IExcelAddInConnector excelAddInConnector,
            ISelectionResponseDataReader selectionResponseDataReader,
            IOfficeExtensionsService officeExtensionsService)
        {
            _settings = settings;
            _excelAddInConnector = excelAddInConnector;
            _excelApiConnector = excelApiConnector;
            _sessionManager = new ExcelAddInSessionManager(settings, timer, jsonSerializer, excelApiConnector, excelAddInConnector,
                selectionResponseDataReader);
            _officeExtensionsService = officeExtensionsService;
            // Without this subscription the proxy's SelectionDone would never fire, because
            // completed selections are reported only by the session manager.
            _sessionManager.SelectionDone += SessionManagerSelectionDone;
        }

        internal ExcelAddInProxy(ExcelAddInProxySettings settings)
        {
            _settings = settings;
            var jsonSerializer = new JsonWrapper();
            var timer = new SystemTimerWrapper(new TimerSettings { Interval = PingTimeInterval });
            var userInteractionService = new UserInteractionService();
            var selectionResponseDataReader = new SelectionResponseDataReader(_settings);
            _officeExtensionsService = new OfficeExtensionsService();
            _excelApiConnector = new ExcelConnector(_officeExtensionsService, userInteractionService,
                _settings.OfficeIntegrationDir);
            // The cast holds because ExcelConnector implements both interfaces, so one object
            // fills both roles.
            _excelAddInConnector = (IExcelAddInConnector)_excelApiConnector;
            _sessionManager = new ExcelAddInSessionManager(settings, timer, jsonSerializer, _excelApiConnector, _excelAddInConnector,
                selectionResponseDataReader);
            _sessionManager.SelectionDone += SessionManagerSelectionDone;
        }

        public event EventHandler<ExcelAddInSelectionDoneEventArgs> SelectionDone;

        public async Task<bool> InstallExcelAddIn()
        {
            // The same directory is passed as both the tool location and the add-in directory.
            // With the default service, false also comes back when the user cancels its
            // confirmation box.
            return await _officeExtensionsService.RegisterExcelAddIn(_settings.OfficeIntegrationDir, _settings.OfficeIntegrationDir);
        }

        public string OpenRangeSelection(int processId, int? windowHwnd, bool readData)
        {
            // Returns the new session id, or null when the connector yields a session without a
            // workbook wrapper or add-in wrapper; the selection itself arrives later through
            // SelectionDone.
            return _sessionManager.OpenRangeSelection(processId, windowHwnd, readData);
        }

        public void WriteDataTable(int processId, int? windowHwnd, DataTable dataTable, string rangeAddress, bool append)
        {
            // Attaches to the Excel process first, then resolves the address, which must split on
            // '!' into exactly two parts: "Sheet1!A1" gives sheet "Sheet1" and cell "A1", while
            // "A1" or "a!b!c" throw ArgumentException.
            var workbook = _excelApiConnector.ConnectoToExcelComApi(processId, windowHwnd);
            var addressParts = rangeAddress.Split('!');
            if (addressParts.Length != 2)
            {
                throw new ArgumentException("Range address should be in the sheet!address format");
            }

            var sheetName = addressParts[0];
            if (sheetName == null)
            {
                throw new ArgumentException("Worksheet name part is empty in the range address parameter");
            }

            var cellAddress = addressParts[1];
            var sheetHandle = _excelApiConnector.GetExcelHandle(workbook).Sheet[sheetName];
            var rangeHandle = cellAddress != null ? sheetHandle.Range[cellAddress] : (IReadWriteRangeRef)sheetHandle;
            var wb = rangeHandle.AsInternal().Parent.GetWorkbook();
            // The range info carries the worksheet name and the address used by both branches
            // below.
            var workbookRange = rangeHandle.GetExcelRangeInfo();
            // Append passes the table and the target range to the workbook's append operation.
            // Otherwise the target sheet is selected first and the table is then written at the
            // range address.
            if (append)
            {
                wb.WorksheetOperations.AppendDataTable(dataTable, workbookRange, true);
            }
            else
            {
                ((Workbook)wb).SetSheet(workbookRange.WorksheetName, true);
                ((Workbook)wb).WriteRange(workbookRange.Address, dataTable, false);
            }
        }

        public void CloseSession(string sessionKey)
        {
            _sessionManager.CloseSession(sessionKey);
        }

        public void Dispose()
        {
            _sessionManager?.Dispose();
        }

        /// <summary>
        /// Factory for callers outside the assembly, since both constructors are internal; it uses
        /// the constructor that builds default collaborators.
        /// </summary>
        public static IExcelAddInProxy Create(ExcelAddInProxySettings settings)
        {
            return new ExcelAddInProxy(settings);
        }

        /// <summary>
        /// Raises the event again with this proxy as the sender; the null-conditional skips the
        /// call when there are no subscribers.
        /// </summary>
        private void SessionManagerSelectionDone(object sender, ExcelAddInSelectionDoneEventArgs e)
        {
            SelectionDone?.Invoke(this, e);
        }
    }
}
