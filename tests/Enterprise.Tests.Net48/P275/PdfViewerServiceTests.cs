extern alias P084;

using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Moq;
using P084::UiPath.Semantic.Activities.Enums;
using P084::UiPath.Semantic.Activities.Models;
using P084::UiPath.Semantic.Activities.Services;
using P084::UiPath.Semantic.Activities.Services.Contracts;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Models;
using Xunit;

namespace Enterprise.Tests.P275
{
    /// <summary>
    /// The PDF file that a viewer window shows, for viewers whose server definition asks for it: Acrobat names
    /// it, other viewers are matched by their title against the PDF files that their process holds open.
    /// </summary>
    public class PdfViewerServiceTests
    {
        private readonly Mock<IDriverService> _driver = new Mock<IDriverService>();
        private readonly IUiNodeX _window = Mock.Of<IUiNodeX>();

        public PdfViewerServiceTests()
        {
            _driver.Setup(d => d.GetTopParent(_window)).Returns(_window);
            _driver.Setup(d => d.GetOpenFiles(_window)).Returns(new[] { "C:/docs/report.pdf", "C:/docs/report.pdf.txt", "C:/docs/other.pdf" });
        }

        [Fact]
        public async Task GetOpenFile_MatchesTheViewersTitleWithAnOpenPdfFile()
        {
            Title("report.pdf - Foxit PDF Reader");

            Assert.Equal("C:/docs/report.pdf", await Service().GetOpenFileAsync(_window, "FoxitPDFReader.exe", CancellationToken.None));
            Assert.Null(await Service().GetOpenFileAsync(_window, "notepad.exe", CancellationToken.None));
        }

        [Fact]
        public async Task GetOpenFile_IsUnknownWhenNoFileNameFitsTheTitleAndThePdfComponentIsUnlicensed()
        {
            Title("Quarterly Report - Foxit PDF Reader");

            Assert.Null(await Service().GetOpenFileAsync(_window, "foxitpdfreader.exe", CancellationToken.None));
        }

        private void Title(string title) =>
            _driver.Setup(d => d.GetAttribute<string>(_window, It.IsAny<UiNodeAttribute>())).Returns(title);

        private PdfViewerService Service()
        {
            var files = new Mock<IFileSystemService>();
            files.Setup(f => f.GetFileNameSafe(It.IsAny<string>())).Returns((string path) => Path.GetFileName(path));
            return new PdfViewerService(_driver.Object, Mock.Of<IDriverAsyncService>(), new PdfServiceNoImpl(), files.Object,
                new UiPath.UIAutomationNext.Logger.TaggedLoggerFactory(), new ViewerDefinitions(), new TelemetryServiceNoImpl(), new DefaultConfigService(), Mock.Of<IUiHighlightService>());
        }

        /// <summary>The server's viewer definitions: Foxit's path is inferred.</summary>
        private sealed class ViewerDefinitions : IServerConfigurationService
        {
            public Task LoadAsync() => Task.CompletedTask;

            public void Initialize(bool isIntegratedMode)
            {
            }

            public Task<T> GetAsync<T>(ServerConfigurationKey key, CancellationToken token = default) where T : class =>
                Task.FromResult(key == ServerConfigurationKey.PdfViewers
                    ? new PdfViewerDefinitions { Definitions = new[] { new PdfViewerDefinition { App = "foxitpdfreader.exe", InferPdfFilePath = true } } } as T
                    : null);
        }
    }
}
