extern alias P084;
extern alias P361;
using System;
using System.Threading;
using System.Threading.Tasks;
using P361::UiPath.TorvaVio.ClassificationStation;
using P084::UiPath.TorvaVio.Data;
using P084::UiPath.TorvaVio.Data.Contracts;
using P084::UiPath.TorvaVio.Data.DocumentModel;
using P084::UiPath.TorvaVio.Data.Extraction;
using UiPath.DocumentProcessing.Contracts.Classification;
using UiPath.DocumentProcessing.Contracts.Results;
using UiPath.DocumentUnderstanding.Contracts.Exception;
using Xunit;

namespace Enterprise.Tests.P361
{
    public class ClassificationResultsProviderTests
    {
        /// <summary>The content store the provider reads and writes; a failing one throws on every store.</summary>
        private sealed class Store : IContentProvider
        {
            public bool Fail;
            public ClassifierResult Classifier;
            public ExceptionReport Report;

            public Task<ClassifierResult> GetClassifierResults(OperationContext context) =>
                Fail ? throw new InvalidOperationException("store down") : Task.FromResult(Classifier);
            public Task StoreClassifierResults(ClassifierResult data, OperationContext context) =>
                Fail ? throw new InvalidOperationException("store down") : Task.FromResult(Classifier = data);
            public Task StoreExceptionReport(ExceptionReport exceptionReport, OperationContext context) =>
                Fail ? throw new InvalidOperationException("store down") : Task.FromResult(Report = exceptionReport);

            public Task<Content> GetOriginal(OperationContext context) => throw new NotSupportedException();
            public Task<string> GetText(OperationContext context) => throw new NotSupportedException();
            public Task<TokenizedDocument> GetDom(OperationContext context) => throw new NotSupportedException();
            public Task<ExtractedData> GetResults(OperationContext context) => throw new NotSupportedException();
            public Task<ExceptionReport> GetExceptionReport(OperationContext context) => throw new NotSupportedException();
            public Task<string> GetCustomSerializedData(OperationContext context) => throw new NotSupportedException();
            public Task StoreResults(ExtractedData data, OperationContext context) => throw new NotSupportedException();
            public Task StoreOptimizedPdf(Content content, OperationContext context) => throw new NotSupportedException();
            public bool HasOptimizedPdf(OperationContext context) => false;
            public Task StoreCustomSerializedData(string data, OperationContext context) => throw new NotSupportedException();
        }

        private static readonly OperationContext Context = new OperationContext("doc", CancellationToken.None);

        [Fact]
        public async Task Classification_data_is_loaded_and_submitted_through_the_store()
        {
            var store = new Store();
            var provider = new ClassificationResultsProvider(store);
            var result = new ClassifierResult(new[] { new ClassificationResult { DocumentTypeId = "invoice", Confidence = 0.9f } });

            var submitted = await provider.SubmitClassificationData(Context, result);

            Assert.True(submitted.IsSuccessful);
            Assert.Same(result, submitted.SubmitResult);
            Assert.Same(result, await provider.GetClassificationData(Context));
        }

        [Fact]
        public async Task Exception_report_is_stored()
        {
            var store = new Store();
            var report = new ExceptionReport { DocumentId = "doc", Reason = "blurred" };

            var submitted = await new ClassificationResultsProvider(store).SubmitExceptionReport(Context, report);

            Assert.True(submitted.IsSuccessful);
            Assert.Same(report, store.Report);
        }

        [Fact]
        public async Task Store_failures_become_failed_results_on_submit_but_are_thrown_on_load()
        {
            var provider = new ClassificationResultsProvider(new Store { Fail = true });

            var classification = await provider.SubmitClassificationData(Context, new ClassifierResult());
            var report = await provider.SubmitExceptionReport(Context, new ExceptionReport());

            Assert.False(classification.IsSuccessful);
            Assert.Equal(P361::UiPath.TorvaVio.ClassificationStation.Properties.UiPath_TorvaVio_ClassificationStation.FieldClassification_ThereWasAnErrorSubmittingTheClassificationData, classification.ErrorMessage);
            Assert.False(report.IsSuccessful);
            Assert.Equal(P361::UiPath.TorvaVio.ClassificationStation.Properties.UiPath_TorvaVio_ClassificationStation.Document_ExceptionReportSaveFailedMessage, report.ErrorMessage);
            await Assert.ThrowsAsync<InvalidOperationException>(() => provider.GetClassificationData(Context));
        }

        [Fact]
        public void A_store_is_required()
        {
            Assert.ThrowsAny<ArgumentException>(() => new ClassificationResultsProvider(null));
        }
    }
}
