extern alias P084;

using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using P084::UiPath.Semantic.Activities.Configuration;
using P084::UiPath.Semantic.Activities.Services;
using P084::UiPath.Semantic.Activities.Services.Contracts;
using UiPath.UIAutomationNext.Contracts;
using Xunit;

namespace Enterprise.Tests.P275
{
    /// <summary>
    /// The PDF service sits behind the PDF component's licence: without a valid licence (none is ever valid
    /// here) the registry hands out the no-op service, whose empty answers send the callers to their image
    /// and OCR paths.
    /// </summary>
    public class PdfServiceGateTests
    {
        [Fact]
        public async Task Registry_GivesTheNoOpPdfServiceWhileThePdfComponentIsUnlicensed()
        {
            Assert.Throws<LicenseException>(() => P084::UiPath.Semantic.Activities.Licensing.PdfLicenseManager.EnsureValidLicense());
            Assert.False(PdfServiceLibrary.IsEnabled);

            var container = new ServiceContainer();
            ServiceRegistry.Register(container);
            var pdfService = container.Get<IPdfService>();

            Assert.IsType<PdfServiceNoImpl>(pdfService);
            Assert.Null(await pdfService.GetDocumentTextAsync("form.pdf", 0, 1, CancellationToken.None));
            Assert.Null(await pdfService.GetSchemaWithDOMAsync("form.pdf", null, CancellationToken.None));
            Assert.IsType<ProcessService>(container.Get<IProcessService>());
        }
    }
}
