/*
 * Holds one candidate document type for keyword-vector classification: its id, its distance from a
 * centroid (smaller is better), the page count it expects and its tokenized words. The constructor
 * applies Check.NotEmpty to the id and Check.Positive to the page count. Equality and hashing use
 * only the id, compared ignoring case, and the expected page count, so candidates that differ only
 * in distance or words compare equal.
 */
using System;
using System.Collections.Immutable;
using UiPath.TorvaVio.Data.DocumentModel;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.DocumentClassification.Classification.KeywordVectorClassification
{
    internal class DocumentTypeWithPageCount
    {
        public readonly string DocumentTypeId;
        public readonly double DistanceFromCentroid; //Smaller distance => better
        public readonly int ExpectedPageCount;
        public readonly ImmutableArray<TokenizedWord> TokenizedWords;

        public DocumentTypeWithPageCount(string documentTypeId, double distanceFromCentroid, int expectedPageCount, ImmutableArray<TokenizedWord> tokenizedWords)
        {
            Check.NotEmpty(documentTypeId, nameof(documentTypeId));
            Check.Positive(expectedPageCount, nameof(expectedPageCount));

            DocumentTypeId = documentTypeId;
            DistanceFromCentroid = distanceFromCentroid;
            ExpectedPageCount = expectedPageCount;
            TokenizedWords = tokenizedWords;
        }

        public override bool Equals(object obj)
        {
            return obj is DocumentTypeWithPageCount documentTypeWithPageCount
                   && string.Equals(documentTypeWithPageCount.DocumentTypeId, DocumentTypeId,
                       StringComparison.OrdinalIgnoreCase) && this.ExpectedPageCount == documentTypeWithPageCount.ExpectedPageCount;
        }

        public override int GetHashCode()
        {
            // Invariant lower-casing keeps the hash in step with the case-insensitive Equals: ids
            // "Invoice" and "INVOICE" with 2 pages both hash the string "invoice_2".
            return $"{DocumentTypeId.ToLowerInvariant()}_{ExpectedPageCount}".GetHashCode();
        }
    }
}
