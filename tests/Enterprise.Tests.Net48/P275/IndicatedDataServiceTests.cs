extern alias P084;

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using Moq;
using P084::UiPath.Semantic.Activities.Models;
using P084::UiPath.Semantic.Activities.Services;
using P084::UiPath.Semantic.Activities.Services.Contracts;
using UiPath.Shared.Text;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Models.CV;
using Xunit;

namespace Enterprise.Tests.P275
{
    /// <summary>
    /// The text of an indicated element: the file it shows (a PDF's text layer, a text file, an image file's OCR)
    /// when the element is wholly visible, else the OCR of the captured image, row by row.
    /// </summary>
    public class IndicatedDataServiceTests
    {
        private readonly Mock<IDriverService> _driver = new Mock<IDriverService>();
        private readonly Mock<IFileSystemService> _files = new Mock<IFileSystemService>();
        private readonly ComputerVision _vision = new ComputerVision();

        [Fact]
        public async Task GetText_ReadsTheTextFileThatAWhollyVisibleElementShows()
        {
            var text = "Invoice 42";
            _files.Setup(f => f.TryReadAllText("C:/docs/invoice.txt", out text)).Returns(true);

            var result = await Service().GetTextAsync(Data("C:/docs/invoice.txt", visible: true), CancellationToken.None);

            Assert.Equal("Invoice 42", result.Text);
            Assert.Equal(0, _vision.Calls);
        }

        [Fact]
        public async Task GetText_ReadsAPartlyHiddenElementFromItsImageByRowsLeavingOutTheWholeTextEntry()
        {
            _vision.Words = new IWordInfo[]
            {
                new WordInfo("Hello world Bye", new Rectangle(0, 0, 100, 40)),
                new WordInfo("world", new Rectangle(50, 0, 40, 10)), new WordInfo("Hello", new Rectangle(0, 0, 40, 10)),
                new WordInfo("Bye", new Rectangle(0, 30, 30, 10)),
            };

            var result = await Service().GetTextAsync(Data("C:/docs/invoice.txt", visible: false), CancellationToken.None);

            Assert.Equal("Hello world" + Environment.NewLine + "Bye", result.Text);
            _files.Verify(f => f.TryReadAllText(It.IsAny<string>(), out It.Ref<string>.IsAny), Times.Never);
        }

        [Fact]
        public async Task GetText_IsNoneForAnUnreadablePdfWithoutCapturedImage()
        {
            var data = new IndicatedData { Node = Mock.Of<IUiNodeX>(), FilePath = "C:/docs/scan.pdf" };
            _driver.Setup(d => d.GetClippingRegion(It.IsAny<IUiNodeX>())).Returns((Rectangle?)null);

            Assert.Null(await Service().GetTextAsync(data, CancellationToken.None));
            Assert.Equal(0, _vision.Calls);
        }

        private IndicatedDataService Service() =>
            new IndicatedDataService(new PdfServiceNoImpl(), Mock.Of<IImageService>(), _vision, _files.Object, null, new DefaultConfigService(), _driver.Object);

        private IndicatedData Data(string filePath, bool visible)
        {
            _driver.Setup(d => d.GetClippingRegion(It.IsAny<IUiNodeX>())).Returns(visible ? (Rectangle?)null : new Rectangle(0, 0, 10, 10));
            return new IndicatedData { Node = Mock.Of<IUiNodeX>(), FilePath = filePath, ImageBase64 = "aW1hZ2U=" };
        }

        private sealed class ComputerVision : IComputerVisionService
        {
            public IWordInfo[] Words { get; set; }

            public int Calls { get; private set; }

            public Task<IEnumerable<IWordInfo[]>> GetOCRAsync(string[] imagesBase64, CancellationToken token)
            {
                Calls++;
                return Task.FromResult<IEnumerable<IWordInfo[]>>(new[] { Words });
            }

            public Task<ICvAnalysisResponse> GetAnalysisAsync(IndicateElementData indicateElementData, CvAnalysisType analysisType, CancellationToken token) =>
                throw new NotSupportedException();

            public Task TryUpdateImageAsync(IndicateElementData data, CancellationToken token) => throw new NotSupportedException();
        }
    }
}
