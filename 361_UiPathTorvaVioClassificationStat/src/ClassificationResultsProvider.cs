/*
 * Passes classification results and exception reports between callers and an injected content
 * provider. Reads go straight through to the store. Writes catch any exception, trace it, and turn
 * it into a failed SubmitOperationResult carrying a localized message. On success they return the
 * same object that was passed in. The single store field is set once in the constructor and shared
 * by all three methods.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using UiPath.DocumentProcessing.Contracts.Classification;
using UiPath.DocumentUnderstanding.Contracts;
using UiPath.DocumentUnderstanding.Contracts.Exception;
using UiPath.TorvaVio.ClassificationStation.Properties;
using UiPath.TorvaVio.Data;
using UiPath.TorvaVio.Data.Contracts;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.ClassificationStation
{
    /// <summary>
    /// Loads and saves the classification results through the content store
    /// </summary>
    internal class ClassificationResultsProvider : IClassificationResultsProvider
    {
        private readonly IContentProvider _store;

        public ClassificationResultsProvider(IContentProvider store)
        {
            Check.NotNull(store, nameof(store));
            _store = store;
        }

        public async Task<ClassifierResult> GetClassificationData(OperationContext context)
        {
            // There is no try/catch here, unlike the submit methods, so a failure from the store
            // reaches the caller as an exception; ConfigureAwait(false) keeps the continuation off
            // the captured synchronization context.
            return await _store.GetClassifierResults(context).ConfigureAwait(false);
        }

        public async Task<SubmitOperationResult<ClassifierResult>> SubmitClassificationData(OperationContext context, ClassifierResult classifierResult)
        {
            try
            {
                await _store.StoreClassifierResults(classifierResult, context).ConfigureAwait(false);
                return SubmitOperationResult<ClassifierResult>.Success(classifierResult);
            }
            catch (Exception ex)
            {
                // The full exception text goes only to the trace output; the caller sees just the
                // fixed resource message.
                Trace.TraceError(ex.ToString());
                return SubmitOperationResult<ClassifierResult>.Fail(UiPath_TorvaVio_ClassificationStation.FieldClassification_ThereWasAnErrorSubmittingTheClassificationData);
            }
        }

        public async Task<SubmitOperationResult<ExceptionReport>> SubmitExceptionReport(OperationContext context, ExceptionReport exceptionReport)
        {
            try
            {
                // The store call takes the report first and the context second, the reverse of
                // this method's parameter order.
                await _store.StoreExceptionReport(exceptionReport, context).ConfigureAwait(false);
                return SubmitOperationResult<ExceptionReport>.Success(exceptionReport);
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.ToString());
                return SubmitOperationResult<ExceptionReport>.Fail(UiPath_TorvaVio_ClassificationStation.Document_ExceptionReportSaveFailedMessage);
            }
        }
    }
}
