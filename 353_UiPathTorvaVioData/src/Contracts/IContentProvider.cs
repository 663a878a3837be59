/*
 * Declares asynchronous access to the stored artifacts of one processing operation, each looked up
 * through an OperationContext. The artifacts are the original content, the plain text, the
 * tokenized document, extraction and classifier results, the exception report and a custom
 * serialized string. Results, classifier results, exception reports and custom data have matching
 * Store methods.
 */
using System.Threading.Tasks;
using UiPath.DocumentUnderstanding.Contracts.Exception;
using UiPath.TorvaVio.Data.DocumentModel;
using UiPath.TorvaVio.Data.Extraction;
using UiPath.DocumentProcessing.Contracts.Classification;

namespace UiPath.TorvaVio.Data.Contracts
{
    internal interface IContentProvider
    {
        Task<Content> GetOriginal(OperationContext context);
        Task<string> GetText(OperationContext context);
        Task<TokenizedDocument> GetDom(OperationContext context);
        Task<ExtractedData> GetResults(OperationContext context);
        Task<ClassifierResult> GetClassifierResults(OperationContext context);
        Task<ExceptionReport> GetExceptionReport(OperationContext context);
        Task<string> GetCustomSerializedData(OperationContext context);
        Task StoreResults(ExtractedData data, OperationContext context);
        Task StoreClassifierResults(ClassifierResult data, OperationContext context);
        Task StoreExceptionReport(ExceptionReport exceptionReport, OperationContext context);
        Task StoreOptimizedPdf(Content content, OperationContext context);
        /// <summary>
        /// This is the one synchronous member. It reports whether an optimized PDF exists for the
        /// context.
        /// </summary>
        bool HasOptimizedPdf(OperationContext context);
        Task StoreCustomSerializedData(string data, OperationContext context);
    }
}
