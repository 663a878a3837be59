/*
 * A keyword vector for one document. It adds the document's total length, its page count, a
 * separate vector for the first page and an optional parent vector id. The base constructor has
 * already checked the id and document count before these checks run, because base constructors
 * execute first.
 */
using System.Collections.Immutable;
using Newtonsoft.Json;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.DocumentClassification.Learning.KeywordVectorLearning
{
    internal class DocumentKeywordVector : KeywordVector
    {
        public readonly long TotalDocumentLength;
        public readonly int PageCount;
        public readonly KeywordVector FirstPageVector;
        public readonly string ParentVectorId;

        public DocumentKeywordVector(string vectorId, string parentVectorId, int documentCount, ImmutableArray<TermWithScore> termsWithScores,
            KeywordVector firstPageVector,
            long totalDocumentLength, int pageCount) : base(vectorId, documentCount, termsWithScores)
        {
            // The length, page count and first-page vector are checked before any field is
            // assigned.
            Check.Positive(totalDocumentLength, $"{nameof(totalDocumentLength)} cannot be negative");
            Check.Positive(pageCount, $"{nameof(pageCount)} cannot be negative");
            Check.NotNull(firstPageVector, nameof(firstPageVector));
            
            TotalDocumentLength = totalDocumentLength;
            PageCount = pageCount;
            FirstPageVector = firstPageVector;
            // The parent id gets no check and may be null, which is what the aggregate's JSON
            // constructor passes.
            ParentVectorId = parentVectorId;
        }
    }
}
