extern alias P084;
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using P084::UiPath.TorvaVio.Data;
using P084::UiPath.TorvaVio.Data.Extraction;
using P084::UiPath.TorvaVio.Data.Providers;
using P084::UiPath.TorvaVio.Data.Providers.Memory;
using P084::UiPath.TorvaVio.Data.Taxonomy;
using UiPath.DocumentProcessing.Contracts.Classification;
using UiPath.DocumentUnderstanding.Contracts.Exception;
using UiPath.TorvaVio.Host.Local.Infrastructure;
using UiPath.TorvaVio.Localization;
using UiPath.TorvaVio.ValidationStation.Host.Local;
using UiPath.TorvaVio.ValidationStation.Host.Local.Model.Exceptions;
using UiPath.TorvaVio.ValidationStation.Host.Local.Modules;
using UiPath.TorvaVio.ValidationStation.Host.Local.Providers;
using UiPath.TorvaVio.ValidationStation.Integration.TableProcessing;
using UiPath.TorvaVio.ValidationStation.Providers;
using Xunit;
using ContractTaxonomy = UiPath.DocumentProcessing.Contracts.Taxonomy.DocumentTaxonomy;

namespace Enterprise.Tests.P082
{
    /// <summary>
    /// The station's window (WPF and the browser) doesn't run here; the modules the page calls and
    /// the service's read-back of the outcome are tested through the host's own classes.
    /// </summary>
    public class ValidationStationHostTests
    {
        private const string DocumentId = "doc-1";

        private static MemoryContentProvider Store(string text = "Invoice 42") =>
            new MemoryContentProvider(null, new ExtractedData(DocumentId, 3, null), (ClassifierResult)null, null, text);

        private static MemoryTaxonomyProvider Taxonomy() =>
            new MemoryTaxonomyProvider(TaxonomyContractMapper.Map(new ContractTaxonomy()));

        private static DocumentModule Documents(MemoryContentProvider store)
        {
            var taxonomy = Taxonomy();
            // The window is only closed after a successful submit (WPF); the reads don't touch it.
            var window = (WindowService)FormatterServices.GetUninitializedObject(typeof(WindowService));
            return new DocumentModule(new DocumentInfoProvider(store, taxonomy), new DataProvider(store, taxonomy), new CustomizationsProvider(taxonomy), window);
        }

        private static ValidationStationService Service(MemoryContentProvider store, ITelemetryProvider telemetry)
        {
            var taxonomy = Taxonomy();
            return new ValidationStationService("invoice.pdf", DocumentId, store, TableProcessingDispatcherFactory.Create(), new TranslationService(),
                new DocumentInfoProvider(store, taxonomy), new DataProvider(store, taxonomy), new CustomizationsProvider(taxonomy), telemetry, "/tmp/extractioncms");
        }

        [Fact]
        public void Document_module_reads_text_and_results_and_reports_missing_content()
        {
            var module = Documents(Store());

            Assert.Equal("Invoice 42", module.GetText(DocumentId));
            Assert.Equal(DocumentId, (string)JObject.Parse(module.GetExtractedData(DocumentId))["DocumentId"]);

            var missing = Assert.Throws<Exception>(() => Documents(Store(text: null)).GetText(DocumentId));
            Assert.Equal("The content was not found.", missing.Message);
            Assert.ThrowsAny<ArgumentException>(() => module.GetText(""));
        }

        [Fact]
        public void Format_module_parses_derived_values_and_refuses_an_unknown_type()
        {
            var module = new FormatModule(TableProcessingDispatcherFactory.Create(), Store());

            var derived = JArray.Parse(module.GetDerivedParts("1,234.50", "en", "number", null));
            Assert.NotEmpty(derived);

            Assert.Equal("Unsupported type", Assert.Throws<Exception>(() => module.GetDerivedParts("x", "en", "Number", null)).Message);
        }

        [Fact]
        public void Telemetry_is_kept_per_document_and_empty_telemetry_is_refused()
        {
            var provider = new TelemetryProvider();
            var module = new TelemetryModule(provider);

            module.SubmitTelemetry(DocumentId, "{\"clicks\":1}");
            module.SubmitTelemetry(DocumentId, "{\"clicks\":2}");
            Assert.Equal("{\"clicks\":2}", module.GetTelemetry(DocumentId));

            Assert.ThrowsAny<ArgumentException>(() => module.SubmitTelemetry("doc-2", ""));
            Assert.Throws<System.Collections.Generic.KeyNotFoundException>(() => module.GetTelemetry("doc-2"));
        }

        [Fact]
        public void Translation_module_gives_the_station_texts()
        {
            var translations = new TranslationModule(new TranslationService()).GetTranslations().ToList();

            Assert.Contains(translations, t => t.Key == "WindowTitle");
        }

        [Fact]
        public async Task Service_reads_back_the_saved_results_or_the_reported_exception()
        {
            var store = Store();
            var telemetry = new TelemetryProvider();
            telemetry.SaveTelemetry(DocumentId, "{}");
            var service = Service(store, telemetry);

            Assert.Equal(3, (await service.GetResult()).ResultsVersion);
            Assert.Equal("{}", service.GetTelemetry());

            // No report stored: a plain exception, which the presenter throws.
            var noReport = await service.CreateException();
            Assert.IsType<Exception>(noReport);
            Assert.Equal("Unable to retrieve the exception report.", noReport.Message);

            await store.StoreExceptionReport(new ExceptionReport { DocumentId = DocumentId, Reason = "blurred" }, new OperationContext(DocumentId, default));
            var reported = await service.CreateException();
            Assert.IsType<ReportDocumentException>(reported);
            Assert.Equal("Document doc-1 was reported as an exception: blurred", reported.Message);

            await store.StoreResults(null, new OperationContext(DocumentId, default));
            Assert.Equal("Unable to retrieve the extraction results.", (await Assert.ThrowsAsync<Exception>(() => service.GetResult())).Message);
        }
    }
}
