/*
 * Immutable extraction result for one document, holding a version, an optional logical document
 * and optional extractor payloads; the With methods return copies with one field replaced.
 */
using System.Collections.Immutable;

using UiPath.DocumentProcessing.Contracts.Results;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.Data.Extraction
{
    // Represents extracted data - the end-result of the extraction operation
    //
    internal class ExtractedData
    {
        public readonly string DocumentId;
        public readonly int ResultsVersion;
        /// <summary>
        /// May be null; DataValidator.AreResultsBoundsMatching then reports the bounds as matching.
        /// </summary>
        public readonly LogicalDocument LogicalDocument;
        /// <summary>
        /// Null unless passed in; copies made by the With methods pass on the same array instance,
        /// so they share its elements.
        /// </summary>
        public readonly ExtractorPayload[] ExtractorPayloads;

        public ExtractedData(string documentId, int resultsVersion, LogicalDocument logicalDocument, ExtractorPayload[] extractorPayloads = null)
        {
            Check.NotEmpty(documentId, nameof(documentId));
            Check.Positive(resultsVersion, nameof(resultsVersion));

            DocumentId = documentId;
            ResultsVersion = resultsVersion;
            LogicalDocument = logicalDocument;
            ExtractorPayloads = extractorPayloads;
        }

        public ExtractedData WithVersion(int version)
        {
            return new ExtractedData(DocumentId, version, LogicalDocument, ExtractorPayloads);
        }

        public ExtractedData WithLogicalDocument(LogicalDocument logicalDocument)
        {
            return new ExtractedData(DocumentId, this.ResultsVersion, logicalDocument, this.ExtractorPayloads);
        }
    }
}
