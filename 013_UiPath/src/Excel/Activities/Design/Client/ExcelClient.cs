/*
 * Gives design-time tools one entry point to Excel: reading ranges and cell types, writing or
 * pasting DataTables, and finding the selected range from the clipboard or from a live window.
 * Each read or write opens its own connection through the API connector and turns it into a
 * workbook quick handle. It passes that handle to the range reader or writer and disposes both
 * when the call ends. Add-in sessions are the only longer-lived state; they live in the session
 * manager, whose end events are raised again as ExcelAddInSessionEnded, and Dispose tears that
 * manager down.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;

using UiPath.Excel.Activities.Design.Business.AddInCommunication;
using UiPath.Excel.Activities.Design.Properties;
using UiPath.Excel.Activities.Design.Services;

namespace UiPath.Excel.Activities.Design.Client
{
    public sealed class ExcelClient : IExcelClient, IDisposable
    {
        // currently we request a ping every second
        private const int PingTimeInterval = 1000;

        private readonly ExcelClientSettings _settings;
        private readonly IExcelApiConnector _excelApiConnector;
        /// <summary>
        /// Owns the add-in sessions and the timer; either constructor creates it and Dispose
        /// releases it.
        /// </summary>
        private readonly ExcelAddInSessionManager _sessionManager;
        /// <summary>
        /// The same reader instance is given to the session manager, so reads through a session and
        /// direct reads on this client share one reader.
        /// </summary>
        private readonly IRangeDataReader _rangeDataReader;
        private readonly IRangeDataWriter _rangeDataWriter;
        private readonly IOfficeExtensionsService _officeExtensionsService;

        /// <summary>
        /// Do not call this constructor directly.<br/>
        /// Please create instances of this class using the <see cref="Create(ExcelClientSettings)" /> method.
        /// </summary>
        internal ExcelClient(ExcelClientSettings settings, ITimer timer, IJsonSerializer jsonSerializer, IExcelApiConnector excelApiConnector, IExcelAddInConnector excelAddInConnector, IRangeDataReader rangeDataReader, IRangeDataWriter rangeDataWriter, IOfficeExtensionsService officeExtensionsService)
        {
            _settings = settings;
            _excelApiConnector = excelApiConnector;

            _rangeDataReader = rangeDataReader;
            _rangeDataWriter = rangeDataWriter;

            // The session manager gets the injected reader too, so a test can replace one reader
            // for both paths.
            _sessionManager = new ExcelAddInSessionManager(settings, timer, jsonSerializer, excelApiConnector, excelAddInConnector,_rangeDataReader);
            _officeExtensionsService = officeExtensionsService;
            // Subscribing in the constructor means ended sessions reach ExcelAddInSessionEnded for
            // as long as the client exists.
            _sessionManager.SessionEnded += SessionManagerSessionEnded;
        }

        /// <summary>
        /// Default wiring used by Create: it builds a real serializer, timer, prompt service,
        /// reader, writer and extensions service from the settings.
        /// </summary>
        internal ExcelClient(ExcelClientSettings settings)
        {
            _settings = settings;

            IJsonSerializer jsonSerializer = new JsonWrapper();
            // The timer is handed only to the session manager.
            ITimer timer = new SystemTimerWrapper(new TimerSettings { Interval = PingTimeInterval });
            IUserInteractionService userInteractionService = new UserInteractionService();


            _rangeDataReader = new RangeDataReader(_settings);
            _rangeDataWriter = new RangeDataWriter(_settings);
            _officeExtensionsService = new OfficeExtensionsService();

            // One ExcelConnector acts as both the COM API connector and the add-in connector, so
            // the client and the session manager attach to Excel the same way.
            var excelConnector = new ExcelConnector(_officeExtensionsService, userInteractionService, _settings.OfficeIntegrationDir);
            _excelApiConnector = excelConnector;

            _sessionManager = new ExcelAddInSessionManager(settings, timer, jsonSerializer, _excelApiConnector, excelConnector, _rangeDataReader);
            _sessionManager.SessionEnded += SessionManagerSessionEnded;
        }

        public event EventHandler<ExcelAddInSessionEndedEventArgs> ExcelAddInSessionEnded;

        /// <summary>
        /// The result is whatever the extensions service reports for registering from
        /// OfficeIntegrationDir.
        /// </summary>
        public async Task<bool> InstallExcelAddIn()
        {
            return await _officeExtensionsService.RegisterExcelAddIn(_settings.OfficeIntegrationDir, _settings.OfficeIntegrationDir);
        }

        /// <summary>
        /// The string the session manager returns is what CloseExcelAddInSession takes as its
        /// session key.
        /// </summary>
        public string OpenExcelAddInSession(int processId, int? windowHwnd, ReadRangeMode mode)
        {
            return _sessionManager.OpenSession(processId, windowHwnd, mode);
        }

        public void CloseExcelAddInSession(string sessionKey)
        {
            _sessionManager.CloseSession(sessionKey);
        }

        /// <summary>
        /// Attaches to a running Excel by process id and optional window handle, passing the
        /// clipboard AI name as the caller name, then reads the range that options describes.
        /// </summary>
        public ExcelRangeData ReadRange(ReadRangeOptions options)
        {
            using (var designTimeWrapper = _excelApiConnector.ConnectoToExcelComApi(options.ProcessId, options.WindowHwnd, UiPath_Excel_Activities_Design.ClipboardAIName))
            {
                // ExcelConnector already throws on null; this check still gives a message with
                // both ids if another connector implementation returns null.
                if (designTimeWrapper == null)
                {
                    throw new ExcelException($"Could not connect to the Excel instance with processId: {options.ProcessId} and window hwnd {options.WindowHwnd}");
                }

                // The nested using blocks dispose the quick handle before the COM wrapper, so the
                // workbook view is released before the Excel connection.
                using (var excelQuickHandle = _excelApiConnector.GetExcelHandle(designTimeWrapper).AsInternal())
                {
                    return _rangeDataReader.ReadDataFromExcelAddress(excelQuickHandle, options);
                }
            }
        }

        /// <summary>
        /// Follows the same attach-and-dispose pattern as ReadRange, but returns a grid of cell
        /// types, rows by columns, from startAddress, read as A1 or R1C1 notation according to
        /// isR1C1Address.
        /// </summary>
        public CellTypeWrapper[][] ReadCellTypes(int processId, int? windowHwnd, string sheetName, string startAddress, bool isR1C1Address, int rows, int columns)
        {
            using (var designTimeWrapper = _excelApiConnector.ConnectoToExcelComApi(processId, windowHwnd, UiPath_Excel_Activities_Design.ClipboardAIName))
            {
                if (designTimeWrapper == null)
                {
                    throw new ExcelException($"Could not connect to the Excel instance with processId: {processId} and window hwnd {windowHwnd}");
                }

                using (var excelQuickHandle = _excelApiConnector.GetExcelHandle(designTimeWrapper).AsInternal())
                {
                    return _rangeDataReader.ReadCellTypes(excelQuickHandle, sheetName, startAddress, isR1C1Address, rows, columns);
                }
            }
        }

        /// <summary>
        /// Reads from a file instead of a running window: the workbook is opened hidden, matched by
        /// full path, and marked to close.
        /// </summary>
        public ExcelRangeData ReadRange(string worbookFullPath, ReadRangeOptions options)
        {
            var documentArguments = new WorkbookArguments
            {
                CreateNew = false,
                Path = worbookFullPath,
                Visible = false,
                UseFullPathToMatchWorkbook = true,
                AutoSave = false,
                CloseWorkbook = true,
            };

            using (var designTimeWrapper = _excelApiConnector.OpenWorkbook(documentArguments))
            using (var excelQuickHandle = _excelApiConnector.GetExcelHandle(designTimeWrapper).AsInternal())
            {
                // A missing sheet name becomes the first sheet the workbook lists; this writes
                // back into the caller's options object.
                if(options.SheetName is null)
                {
                    options.SheetName = ((Workbook)excelQuickHandle.GetWorkbook()).GetSheets().FirstOrDefault();
                }
                // A blank address is replaced by the range-with-values address taken through cell
                // A1 of that sheet, and marked as A1 notation so the reader does not parse it as
                // R1C1.
                if (options.LocalAddress.IsNullOrWhiteSpace())
                {
                    options.LocalAddress = excelQuickHandle.Sheet[options.SheetName].Range["A1"].AsInternal().Parent.GetWorkbook().WorksheetOperations.RangeWithValuesAddress;
                    options.IsR1C1Address = false;
                }
                var result = _rangeDataReader.ReadDataFromExcelAddress(excelQuickHandle, options);
    
                // Closes the hidden workbook, and quits Excel if this call started it, so reading
                // a file leaves no extra Excel running; this runs only after the read succeeds.
                designTimeWrapper.CloseIfNotVisible();
                designTimeWrapper.QuitIfINewInstance();

                return result;
            }
        }

        public void WriteDataTable(int processId, int? windowHwnd, DataTable dataTable, string rangeAddress, WriteDataTableMode mode)
        {
            // The address is parsed before connecting, so a malformed sheet!address fails without
            // touching Excel.
            ParseSheetAndAddress(rangeAddress, out string sheetName, out string address);

            using (var designTimeWrapper = _excelApiConnector.ConnectoToExcelComApi(processId, windowHwnd, UiPath_Excel_Activities_Design.ClipboardAIName))
            using (var excelQuickHandle = _excelApiConnector.GetExcelHandle(designTimeWrapper).AsInternal())
            {
                _rangeDataWriter.WriteDataTable(excelQuickHandle, dataTable, sheetName, address, mode);
            }
        }

        public void WriteDataTable(string worbookFullPath, DataTable dataTable, string rangeAddress, WriteDataTableMode mode)
        {
            ParseSheetAndAddress(rangeAddress, out string sheetName, out string address);

            // The file variant attaches to the already open workbook by path instead of by process
            // id.
            using (var designTimeWrapper = _excelApiConnector.ConnectoToExcelComApi(worbookFullPath))
            using (var excelQuickHandle = _excelApiConnector.GetExcelHandle(designTimeWrapper).AsInternal())
            {
                _rangeDataWriter.WriteDataTable(excelQuickHandle, dataTable, sheetName, address, mode);
            }
        }

        public void PasteDataTable(int processId, int? windowHwnd, DataTable dataTable, string rangeAddress, PasteDataTableMode mode)
        {
            ParseSheetAndAddress(rangeAddress, out string sheetName, out string address);

            using (var designTimeWrapper = _excelApiConnector.ConnectoToExcelComApi(processId, windowHwnd, UiPath_Excel_Activities_Design.ClipboardAIName))
            using (var excelQuickHandle = _excelApiConnector.GetExcelHandle(designTimeWrapper).AsInternal())
            {
                _rangeDataWriter.PasteDataTable(excelQuickHandle, dataTable, sheetName, address, mode, true);
            }
        }

        public void PasteDataTable(string worbookFullPath, DataTable dataTable, string rangeAddress, PasteDataTableMode mode)
        {
            ParseSheetAndAddress(rangeAddress, out string sheetName, out string address);

            using (var designTimeWrapper = _excelApiConnector.ConnectoToExcelComApi(worbookFullPath))
            using (var excelQuickHandle = _excelApiConnector.GetExcelHandle(designTimeWrapper).AsInternal())
            {
                _rangeDataWriter.PasteDataTable(excelQuickHandle, dataTable, sheetName, address, mode, true);
            }
        }

        /// <summary>
        /// Builds an address from the clipboard's Link data; throws ExcelException if that format
        /// is absent or is not a MemoryStream.
        /// </summary>
        public SelectedExcelAddress GetRangeAddressFromClipboard()
        {
            IDataObject clipboardObject = Clipboard.GetDataObject();

            if (!clipboardObject.GetDataPresent("Link"))
            {
                throw new ExcelException("The Cliboard does not contain an Excel Link Address. Please copy an Excel range into the Clipboard.");
            }

            if (!(clipboardObject.GetData("Link") is MemoryStream linkAddressMemoryStream))
            {
                throw new ExcelException("Excel Link Address is not a memory stream.");
            }

            using (linkAddressMemoryStream)
            {
                var ecoding = new UTF8Encoding();
                // UTF-8 is only the fallback; the true flag lets a byte-order mark choose the
                // encoding.
                using (var stream = new StreamReader(linkAddressMemoryStream, ecoding, true))
                {
                    string text = stream.ReadToEnd();
                    var filePathStringBuilder = new StringBuilder();
                    var sheetNameStringBuilder = new StringBuilder();
                    var localAddressStringBuilder = new StringBuilder();

                    /* Counting the \0 and ] separator characters;
                     * the text before the first separator is skipped.
                     */
                    int crossUpCountCharacter = 0;
                    // Example: for App, NUL, C:\Dir\[Book.xlsx]Sheet1, NUL, R1C1 the result is
                    // FilePath C:\Dir\Book.xlsx, SheetName Sheet1, LocalAddress R1C1; text before
                    // the first separator is dropped and anything after a fourth separator is
                    // ignored.
                    foreach (char singleChar in text)
                    {
                        switch (singleChar)
                        {
                            case '\0':
                            case ']':
                                crossUpCountCharacter++;
                                // Separators only advance the count and are never copied into a
                                // field.
                                continue;

                            // Opening brackets are dropped wherever they appear, so the file name
                            // joins the folder path.
                            case '[':
                                continue;
                        }

                        switch (crossUpCountCharacter)
                        {
                            case 1:
                                filePathStringBuilder.Append(singleChar);
                                break;

                            case 2:
                                sheetNameStringBuilder.Append(singleChar);
                                break;

                            case 3:
                                localAddressStringBuilder.Append(singleChar);
                                break;
                        }
                    }

                    var selectedExcelAddress = new SelectedExcelAddress
                    {
                        FilePath = filePathStringBuilder.ToString(),
                        SheetName = sheetNameStringBuilder.ToString(),
                        LocalAddress = localAddressStringBuilder.ToString()
                    };

                    return selectedExcelAddress;
                }
            }
        }

        /// <summary>
        /// Reads the live selection straight from the workbook: its full name, the selected sheet,
        /// the selected range and that range's border.
        /// </summary>
        public SelectedExcelAddress GetSelectedRangeAddressFromExcelWindow(int processId, int? windowHwnd)
        {
            using (var designTimeWrapper = _excelApiConnector.ConnectoToExcelComApi(processId, windowHwnd, UiPath_Excel_Activities_Design.ClipboardAIName))
            {
                if (designTimeWrapper == null)
                {
                    throw new ExcelException($"Could not connect to the Excel instance with processId: {processId} and window hwnd {windowHwnd}");
                }

                // Off by default in ExcelClientSettings; when on, the window is activated before
                // the selection is read.
                if (_settings.ActivateWindowBeforeReadingSelectedRange)
                {
                    designTimeWrapper.ActivateWindow();
                }

                using (var excelQuickHandle = _excelApiConnector.GetExcelHandle(designTimeWrapper).AsInternal())
                {
                    var extendedWorkbook = excelQuickHandle.GetWorkbook();

                    return new SelectedExcelAddress
                    {
                        FilePath = extendedWorkbook.FullName,
                        SheetName = extendedWorkbook.GetSelectedSheet(),
                        LocalAddress = ((Workbook)extendedWorkbook).GetSelectedRange(),
                        Border = ((Workbook)extendedWorkbook).GetSelectedRangeBorder()
                    };
                }
            }
        }

        /// <summary>
        /// Only the session manager needs disposing here; per-call wrappers and handles are
        /// released by their own using blocks.
        /// </summary>
        public void Dispose()
        {
            _sessionManager?.Dispose();
        }

        /// <summary>
        /// Public factory; both constructors are internal.
        /// </summary>
        public static IExcelClient Create(ExcelClientSettings settings)
        {
            return new ExcelClient(settings);
        }

        private void SessionManagerSessionEnded(object sender, ExcelAddInSessionEndedEventArgs e)
        {
            // Raises the event again with this client as sender, so subscribers never see the
            // session manager.
            ExcelAddInSessionEnded?.Invoke(this, e);
        }

        /// <summary>
        /// Example: Sheet1!A1:B2 gives Sheet1 and A1:B2, while A1 alone, or any text with more than
        /// one '!', splits into a number of parts other than two and throws ArgumentException.
        /// </summary>
        private static void ParseSheetAndAddress(string rangeAddress, out string sheetName, out string address)
        {
            var addressParts = rangeAddress.Split('!');
            if (addressParts.Length != 2)
            {
                throw new ArgumentException("Range address should be in the sheet!address format");
            }

            sheetName = addressParts[0];
            if (sheetName == null)
            {
                throw new ArgumentException("Worksheet name part is empty in the range address parameter");
            }

            address = addressParts[1];
        }
    }
}
