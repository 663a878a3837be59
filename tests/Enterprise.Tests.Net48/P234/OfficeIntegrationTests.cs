extern alias P013;
extern alias P084;
extern alias P234;
extern alias P379;

using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Moq;
using P013::UiPath.Excel.Activities.Design.Client;
using P084::UiPath.Semantic.Activities.Enums;
using P084::UiPath.Semantic.Activities.Models;
using P084::UiPath.Semantic.Activities.Services.Contracts;
using P234::UiPath.UIAutomationNext.ExternalIntegrations.Configuration;
using P234::UiPath.UIAutomationNext.ExternalIntegrations.Models;
using P234::UiPath.UIAutomationNext.ExternalIntegrations.Services;
using P234::UiPath.Word.Activities.Design.Client.Contracts;
using P234::UiPath.Word.Activities.Design.Client.Models;
using P379::UiPath.Presentations.Activities.Design.Client.Contracts;
using UiPath.UIAutomationNext;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Logger;
using UiPath.UIAutomationNext.Models;
using Xunit;

namespace Enterprise.Tests.P234
{
    /// <summary>
    /// The office integrations: the Excel, Word and PowerPoint services read a table schema from the selection
    /// in an open document and write data tables back into it, through the office clients (faked here: no
    /// office application runs under Mono), each only while its package is installed.
    /// </summary>
    public class OfficeIntegrationTests
    {
        private const int Window = 42;
        private readonly IUiNodeX _node = Mock.Of<IUiNodeX>();
        private readonly Mock<IDriverAsyncService> _driverAsync = new Mock<IDriverAsyncService>();
        private readonly Packages _packages = new Packages();
        private readonly Mock<IFileSystemService> _files = new Mock<IFileSystemService>();

        public OfficeIntegrationTests()
        {
            _driverAsync.Setup(d => d.GetValueAsync<int>(_node, UiNodeAttribute.WindowHandle)).ReturnsAsync(Window);
            _files.Setup(f => f.GetTempFileName(It.IsAny<string>(), true)).Returns((string format, bool _) => string.Format(format, 1));
        }

        [Fact]
        public async Task Word_schema_of_a_selected_table_takes_its_first_row_as_columns()
        {
            var word = new Mock<IWordClient>();
            word.Setup(w => w.GetSelection(Window, true)).Returns(new WordRange { Elements = new[] { new WordTableElement(Table(new[] { "c1", "c2" }, new[] { "Name", " " }, new[] { "Ann", "3" })) } });

            var schema = await WordService(word.Object).GetSchemaBySelectionAsync(_node, CancellationToken.None);

            Assert.Equal(DetectionType.WordDocument, schema.Technology);
            Assert.Equal(new[] { "Name", "Column (1)" }, schema.Tables.Single().GetRow(0).Select(c => c.ColumnName));
            Assert.IsType<WordDocumentRange>(((WordDetectionData)schema.DetectionData).Selection);
        }

        [Fact]
        public async Task Word_write_into_a_text_selection_replaces_it_with_text_and_tables_and_puts_the_caret_after()
        {
            var word = new Mock<IWordClient>();
            var written = new WordRange { SelectionEnd = 80, Elements = Array.Empty<IWordElement>() };
            var elements = new List<IWordElement>();
            word.Setup(w => w.CreateElement(It.IsAny<string>())).Returns((string text) => new WordTextElement(text));
            word.Setup(w => w.CreateElement(It.IsAny<DataTable>())).Returns((DataTable table) => new WordTableElement(table));
            word.Setup(w => w.ReplaceRange(Window, It.IsAny<IWordRange>(), It.IsAny<IEnumerable<IWordElement>>()))
                .Callback((int _, IWordRange _, IEnumerable<IWordElement> e) => elements.AddRange(e)).Returns(written);
            var plain = new PlainElementsDataTable();
            plain.Columns.Add("Total");
            plain.Rows.Add("12");
            var selection = new WordDocumentRange { Range = new WordRange { Elements = new[] { new WordTextElement("x") } } };

            await WordService(word.Object).WriteSchemaAsync(_node, selection, new[] { plain, Table(new[] { "A" }, new[] { "1" }) }, CancellationToken.None);

            Assert.Equal("Total: 12", ((IWordTextElement)elements[0]).Text);
            Assert.Equal(new object[] { "A" }, ((IWordTableElement)elements[1]).Table.Rows[0].ItemArray);
            Assert.Same(written, selection.Range);
            word.Verify(w => w.Select(Window, 80, 80));
        }

        [Fact]
        public async Task Word_export_of_a_file_passes_one_based_pages_and_gives_the_temp_pdf()
        {
            var word = new Mock<IWordClient>();

            var pdf = await WordService(word.Object).ExportToPdfAsync("in.docx", 0, 2, CancellationToken.None);

            Assert.Equal("UiPath_ClipboardAI_Last_1.pdf", pdf);
            word.Verify(w => w.ExportToPdf("in.docx", pdf, 1, 3));
        }

        [Fact]
        public async Task Services_do_nothing_while_their_package_is_missing()
        {
            _packages.IsWordAvailable = false;
            var word = new Mock<IWordClient>(MockBehavior.Strict);

            Assert.Null(await WordService(word.Object).ExportToPdfAsync(_node, CancellationToken.None));
        }

        [Fact]
        public async Task PowerPoint_export_of_the_open_presentation_reports_its_slides()
        {
            var ppt = new Mock<IPowerPointClient>();
            ppt.Setup(p => p.GetSelection(Window)).Returns(Mock.Of<IPowerPointRange>(r => r.SlideCount == 9 && r.SlideNumber == 4));

            var result = await PowerPointService(ppt.Object).ExportToPdfAsync(_node, CancellationToken.None);

            ppt.Verify(p => p.ExportToPdf(Window, "UiPath_ClipboardAI_Last_1.pdf", 0, 0));
            Assert.Equal((9, 4), (result.PageCount, result.CurrentPage));
        }

        [Theory]
        [InlineData(new[] { "Name" }, new[] { "Ann" })]
        [InlineData(new[] { "Name", "Age" }, new[] { "Ann", "30" })]
        public async Task PowerPoint_write_into_a_selected_table_with_a_header_inserts_the_matching_values(string[] sourceColumns, string[] sourceValues)
        {
            var ppt = new Mock<IPowerPointClient>();
            var slideTable = Mock.Of<IPowerPointTableElement>(t => t.Table == Table(new[] { "c1", "c2" }, new[] { "City", "Name" }));
            DataTable inserted = null;
            ppt.Setup(p => p.Insert(Window, 3, slideTable, It.IsAny<DataTable>())).Callback((int _, int _, IPowerPointTableElement _, DataTable t) => inserted = t);
            var selection = new PowerPointDocumentRange { Range = Mock.Of<IPowerPointRange>(r => r.SlideNumber == 3 && r.Elements == new IPowerPointElement[] { slideTable }) };

            // A source column the slide table lacks ("Age") is skipped.
            await PowerPointService(ppt.Object).WriteSchemaAsync(_node, selection, new[] { Table(sourceColumns, sourceValues) }, CancellationToken.None);

            Assert.Equal(new object[] { DBNull.Value, "Ann" }, inserted.Rows.Cast<DataRow>().Single().ItemArray);
        }

        [Fact]
        public async Task PowerPoint_write_refuses_a_selection_read_by_another_integration()
        {
            var service = PowerPointService(Mock.Of<IPowerPointClient>());

            await Assert.ThrowsAsync<ArgumentException>(() => service.WriteSchemaAsync(_node, new WordDocumentRange(), new DataTable[0], CancellationToken.None));
        }

        [Fact]
        public async Task Excel_schema_of_a_selection_reads_the_range_and_keeps_where_to_write()
        {
            var excel = ExcelClient();
            excel.Setup(e => e.GetSelectedRangeAddressFromExcelWindow(7, Window)).Returns(new SelectedExcelAddress { SheetName = "Sheet1", LocalAddress = "B2:C3" });
            excel.Setup(e => e.ReadRange(It.Is<ReadRangeOptions>(o => o.ProcessId == 7 && o.LocalAddress == "B2:C3" && o.ReadMode == ReadRangeMode.ReadHeaderAndData)))
                .Returns(new ExcelRangeData { DataTable = Table(new[] { "Id", "Name" }, new[] { "1", "Ann" }, new[] { "", "" }), RangeAddress = "Sheet1!B2:C4", WriteAddress = "Sheet1!B5" });
            var service = ExcelService(excel.Object);

            var schema = await service.GetSchemaBySelectionAsync(_node, service.GetRangeAddress(_node), Operation.Copy, CancellationToken.None);

            var info = (ExcelDataTableInfo)schema.DetectionData;
            Assert.Equal((1, "Sheet1!B5", Window), (info.DataTable.Rows.Count, info.WriteAddress, info.WindowHandle));
            Assert.Equal(new[] { "Id", "Name" }, schema.Tables.Single().GetRow(0).Select(c => c.ColumnName));
        }

        [Fact]
        public async Task Excel_write_of_several_tables_pastes_each_below_the_last_with_headers_into_an_empty_target()
        {
            var excel = ExcelClient();
            var pasted = new List<(string Address, PasteDataTableMode Mode)>();
            excel.Setup(e => e.PasteDataTable(7, Window, It.IsAny<DataTable>(), It.IsAny<string>(), It.IsAny<PasteDataTableMode>()))
                .Callback((int _, int? _, DataTable _, string address, PasteDataTableMode mode) => pasted.Add((address, mode)));
            var target = new Schema(DetectionType.Excel) { DetectionData = new ExcelDataTableInfo { ProcessId = 7, WindowHandle = Window, WriteAddress = "Sheet1!B2:D9" } };

            await ExcelService(excel.Object).WriteSchemaAsync(new SchemaMatching { TargetSchema = target },
                new[] { Table(new[] { "A" }, new[] { "1" }, new[] { "2" }), Table(new[] { "B" }, new[] { "3" }) }, CancellationToken.None);

            Assert.Equal(new[] { ("Sheet1!B2", PasteDataTableMode.WriteRangeAndHeaders), ("Sheet1!B7", PasteDataTableMode.WriteRangeAndHeaders) }, pasted);
        }

        [Fact]
        public async Task Excel_schema_of_a_workbook_file_reads_the_given_range_without_empty_rows()
        {
            var excel = ExcelClient();
            excel.Setup(e => e.ReadRange("book.xlsx", It.Is<ReadRangeOptions>(o => o.SheetName == "Data" && o.LocalAddress == "A1:B3")))
                .Returns(new ExcelRangeData { DataTable = Table(new[] { "Id", "Name" }, new[] { "", "" }, new[] { "2", "Bo" }) });

            var schema = await ExcelService(excel.Object).GetSchemaByFilePathAsync("book.xlsx", new SheetRangeAddress("Data", "A1:B3"), CancellationToken.None);

            Assert.Equal("2", ((ExcelDataTableInfo)schema.DetectionData).DataTable.Rows.Cast<DataRow>().Single()["Id"]);
        }

        [Fact]
        public async Task Excel_selection_area_is_the_selected_cells_widened_and_clipped_to_the_window()
        {
            var excel = ExcelClient();
            excel.Setup(e => e.GetSelectedRangeAddressFromExcelWindow(7, Window)).Returns(new SelectedExcelAddress { Border = new Rectangle(100, 100, 50, 20) });

            var area = await ExcelService(excel.Object, new Rectangle(0, 0, 140, 500)).GetSelectionAreaOnScreen(_node, CancellationToken.None);

            Assert.Equal(new Rectangle(88, 88, 52, 44), area);
        }

        [Fact]
        public void Registry_gives_each_office_service_over_the_host_services()
        {
            var container = new ServiceContainer();
            container.RegisterSingleton<IExternalPackagesService>(_ => _packages);
            container.RegisterSingleton(_ => _driverAsync.Object);
            container.RegisterSingleton(_ => _files.Object);
            container.RegisterSingleton(_ => Mock.Of<IDriverService>());
            container.RegisterSingleton<ITaggedLoggerFactory>(_ => new TaggedLoggerFactory());

            ServiceRegistry.Register(container);

            Assert.True(container.Get<IExcelService>().IsEnabled);
            Assert.IsType<WordService>(container.Get<IWordService>());
            Assert.IsType<PowerPointService>(container.Get<IPowerPointService>());
        }

        private WordService WordService(IWordClient client) =>
            new WordService(_driverAsync.Object, _files.Object, _packages, new Factory<IWordClient>(client));

        private PowerPointService PowerPointService(IPowerPointClient client) =>
            new PowerPointService(_driverAsync.Object, _files.Object, _packages, new Factory<IPowerPointClient>(client));

        private ExcelService ExcelService(IExcelClient client, Rectangle? window = null)
        {
            var driver = new Mock<IDriverService>();
            driver.Setup(d => d.GetPosition(_node)).Returns(window);
            driver.Setup(d => d.GetAttribute<int>(_node, UiNodeAttribute.ProcessId)).Returns(7);
            driver.Setup(d => d.GetTopParent(_node)).Returns(_node);
            driver.Setup(d => d.GetAttribute<int>(_node, UiNodeAttribute.WindowHandle)).Returns(Window);
            return new ExcelService(new ExcelClientBuilder(driver.Object, new TaggedLoggerFactory(), new Factory<IExcelClient>(client)), _packages);
        }

        private static Mock<IExcelClient> ExcelClient() => new Mock<IExcelClient>();

        private static DataTable Table(string[] columns, params string[][] rows)
        {
            var table = new DataTable();
            columns.ToList().ForEach(c => table.Columns.Add(c));
            rows.ToList().ForEach(r => table.Rows.Add(r));
            return table;
        }

        private sealed class Packages : IExternalPackagesService
        {
            public bool IsExcelAvailable { get; set; } = true;

            public bool IsWordAvailable { get; set; } = true;

            public bool IsPowerPointAvailable { get; set; } = true;

            public bool IsRobotClientAvailable => false;

            public bool IsOidcClientAvailable => false;

            public bool IsDriverExtensionsAvailable => false;

            public void Initialize(string[] assemblyPaths)
            {
            }

            public void EnableAll()
            {
            }
        }

        private sealed class Factory<T> : IWordClientFactory, IPowerPointClientFactory, IExcelIntegrationFactory
        {
            private readonly T _client;

            public Factory(T client) => _client = client;

            IWordClient IWordClientFactory.Create() => (IWordClient)_client;

            IPowerPointClient IPowerPointClientFactory.Create() => (IPowerPointClient)_client;

            IExcelClient IExcelIntegrationFactory.CreateExcelClient() => (IExcelClient)_client;
        }
    }
}
