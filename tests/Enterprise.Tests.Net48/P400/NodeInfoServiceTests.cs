extern alias P084;

using System;
using System.Threading;
using System.Threading.Tasks;
using Moq;
using UiPath.ClipboardAI.Services;
using P084::UiPath.Semantic.Activities.Services.Contracts;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Enums;
using UiPath.UIAutomationNext.Models;
using Xunit;

namespace Enterprise.Tests.P400
{
    /// <summary>The local file that a node shows: a PDF viewer's open file first, else a browser's file address.</summary>
    public class NodeInfoServiceTests
    {
        private readonly Mock<IUiNodeX> _tab = new Mock<IUiNodeX>();
        private readonly Mock<IUiNodeX> _browser = new Mock<IUiNodeX>();
        private readonly Mock<IDriverService> _driver = new Mock<IDriverService>();
        private readonly Mock<IUrlFilterService> _urlFilter = new Mock<IUrlFilterService>();
        private readonly Mock<IFileSystemService> _fileSystem = new Mock<IFileSystemService>();

        public NodeInfoServiceTests()
        {
            _driver.Setup(d => d.GetAttribute<string>(_tab.Object, UiNodeAttribute.Application)).Returns("chrome.exe");
            _driver.Setup(d => d.GetBrowserType(_tab.Object)).Returns(NBrowserType.Chrome);
            _driver.Setup(d => d.GetBrowserNode(_tab.Object)).Returns(_browser.Object);
            _driver.Setup(d => d.GetAttribute<string>(_browser.Object, UiNodeAttribute.Url)).Returns("file:///tmp/my%20invoice.pdf");
            _urlFilter.Setup(f => f.EnsureValid(It.IsAny<string>())).Returns(Task.CompletedTask);
        }

        [Fact]
        public async Task A_browser_tab_with_a_local_pdf_gives_its_path_decoded_where_the_address_form_is_no_file()
        {
            var service = new NodeInfoService(_driver.Object, _urlFilter.Object, new PdfViewer(null), _fileSystem.Object);

            Assert.Equal("/tmp/my invoice.pdf", await service.GetNodeFilePathAsync(_tab.Object, CancellationToken.None));
            Assert.Equal(@"C:\docs\a.pdf", await new NodeInfoService(_driver.Object, _urlFilter.Object, new PdfViewer(@"C:\docs\a.pdf"), _fileSystem.Object)
                .GetNodeFilePathAsync(_tab.Object, CancellationToken.None));
        }

        [Fact]
        public async Task No_file_for_a_refused_address_an_unknown_browser_or_another_file_type()
        {
            _urlFilter.Setup(f => f.EnsureValid(It.IsAny<string>())).ThrowsAsync(new InvalidOperationException("blocked"));
            var service = new NodeInfoService(_driver.Object, _urlFilter.Object, new PdfViewer(null), _fileSystem.Object);
            Assert.Null(await service.GetNodeFilePathAsync(_tab.Object, CancellationToken.None));

            _urlFilter.Setup(f => f.EnsureValid(It.IsAny<string>())).Returns(Task.CompletedTask);
            _driver.Setup(d => d.GetAttribute<string>(_browser.Object, UiNodeAttribute.Url)).Returns("file:///tmp/notes.txt");
            Assert.Null(await service.GetNodeFilePathAsync(_tab.Object, CancellationToken.None));

            _driver.Setup(d => d.GetBrowserType(_tab.Object)).Returns(NBrowserType.Undefined);
            Assert.Null(await service.GetNodeFilePathAsync(_tab.Object, CancellationToken.None));
            Assert.Null(await service.GetNodeFilePathAsync(null, CancellationToken.None));
        }

        private sealed class PdfViewer : IPdfViewerService
        {
            private readonly string _openFile;

            public PdfViewer(string openFile) => _openFile = openFile;

            public Task<string> GetOpenFileAsync(IUiNodeX node, string processName, CancellationToken token) => Task.FromResult(_openFile);

            public Task<int> GetPageIndexAsync(IUiNodeX node, string processName, CancellationToken token) => Task.FromResult(0);
        }
    }
}
