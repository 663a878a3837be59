/*
 * Serves one document's data to the validation web page and takes its edits back.
 * ValidationStationService registers an instance as "documentModule" and gives it a WindowService
 * for the open window. Each read method checks the id and wraps it in an OperationContext with no
 * cancellation. It then blocks on a provider task, turns a null answer into the
 * ContentNotFoundException message, and returns text. The two submit methods deserialize the
 * page's payload, hand it to the data provider, and close the window only when the submission
 * succeeds. Every method traces an exception before rethrowing it.
 */
using System;
using System.Diagnostics;
using System.Threading;
using UiPath.DocumentProcessing.Contracts.Taxonomy;
using UiPath.TorvaVio.Host.Local.Infrastructure;
using UiPath.TorvaVio.Data;
using UiPath.TorvaVio.Data.Contracts;
using UiPath.TorvaVio.ValidationStation.Host.Local.Properties;
using UiPath.TorvaVio.ValidationStation.DTO.Customization;
using UiPath.TorvaVio.ValidationStation.Providers;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.ValidationStation.Host.Local.Modules
{
    internal class DocumentModule
    {
        /// <summary>
        /// Answers GetText, GetTaxonomy, GetDom and GetOriginal; the data provider and
        /// customizations provider cover the rest.
        /// </summary>
        private readonly IDocumentInfoProvider _documentInfoProvider;
        private readonly IDataProvider _dataProvider;
        private readonly ICustomizationsProvider _customizationsProvider;
        /// <summary>
        /// Wraps the hosting window; only the two submit methods use it, to close the window once a
        /// submission succeeds.
        /// </summary>
        private readonly WindowService _windowService;

        public DocumentModule(IDocumentInfoProvider documentInfoProvider, IDataProvider dataProvider, ICustomizationsProvider customizationsProvider, WindowService windowService)
        {
            Check.NotNull(documentInfoProvider, nameof(documentInfoProvider));
            Check.NotNull(dataProvider, nameof(dataProvider));
            Check.NotNull(customizationsProvider, nameof(customizationsProvider));
            Check.NotNull(windowService, nameof(windowService));

            _documentInfoProvider = documentInfoProvider;
            _dataProvider = dataProvider;
            _customizationsProvider = customizationsProvider;
            _windowService = windowService;
        }

        /// <summary>
        /// Unlike the other reads there is no null check here, so whatever the customizations
        /// provider yields is serialized as it stands.
        /// </summary>
        public string GetCustomizationInfo(string documentId)
        {
            try
            {
                // The argument check runs inside the try, so a rejected id is traced as well
                // before it reaches the caller.
                Check.NotEmpty(documentId, nameof(documentId));

                var context = new OperationContext(documentId, CancellationToken.None);
                // Blocking on .Result makes the call synchronous; a failure inside the provider
                // task arrives as an AggregateException wrapping the inner exception.
                var customizations = _customizationsProvider.GetCustomizationInfo(context).Result;

                return SerializationUtils.SerializeToString(customizations);
            }
            catch (Exception exception)
            {
                Trace.TraceError(exception.ToString());
                throw;
            }
        }

        /// <summary>
        /// Returns the plain text unchanged rather than serialized, since it is already a string.
        /// </summary>
        public string GetText(string documentId)
        {
            try
            {
                Check.NotEmpty(documentId, nameof(documentId));

                var context = new OperationContext(documentId, CancellationToken.None);
                var text = _documentInfoProvider.GetText(context).Result;
                // A null text means the provider has nothing for this id; it is raised with the
                // localized ContentNotFoundException message instead of being returned as null.
                if (text == null)
                {
                    throw new Exception(UiPath_TorvaVio_ValidationStation_Host_Local.ContentNotFoundException);
                }

                return text;
            }
            catch (Exception exception)
            {
                Trace.TraceError(exception.ToString());
                throw;
            }
        }

        public string GetTaxonomy(string documentId)
        {
            try
            {
                Check.NotEmpty(documentId, nameof(documentId));

                var context = new OperationContext(documentId, CancellationToken.None);
                var taxonomy = _documentInfoProvider.GetTaxonomy(context).Result;
                if (taxonomy == null)
                {
                    throw new Exception(UiPath_TorvaVio_ValidationStation_Host_Local.ContentNotFoundException);
                }

                return SerializationUtils.SerializeToString(taxonomy);
            }
            catch (Exception exception)
            {
                Trace.TraceError(exception.ToString());
                throw;
            }
        }

        /// <summary>
        /// Reads extraction data through the same data provider that SubmitExtractedData writes
        /// through.
        /// </summary>
        public string GetExtractedData(string documentId)
        {
            try
            {
                Check.NotEmpty(documentId, nameof(documentId));

                var context = new OperationContext(documentId, CancellationToken.None);
                var extractedData = _dataProvider.GetExtractedData(context).Result;
                if (extractedData == null)
                {
                    throw new Exception(UiPath_TorvaVio_ValidationStation_Host_Local.ContentNotFoundException);
                }

                return SerializationUtils.SerializeToString(extractedData);
            }
            catch (Exception exception)
            {
                Trace.TraceError(exception.ToString());
                throw;
            }
        }

        public string GetDom(string documentId)
        {
            try
            {
                Check.NotEmpty(documentId, nameof(documentId));

                var context = new OperationContext(documentId, CancellationToken.None);
                var tokenizedDocument = _documentInfoProvider.GetDom(context).Result;
                if (tokenizedDocument == null)
                {
                    throw new Exception(UiPath_TorvaVio_ValidationStation_Host_Local.ContentNotFoundException);
                }

                return SerializationUtils.SerializeToString(tokenizedDocument);
            }
            catch (Exception exception)
            {
                Trace.TraceError(exception.ToString());
                throw;
            }
        }

        /// <summary>
        /// Replies null on success and the serialized unsuccessful result otherwise, so a null
        /// reply means accepted and any text carries the failed submission's details.
        /// </summary>
        public string SubmitExtractedData(string documentId, string dataToSave)
        {
            try
            {
                Check.NotEmpty(documentId, nameof(documentId));
                Check.NotEmpty(dataToSave, nameof(dataToSave));

                var context = new OperationContext(documentId, CancellationToken.None);
                // dataToSave is expected to be a serialized ExtractionResult; the check above
                // rejects an empty payload before this point.
                var extractedData = SerializationUtils.DeserializeFromString<DocumentProcessing.Contracts.Results.ExtractionResult>(dataToSave);
                var result = _dataProvider.SubmitExtractedData(context, extractedData).Result;
                if (result.IsSuccessful)
                {
                    // Closes with true here, while SubmitExceptionReport closes with false.
                    _windowService.CloseWindow(true);
                    return null;
                }

                return SerializationUtils.SerializeToString(result);
            }
            catch (Exception exception)
            {
                Trace.TraceError(exception.ToString());
                throw;
            }
        }

        /// <summary>
        /// Follows the same reply convention as SubmitExtractedData, but for an exception report
        /// raised against the document.
        /// </summary>
        public string SubmitExceptionReport(string documentId, string data)
        {
            try
            {
                Check.NotEmpty(documentId, nameof(documentId));
                Check.NotEmpty(data, nameof(data));

                var context = new OperationContext(documentId, CancellationToken.None);
                var exceptionReport = SerializationUtils.DeserializeFromString<DocumentUnderstanding.Contracts.Exception.ExceptionReport>(data);
                var result = _dataProvider.SubmitExceptionReport(context, exceptionReport).Result;
                if (result.IsSuccessful)
                {
                    // Closes with false, unlike the true passed after a data submit.
                    _windowService.CloseWindow(false);
                    return null;
                }

                return SerializationUtils.SerializeToString(result);
            }
            catch (Exception exception)
            {
                Trace.TraceError(exception.ToString());
                throw;
            }
        }

        /// <summary>
        /// Returns the provider's formatted data string as it stands; null becomes the
        /// ContentNotFoundException message.
        /// </summary>
        public string GetOriginal(string documentId)
        {
            try
            {
                Check.NotEmpty(documentId, nameof(documentId));

                var context = new OperationContext(documentId, CancellationToken.None);
                var formattedData = _documentInfoProvider.GetFormattedData(context).Result;
                if (formattedData == null)
                {
                    throw new Exception(UiPath_TorvaVio_ValidationStation_Host_Local.ContentNotFoundException);
                }

                return formattedData;
            }
            catch (Exception exception)
            {
                Trace.TraceError(exception.ToString());
                throw;
            }
        }
    }
}
