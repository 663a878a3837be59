/*
 * A keyword vector built from several documents, which also keeps the per-document vectors it was
 * aggregated from, next to the totals it inherits. The full constructor takes a parent vector id.
 * The constructor marked for Newtonsoft.Json is used when stored vectors are deserialized, and it
 * always passes null as that parent id.
 */
using System.Collections.Immutable;
using Newtonsoft.Json;

namespace UiPath.TorvaVio.DocumentClassification.Learning.KeywordVectorLearning
{
    internal class AggregateDocumentKeywordVector : DocumentKeywordVector
    {
        /// <summary>
        /// The document vectors this aggregate was built from. Never a default array after
        /// construction.
        /// </summary>
        public readonly ImmutableArray<DocumentKeywordVector> DocumentKeywordVectors;

        public AggregateDocumentKeywordVector(string vectorId, string parentVectorId, int documentCount, ImmutableArray<TermWithScore> termsWithScores,
            KeywordVector firstPageVector, long totalDocumentLength, int pageCount, ImmutableArray<DocumentKeywordVector> documentKeywordVectors)
            : base(vectorId, parentVectorId, documentCount, termsWithScores, firstPageVector, totalDocumentLength, pageCount)
        {
            // A default array, as produced when the JSON has no such property, becomes an empty
            // one, so callers can enumerate it without checking IsDefault.
            DocumentKeywordVectors = !documentKeywordVectors.IsDefault ? documentKeywordVectors : ImmutableArray<DocumentKeywordVector>.Empty;
        }

        [JsonConstructor]
        public AggregateDocumentKeywordVector(string vectorId, int documentCount, ImmutableArray<TermWithScore> termsWithScores, 
            KeywordVector firstPageVector, long totalDocumentLength, int pageCount, ImmutableArray<DocumentKeywordVector> documentKeywordVectors) 
            : this(vectorId, null, documentCount, termsWithScores, firstPageVector, totalDocumentLength, pageCount, documentKeywordVectors)
        {
        }
    }
}
