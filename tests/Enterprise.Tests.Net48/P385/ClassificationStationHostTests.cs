extern alias P084;
extern alias P361;
using System;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using P084::UiPath.TorvaVio.Data;
using P084::UiPath.TorvaVio.Data.Providers;
using P084::UiPath.TorvaVio.Data.Providers.Memory;
using P084::UiPath.TorvaVio.Data.Taxonomy;
using P361::UiPath.TorvaVio.ClassificationStation;
using UiPath.DocumentProcessing.Contracts.Classification;
using UiPath.DocumentUnderstanding.Contracts.Exception;
using UiPath.TorvaVio.ClassificationStation.Host.Local;
using UiPath.TorvaVio.ClassificationStation.Host.Local.Modules;
using UiPath.TorvaVio.Host.Local.Infrastructure;
using UiPath.TorvaVio.Localization;
using Xunit;
using ContractTaxonomy = UiPath.DocumentProcessing.Contracts.Taxonomy.DocumentTaxonomy;

namespace Enterprise.Tests.P385
{
    /// <summary>
    /// The station's window (WPF and the browser) doesn't run here; the page's document module and
    /// the service's read-back of the outcome are tested through the host's own classes.
    /// </summary>
    public class ClassificationStationHostTests
    {
        private const string DocumentId = "doc-1";

        private static ClassifierResult Classified() =>
            new ClassifierResult(new[] { new ClassificationResult { DocumentTypeId = "invoice", DocumentId = DocumentId, Confidence = 0.9f } });

        private static MemoryContentProvider Store(ClassifierResult result, string text = "Invoice 42") =>
            new MemoryContentProvider(null, null, result, null, text);

        private static DocumentInfoProvider Info(MemoryContentProvider store) =>
            new DocumentInfoProvider(store, new MemoryTaxonomyProvider(TaxonomyContractMapper.Map(new ContractTaxonomy())));

        private static DocumentModule Documents(MemoryContentProvider store) =>
            // The window is only closed after a successful submit (WPF); the reads don't touch it.
            new DocumentModule(Info(store), new ClassificationResultsProvider(store), (WindowService)FormatterServices.GetUninitializedObject(typeof(WindowService)));

        [Fact]
        public void Document_module_reads_text_types_and_classification_and_reports_missing_content()
        {
            var module = Documents(Store(Classified()));

            Assert.Equal("Invoice 42", module.GetText(DocumentId));
            Assert.Equal("[]", module.GetDocTypes(DocumentId));
            Assert.Equal("invoice", (string)JObject.Parse(module.GetClassificationData(DocumentId))["Classifications"][0]["DocumentTypeId"]);

            var missing = Assert.Throws<ClassificationStationException>(() => Documents(Store(null)).GetClassificationData(DocumentId));
            Assert.Equal("The content was not found.", missing.Message);
            Assert.ThrowsAny<ArgumentException>(() => module.SubmitClassificationData(DocumentId, ""));
        }

        [Fact]
        public async Task Service_reads_back_the_classification_or_the_reported_exception()
        {
            var store = Store(Classified());
            var service = new ClassificationStationService("invoice.pdf", DocumentId, store, new TranslationService(), Info(store),
                new ClassificationResultsProvider(store), "/tmp/classification-station");

            Assert.Equal("invoice", (await service.GetResult()).Classifications[0].DocumentTypeId);
            Assert.Equal("Unable to retrieve the exception report.", (await service.CreateException()).Message);

            await store.StoreExceptionReport(new ExceptionReport { DocumentId = DocumentId, Reason = "unreadable" }, new OperationContext(DocumentId, default));
            Assert.Equal("Document doc-1 was reported as an exception: unreadable", (await service.CreateException()).Message);

            await store.StoreClassifierResults(null, new OperationContext(DocumentId, default));
            var none = await Assert.ThrowsAsync<ClassificationStationException>(() => service.GetResult());
            Assert.Equal("Unable to retrieve the classification results.", none.Message);
        }
    }
}
