/*
 * Mutable holder for everything known about one document: text, tokenized document, extraction
 * results, original and optimized content, taxonomy, exception report, classifier results and a
 * free-form serialized string. OneTimeUrlContentProvider keeps one instance per document id and
 * changes its properties in place.
 */
using UiPath.DocumentProcessing.Contracts.Classification;
using UiPath.DocumentUnderstanding.Contracts.Exception;
using UiPath.TorvaVio.Data;
using UiPath.TorvaVio.Data.DocumentModel;
using UiPath.TorvaVio.Data.Extraction;
using UiPath.TorvaVio.Data.Taxonomy;

namespace UiPath.TorvaVio.ValidationStation.Storage.Http
{
    internal class Cache
    {
        public string CustomSerializedData { get; set; }

        public string Text { get; set; }

        public TokenizedDocument Document { get; set; }

        public ExtractedData ExtractedData { get; set; }

        public Content Original { get; set; }

        public Content OptimizedPdf { get; set; }

        public DocumentTaxonomy Taxonomy { get; set; }

        public ExceptionReport ExceptionReport { get; set; }

        public ClassifierResult ClassifierResults { get; set; }
    }
}
