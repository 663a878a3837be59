/*
 * Keeps a document's content in fields instead of files: the original content, DOM and raw text
 * are fixed at construction, while results, classifier results, exception report, custom data and
 * optimized PDF can be replaced through the Store methods and read back by the getters. Nothing is
 * serialized or mapped; each object is returned as it was passed in, and each Task is already
 * completed.
 */
using System;
using System.Threading.Tasks;

using UiPath.TorvaVio.Data.Contracts;
using UiPath.TorvaVio.Data.DocumentModel;
using UiPath.TorvaVio.Data.Extraction;
using UiPath.TorvaVio.Utils;

using ClassificationResult = UiPath.DocumentProcessing.Contracts.Classification.ClassifierResult;
using ExceptionReport = UiPath.DocumentUnderstanding.Contracts.Exception.ExceptionReport;

namespace UiPath.TorvaVio.Data.Providers.Memory
{
    // A simple content provider that gets all data from memory. This is useful mainly for unit-testing.
    //
    internal class MemoryContentProvider : IContentProvider
    {
        private readonly Content _content;
        private readonly TokenizedDocument _dom;
        private readonly string _rawText;

        private string _customSerializedData;
        private Content _optimizedContent;
        private ExtractedData _extractedData;
        private ClassificationResult _classifierResult;
        /// <summary>
        /// No constructor parameter sets this, so GetExceptionReport returns null until
        /// StoreExceptionReport is called.
        /// </summary>
        private ExceptionReport _exceptionReport;

        public MemoryContentProvider(Content content, 
                ExtractedData extractionResults, 
                ClassificationResult classifierResult, 
                TokenizedDocument dom, 
                string rawText,
                string customSerializedData = null)
        {
            _content = content;
            // Starts null so GetOriginal returns the original content until StoreOptimizedPdf
            // stores a non-null one.
            _optimizedContent = null;
            _extractedData = extractionResults;
            _classifierResult = classifierResult;
            _dom = dom;
            _rawText = rawText;
            _customSerializedData = customSerializedData;
        }

        public Task<TokenizedDocument> GetDom(OperationContext context)
        {
            return Task.FromResult(_dom);
        }

        public Task<Content> GetOriginal(OperationContext context)
        {
            // As with the disk provider, an optimized PDF replaces the original once present.
            return HasOptimizedPdf(context) ? Task.FromResult(_optimizedContent) : Task.FromResult(_content);
        }

        public Task<ExtractedData> GetResults(OperationContext context)
        {
            return Task.FromResult(_extractedData);
        }

        public Task<ClassificationResult> GetClassifierResults(OperationContext context)
        {
            return Task.FromResult(_classifierResult);
        }

        public Task<ExceptionReport> GetExceptionReport(OperationContext context)
        {
            return Task.FromResult(_exceptionReport);
        }

        public Task<string> GetText(OperationContext context)
        {
            return Task.FromResult(_rawText);
        }

        public Task<string> GetCustomSerializedData(OperationContext context)
        {
            return Task.FromResult(_customSerializedData);
        }

        public Task StoreResults(ExtractedData data, OperationContext context)
        {
            // Replaces the results returned by later GetResults calls.
            _extractedData = data;
            // Task.FromResult(0) serves as an already completed Task for the non-generic return
            // type.
            return Task.FromResult(0);
        }

        public Task StoreClassifierResults(ClassificationResult data, OperationContext context)
        {
            _classifierResult = data;
            return Task.FromResult(0);
        }

        public Task StoreExceptionReport(ExceptionReport exceptionReport, OperationContext context)
        {
            _exceptionReport = exceptionReport;
            return Task.CompletedTask;
        }
        public Task StoreOptimizedPdf(Content content, OperationContext context)
        {
            // Storing null makes HasOptimizedPdf false again, so GetOriginal goes back to the
            // original content.
            _optimizedContent = content;
            return Task.FromResult(0);
        }

        public bool HasOptimizedPdf(OperationContext context)
        {
            // Presence means only that the field is non-null; the context is not used.
            return _optimizedContent != null;
        }

        public Task StoreCustomSerializedData(string data, OperationContext context)
        {
            _customSerializedData = data;
            return Task.FromResult(0);
        }
    }
}
