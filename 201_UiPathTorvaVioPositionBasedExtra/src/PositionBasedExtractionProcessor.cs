/*
 * Finds which stored form template a tokenized document matches and, for a chosen document type,
 * runs position-based data extraction against that template. Both public paths load the templates
 * from storage and keep those whose document type id matches case-insensitively. They hand these
 * to the private TryMatch, which tries the default matching configurations in order and, within
 * each, runs every template through its own DocumentMatchingService. The first configuration that
 * yields any success decides the result, and outcomes not returned are disposed. ExtractData then
 * builds a fresh DocumentMatchingService for the winning template to pull field values.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.DocumentProcessing.Contracts.Taxonomy;
using UiPath.TorvaVio.Data;
using UiPath.TorvaVio.Data.DocumentModel;
using UiPath.TorvaVio.ImageProcessing.EmptyAreaDetection;
using UiPath.TorvaVio.ImageProcessing.SignatureDetection;
using UiPath.TorvaVio.PositionBasedExtraction.Matching;
using UiPath.TorvaVio.PositionBasedExtraction.OutCome;
using UiPath.TorvaVio.PositionBasedExtraction.Storage;
using UiPath.TorvaVio.PositionBasedExtraction.Storage.Model;
using UiPath.TorvaVio.Utils;
using UiPath.TorvaVio.Utils.DocumentUnderstandingClient;
using FormTemplate = UiPath.TorvaVio.PositionBasedExtraction.Storage.Model.FormTemplate;

namespace UiPath.TorvaVio.PositionBasedExtraction
{
    internal sealed class PositionBasedExtractionProcessor
    {
        private readonly IFormTemplatesStorage _storage;
        private readonly IFieldTemplateMetadataProvider _metadataProvider;
        private readonly IDocumentUnderstandingServerCaller _duServerCaller;
        private readonly ISignatureDetector _signatureDetectionEngine;
        private readonly IEmptyAreaDetector _emptyAreaDetector;

        public PositionBasedExtractionProcessor(IFormTemplatesStorage storage,
            IFieldTemplateMetadataProvider metadataProvider,
            IDocumentUnderstandingServerCaller duServerCaller,
            ISignatureDetector signatureDetectionEngine, IEmptyAreaDetector emptyAreaDetector)
        {
            // Every collaborator is required up front because each is passed to every
            // DocumentMatchingService this class creates.
            Check.NotNull(storage, nameof(storage));
            Check.NotNull(metadataProvider, nameof(metadataProvider));
            Check.NotNull(duServerCaller, nameof(duServerCaller));
            Check.NotNull(signatureDetectionEngine, nameof(signatureDetectionEngine));
            Check.NotNull(emptyAreaDetector, nameof(emptyAreaDetector));

            _storage = storage;
            _metadataProvider = metadataProvider;
            _duServerCaller = duServerCaller;
            _signatureDetectionEngine = signatureDetectionEngine;
            _emptyAreaDetector = emptyAreaDetector;
        }

        public async Task<DocumentMatchingOutcome> TryMatch(TokenizedDocument document, Content content,
            string[] documentTypeIds, CancellationToken cancellationToken)
        {
            // Content that is neither a recognised image type nor PDF fails at once, before
            // storage is read.
            if (!IsSupported(content))
            {
                return DocumentMatchingOutcome.Fail;
            }

            var collection = (await _storage.GetTemplatesAsync().ConfigureAwait(false))
                .Where(t => documentTypeIds.Contains(t.DocumentTypeId, StringComparer.OrdinalIgnoreCase));
            var templates = collection.ToImmutableArray();

            // A successful outcome is disposable and is not disposed here, so the caller owns it.
            return TryMatch(templates, document, content, cancellationToken);
        }

        public async Task<DocumentExtractionResult> ExtractData(string documentTypeId,
            TokenizedDocument tokenizedDocument,
            Content content, int overlapPercent,
            Field[] capabilitiesFields,
            CancellationToken cancellationToken)
        {
            var templatesCollection = (await _storage.GetTemplatesAsync().ConfigureAwait(false))
                .Where(t => string.Equals(t.DocumentTypeId, documentTypeId, StringComparison.OrdinalIgnoreCase));
            var templates = templatesCollection.ToImmutableArray();

            // The outcome is disposed once extraction returns or throws, so nothing from it may be
            // kept beyond this block. This path does not check the content type first.
            using (var matchingOutcome = TryMatch(templates, tokenizedDocument, content, cancellationToken))
            {
                if (!matchingOutcome.IsMatchSuccessful)
                {
                    Trace.TraceError("No template for docType " + documentTypeId +
                                     " matched. Cannot continue with data extraction.");
                    return DocumentExtractionResult.Empty;
                }

                var contentProvider = new PageContentProvider(content);
                // The service is bound to the matched template, and its ExtractData receives the
                // whole matching outcome.
                var matchingService = new DocumentMatchingService(matchingOutcome.Template, _metadataProvider,
                    _duServerCaller, _signatureDetectionEngine, _emptyAreaDetector);
                var result = await matchingService.ExtractData(tokenizedDocument, matchingOutcome,
                    contentProvider, overlapPercent, capabilitiesFields, cancellationToken).ConfigureAwait(false);
                return result;
            }
        }

        private DocumentMatchingOutcome TryMatch(ImmutableArray<FormTemplate> templates,
            TokenizedDocument document, Content content,
            CancellationToken token)
        {
            var contentProvider = new PageContentProvider(content);
            // Configurations are tried one after another. A later one runs only when no template
            // succeeded under any earlier one.
            var configurations = TemplateMatchingOptions.DefaultMatchingConfiguration;
            // Run match across all templates, and return the first result that has the highest confidence
            foreach (var matchOptions in configurations)
            {
                var results = new List<DocumentMatchingOutcome>();
                try
                {
                    foreach (var formTemplate in templates)
                    {
                        // Cancellation yields Fail rather than throwing, and the finally block
                        // still disposes any successes gathered so far.
                        if (token.IsCancellationRequested)
                        {
                            return DocumentMatchingOutcome.Fail;
                        }

                        var matchingService = new DocumentMatchingService(formTemplate, _metadataProvider,
                            _duServerCaller, _signatureDetectionEngine, _emptyAreaDetector);
                        var result = matchingService.TryMatchDocument(document, contentProvider, matchOptions, token);
                        if (result.IsMatchSuccessful)
                        {
                            results.Add(result);
                        }
                    }

                    if (results.Any())
                    {
                        // OrderByDescending is stable, so among equal confidences the template
                        // earliest in the templates array wins.
                        var finalResult = results.OrderByDescending(m => m.Confidence).First();
                        // The winner is removed so that the finally block disposes only the losing
                        // outcomes and the returned one stays usable.
                        results.Remove(finalResult);

                        Trace.TraceInformation(
                            $"Matched document {document.DocumentId} with doctype '{finalResult.Template.DocumentTypeId}', form name '{finalResult.Template.FormName}' starting from page index {finalResult.FirstPageIndex}");
                        return finalResult;
                    }
                }
                finally
                {
                    results.ForEach(m => m.Dispose());
                }
            }

            // This is reached when no configuration produced a match, including when there are no
            // templates at all. Each distinct candidate document type is logged once.
            Trace.TraceInformation("Document " + document.DocumentId +
                                   " didn't match any of the mapped doctypes that have templates: " + string.Join(", ",
                                       templates.Select(t => t.DocumentTypeId).Distinct()));
            return DocumentMatchingOutcome.Fail;
        }

        private static bool IsSupported(Content content)
        {
            // The PDF check is an exact, case-sensitive comparison of the content type string.
            return ContentTypeUtilities.IsValidImageType(content.ContentType) ||
                   content.ContentType == "application/pdf";
        }
    }
}
