/*
 * Serves document data to the classification station page and accepts its submissions. Each method
 * takes a document id, builds an operation context without cancellation and blocks on a provider
 * task. Missing data is turned into ClassificationStationException, and results are returned as
 * serialized strings. Every method traces any exception and rethrows it to the caller. The two
 * submit methods close the window on success, passing a different flag for classification data and
 * for exception reports.
 */
using System;
using System.Diagnostics;

using UiPath.DocumentProcessing.Contracts.Classification;
using UiPath.DocumentProcessing.Contracts.Dom;
using UiPath.DocumentProcessing.Contracts.Taxonomy;
using UiPath.DocumentUnderstanding.Contracts.Exception;
using UiPath.TorvaVio.Data;
using UiPath.TorvaVio.Data.Contracts;
using UiPath.TorvaVio.Host.Local.Infrastructure;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.ClassificationStation.Host.Local.Modules
{
    internal class DocumentModule
    {
        private readonly IDocumentInfoProvider _documentInfoProvider;
        private readonly IClassificationResultsProvider _classificationResultsProvider;
        private readonly WindowService _windowService;

        public DocumentModule(IDocumentInfoProvider documentInfoProvider, IClassificationResultsProvider classificationResultsProvider, WindowService windowService)
        {
            Check.NotNull(documentInfoProvider, nameof(documentInfoProvider));
            Check.NotNull(classificationResultsProvider, nameof(classificationResultsProvider));
            Check.NotNull(windowService, nameof(windowService));

            _documentInfoProvider = documentInfoProvider;
            _classificationResultsProvider = classificationResultsProvider;
            _windowService = windowService;
        }

        /// <summary>
        /// Returns the document text as-is, without serialization.
        /// </summary>
        public string GetText(string documentId)
        {
            try
            {
                Check.NotEmpty(documentId, nameof(documentId));

                var ctx = new OperationContext(documentId, System.Threading.CancellationToken.None);
                // Result blocks until the provider task completes, and a failing task surfaces as
                // an AggregateException. The catch below traces that exception and rethrows it.
                string text = _documentInfoProvider.GetText(ctx).Result;

                if (text == null)
                {
                    throw new ClassificationStationException(Properties.UiPath_TorvaVio_ClassificationStation.ContentNotFoundException);
                }

                return text;
            }
            catch (Exception ex)
            {
                // The id check runs inside the try block, so an argument failure is traced before
                // it is rethrown too; the bare throw keeps the original stack.
                Trace.TraceError(ex.ToString());
                throw;
            }
        }

        /// <summary>
        /// Only the taxonomy's DocumentTypes collection is serialized, not the whole taxonomy.
        /// </summary>
        public string GetDocTypes(string documentId)
        {
            try
            {
                Check.NotEmpty(documentId, nameof(documentId));

                var ctx = new OperationContext(documentId, System.Threading.CancellationToken.None);
                DocumentTaxonomy taxonomy = _documentInfoProvider.GetTaxonomy(ctx).Result;
                if (taxonomy == null)
                {
                    throw new ClassificationStationException(Properties.UiPath_TorvaVio_ClassificationStation.ContentNotFoundException);
                }

                return taxonomy.DocumentTypes.SerializeToString();
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.ToString());
                throw;
            }
        }

        /// <summary>
        /// Reads classifier results through the classification results provider rather than the
        /// document info provider.
        /// </summary>
        public string GetClassificationData(string documentId)
        {
            try
            {
                Check.NotEmpty(documentId, nameof(documentId));

                var ctx = new OperationContext(documentId, System.Threading.CancellationToken.None);
                ClassifierResult data = _classificationResultsProvider.GetClassificationData(ctx).Result;
                if (data == null)
                {
                    throw new ClassificationStationException(Properties.UiPath_TorvaVio_ClassificationStation.ContentNotFoundException);
                }

                return data.SerializeToString();
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.ToString());
                throw;
            }
        }

        /// <summary>
        /// Serializes the DOM as a Document, the same way the other getters serialize their
        /// results.
        /// </summary>
        public string GetDom(string documentId)
        {
            try
            {
                Check.NotEmpty(documentId, nameof(documentId));

                var ctx = new OperationContext(documentId, System.Threading.CancellationToken.None);
                Document data = _documentInfoProvider.GetDom(ctx).Result;
                if (data == null)
                {
                    throw new ClassificationStationException(Properties.UiPath_TorvaVio_ClassificationStation.ContentNotFoundException);
                }

                return data.SerializeToString();
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.ToString());
                throw;
            }
        }

        /// <summary>
        /// Both arguments must be non-empty. The payload is a serialized ClassifierResult.
        /// </summary>
        public string SubmitClassificationData(string documentId, string dataToSave)
        {
            try
            {
                Check.NotEmpty(documentId, nameof(documentId));
                Check.NotEmpty(dataToSave, nameof(dataToSave));

                var ctx = new OperationContext(documentId, System.Threading.CancellationToken.None);
                // A payload that cannot be deserialized fails here, and the failure is traced and
                // rethrown like any other.
                var data = SerializationUtils.DeserializeFromString<ClassifierResult>(dataToSave);
                var result = _classificationResultsProvider.SubmitClassificationData(ctx, data).Result;
                // On success the window is closed with true and null is returned, so the page gets
                // no content back.
                if (result.IsSuccessful)
                {
                    _windowService.CloseWindow(true);
                    return null;
                }
                
                // On failure the window stays open and the serialized submit result is returned
                // for the page to handle.
                return result.SerializeToString();
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.ToString());
                throw;
            }
        }

        /// <summary>
        /// Same flow as SubmitClassificationData, but the payload is deserialized as an
        /// ExceptionReport.
        /// </summary>
        public string SubmitExceptionReport(string documentId, string data)
        {
            try
            {
                Check.NotEmpty(documentId, nameof(documentId));
                Check.NotEmpty(data, nameof(data));

                var ctx = new OperationContext(documentId, System.Threading.CancellationToken.None);
                var report = SerializationUtils.DeserializeFromString<ExceptionReport>(data);
                var result = _classificationResultsProvider.SubmitExceptionReport(ctx, report).Result;
                if (result.IsSuccessful)
                {
                    // Closes with false, in contrast with the true passed after a successful
                    // classification submit.
                    _windowService.CloseWindow(false);
                    return null;
                }
                
                return result.SerializeToString();
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.ToString());
                throw;
            }
        }

        /// <summary>
        /// Returns the provider's formatted data string unchanged, throwing when it is null.
        /// </summary>
        public string GetOriginal(string documentId)
        {
            try
            {
                Check.NotEmpty(documentId, nameof(documentId));

                var ctx = new OperationContext(documentId, System.Threading.CancellationToken.None);
                string formattedData = _documentInfoProvider.GetFormattedData(ctx).Result;

                if (formattedData == null)
                {
                    throw new ClassificationStationException(Properties.UiPath_TorvaVio_ClassificationStation.ContentNotFoundException);
                }

                return formattedData;
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.ToString());
                throw;
            }
        }
    }
}
