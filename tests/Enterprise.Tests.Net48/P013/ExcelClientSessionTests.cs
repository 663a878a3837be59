extern alias P013;
extern alias P053;

using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.InteropServices;
using System.Windows;
using Moq;
using P013::UiPath.Excel.Activities.Design.Business.AddInCommunication;
using P013::UiPath.Excel.Activities.Design.Business.AddInContract;
using P013::UiPath.Excel.Activities.Design.Client;
using P013::UiPath.Excel.Activities.Design.Services;
using P053::UiPath.Excel;
using P053::UiPath.Excel.Activities.QuickHandle;
using P053::UiPath.Excel.Contract;
using Xunit;

namespace Enterprise.Tests.P013
{
    /// <summary>
    /// Picking a range in the spreadsheet through its add-in: the client opens a selection session
    /// and polls it on its timer until the user has picked or cancelled. The spreadsheet process
    /// and its add-in (COM) are stood in for; the client, its session manager and its JSON are the
    /// program's own.
    /// </summary>
    public class ExcelClientSessionTests
    {
        private readonly FakeTimer _timer = new FakeTimer();
        private readonly FakeWorkbook _workbook = new FakeWorkbook();
        private readonly FakeAddIn _addIn = new FakeAddIn();
        private readonly FakeReader _reader = new FakeReader();
        private readonly List<ExcelAddInSessionEndedEventArgs> _ended = new List<ExcelAddInSessionEndedEventArgs>();
        private readonly IExcelClient _client;

        public ExcelClientSessionTests()
        {
            var excel = new FakeExcel(new ExcelAddInSession { ProcessId = 42, ExcelWrapper = _workbook, ExcelAddIn = _addIn });
            _client = new ExcelClient(new ExcelClientSettings(), _timer, new JsonWrapper(), excel, excel, _reader, null, null);
            _client.ExcelAddInSessionEnded += (sender, e) => _ended.Add(e);
        }

        [Fact]
        public void A_range_picked_in_the_spreadsheet_ends_the_session_with_its_address_and_data()
        {
            string key = _client.OpenExcelAddInSession(42, null, ReadRangeMode.ReadHeaderAndData);

            Assert.Equal("s1", key);
            Assert.True(_timer.Enabled);
            Assert.True(_workbook.Activated);

            _addIn.Selections.Enqueue(new SelectionResponse { Status = SelectionStatus.NotReady });
            _timer.Tick();
            Assert.Empty(_ended);
            Assert.True(_timer.Enabled);

            _addIn.Selections.Enqueue(new SelectionResponse { Status = SelectionStatus.Ready, Sheet = "Data", Address = "A1:B3" });
            _timer.Tick();

            var ended = Assert.Single(_ended);
            Assert.Equal((ExcelAddInSessionResult.SelectionDone, "s1", 42), (ended.Result, ended.SessionId, ended.ProcessId));
            Assert.Equal(("Data", "A1:B3", @"C:\Books\Sales.xlsx"), (ended.SelectedAddress.SheetName, ended.SelectedAddress.LocalAddress, ended.SelectedAddress.FilePath));
            Assert.Same(_reader.Data, ended.RangeData);
            Assert.Equal("A1:B3", _reader.ReadAddress);
            Assert.True(_workbook.Minimized);
            Assert.True(_addIn.Disposed && _workbook.Disposed);
            Assert.False(_timer.Enabled);
            Assert.Contains("\"SessionId\":\"s1\"", _addIn.LastRequest);
        }

        [Fact]
        public void A_cancelled_or_failed_selection_ends_its_session_without_reading()
        {
            _client.OpenExcelAddInSession(42, null, ReadRangeMode.ReadHeader);
            _addIn.Selections.Enqueue(new SelectionResponse { Status = SelectionStatus.Cancel });
            _timer.Tick();

            Assert.Equal(ExcelAddInSessionResult.Cancelled, Assert.Single(_ended).Result);
            Assert.Null(_reader.ReadAddress);
            Assert.False(_timer.Enabled);

            _client.OpenExcelAddInSession(42, null, ReadRangeMode.ReadHeader);
            _timer.Tick(); // the add-in answers nothing
            Assert.Equal(ExcelAddInSessionResult.Error, _ended[1].Result);
            Assert.False(_timer.Enabled);
        }

        [Fact]
        public void A_busy_spreadsheet_keeps_the_session_open_for_the_next_tick()
        {
            _client.OpenExcelAddInSession(42, null, ReadRangeMode.ReadHeader);
            _addIn.Selections.Enqueue(null); // the spreadsheet is busy
            _timer.Tick();

            Assert.Empty(_ended);
            Assert.True(_timer.Enabled);
            Assert.False(_addIn.Disposed);

            _addIn.Selections.Enqueue(new SelectionResponse { Status = SelectionStatus.Ready, Sheet = "Data", Address = "A1:B3" });
            _timer.Tick();
            Assert.Equal(ExcelAddInSessionResult.SelectionDone, Assert.Single(_ended).Result);
        }

        [Fact]
        public void A_table_appended_below_a_range_brings_no_second_header_row()
        {
            var sheets = new Mock<IWorksheetMetadataOperations>();
            var workbook = new Mock<IExtendedWorkbook>();
            workbook.Setup(w => w.WorksheetOperations).Returns(sheets.Object);
            var factory = new Mock<IExtendedWorkbookFactory>();
            factory.Setup(f => f.Create(It.IsAny<bool>())).Returns(workbook.Object);
            var table = new DataTable();
            table.Columns.Add("Name");
            table.Rows.Add("Ann");

            new RangeDataWriter(new ExcelClientSettings()).WriteDataTable(new WorkbookQuickHandle(factory.Object), table, "Data", "A1:B3", WriteDataTableMode.AppendRange);

            sheets.Verify(s => s.AppendDataTable(table, It.Is<ExcelRangeInfo>(r => r.WorksheetName == "Data" && r.Address == "A1:B3"), true));
        }

        private sealed class FakeTimer : ITimer
        {
            public event EventHandler Elapsed;

            public bool Enabled { get; set; }

            public void Tick() => Elapsed?.Invoke(this, EventArgs.Empty);

            public void Dispose()
            {
            }
        }

        private sealed class FakeAddIn : IExcelAddInWrapper
        {
            private readonly JsonWrapper _json = new JsonWrapper();

            public Queue<SelectionResponse> Selections { get; } = new Queue<SelectionResponse>();

            public string LastRequest { get; private set; }

            public bool Disposed { get; private set; }

            public Response EnterSelectionMode(string request) => Answer(request, new SessionToken { SessionId = "s1" });

            // A null answer stands for a busy spreadsheet: its COM server asks to call again later.
            public Response GetSelection(string request) =>
                Selections.Count == 0 ? throw new InvalidOperationException("no answer")
                    : Answer(request, Selections.Dequeue() ?? throw new COMException("busy", unchecked((int)0x8001010A)));

            public Response ExitSelectionMode(string request) => Answer(request, "");

            private Response Answer<T>(string request, T body)
            {
                LastRequest = request;
                return new Response { Status = OperationStatus.Success, Body = _json.Serialize(body) };
            }

            public void Dispose() => Disposed = true;
        }

        private sealed class FakeWorkbook : IDesignTimeExcelWrapper
        {
            public bool Activated { get; private set; }

            public bool Minimized { get; private set; }

            public bool Disposed { get; private set; }

            public string FullName => @"C:\Books\Sales.xlsx";

            public int WorkbookHwnd => 7;

            public int Pid => 42;

            public void ActivateWindow() => Activated = true;

            public void MinimizeWindow() => Minimized = true;

            public object GetAddInObject(string addInName, int? maxWaitTimeMilliseconds = null) => throw new NotSupportedException();

            public void CloseIfNotVisible()
            {
            }

            public void QuitIfINewInstance()
            {
            }

            public bool IsWindowMinimized() => Minimized;

            public bool IntersectsMainWindow(Rect mainWindowRect) => false;

            public void Dispose() => Disposed = true;
        }

        private sealed class FakeExcel : IExcelAddInConnector, IExcelApiConnector
        {
            private readonly ExcelAddInSession _session;

            public FakeExcel(ExcelAddInSession session) => _session = session;

            public ExcelAddInSession ConnectoToExcelAddIn(int excelProcessId, int? windowHwnd) => _session;

            public IDesignTimeExcelWrapper ConnectoToExcelComApi(int excelProcessId, int? windowHwnd, string callerAppName = null) => throw new NotSupportedException();

            public IDesignTimeExcelWrapper ConnectoToExcelComApi(string workbookFullPath) => throw new NotSupportedException();

            public IDesignTimeExcelWrapper OpenWorkbook(WorkbookArguments arguments) => throw new NotSupportedException();

            public IWorkbookQuickHandle GetExcelHandle(IDesignTimeExcelWrapper designTimeExcelWrapper) => throw new NotSupportedException();
        }

        private sealed class FakeReader : IRangeDataReader
        {
            public ExcelRangeData Data { get; } = new ExcelRangeData { RangeAddress = "Data!A1:B3" };

            public string ReadAddress { get; private set; }

            public ExcelRangeData ReadDataFromExcelAddInSessionResponse(IExcelApiConnector excelApiConnector, ExcelAddInSession session, SelectionResponse selectionResponse)
            {
                ReadAddress = selectionResponse.Address;
                return Data;
            }

            public ExcelRangeData ReadDataFromExcelAddress(IWorkbookQuickHandle workbookHandle, ReadRangeOptions options) => throw new NotSupportedException();

            public CellTypeWrapper[][] ReadCellTypes(IWorkbookQuickHandle workbookHandle, string sheetName, string startAddress, bool isR1C1Address, int rows, int columns) =>
                throw new NotSupportedException();
        }
    }
}
