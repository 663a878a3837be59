using System.Collections.Immutable;
using System.Linq;
using System.Threading.Tasks;
using UiPath.TorvaVio.Data.DocumentModel;
using UiPath.TorvaVio.DocumentClassification.Utils;

namespace UiPath.TorvaVio.DocumentClassification.Learning.KeywordVectorLearning
{
    internal partial class KeywordVectorLearningManager
    {
        /// <summary>
        /// Learns one validated document of a type: blank pages at either end are left out, the
        /// type's overall vector takes the document in, and so does the type's vector for documents
        /// of the same page count (added when the type has none yet); the classifier compares pages
        /// with those per-page-count vectors. A document with no page left keeps the existing
        /// vector as it was.
        /// </summary>
        internal static async Task<AggregateDocumentKeywordVector> ComputeScoresForDocumentType(string documentTypeId, TokenizedDocument document,
            int minRelevantKeywords, AggregateDocumentKeywordVector existingVector = null)
        {
            var filteredPages = await KeywordUtils.TrimBlankPages(document.Pages, minRelevantKeywords).ConfigureAwait(false);
            var pages = document.Pages.Where(p => filteredPages.ContainsKey(p.PageIndex)).ToImmutableArray();
            if (pages.IsEmpty)
            {
                return existingVector ?? new AggregateDocumentKeywordVector(documentTypeId, null, 0, ImmutableArray<TermWithScore>.Empty,
                    new KeywordVector(documentTypeId + ".FirstPage", 0, ImmutableArray<TermWithScore>.Empty), 0, 0,
                    ImmutableArray<DocumentKeywordVector>.Empty);
            }

            var existingVariants = existingVector?.DocumentKeywordVectors ?? ImmutableArray<DocumentKeywordVector>.Empty;
            var existingVariant = existingVariants.FirstOrDefault(v => v.PageCount == pages.Length);
            var variant = ComputeScoresForDocumentVector($"{documentTypeId}.{pages.Length}", documentTypeId, pages, filteredPages,
                minRelevantKeywords, existingVariant);
            var variants = existingVariants.Where(v => v != existingVariant).Append(variant).ToImmutableArray();

            var overall = ComputeScoresForDocumentVector(documentTypeId, null, pages, filteredPages, minRelevantKeywords, existingVector);
            return new AggregateDocumentKeywordVector(overall.VectorId, overall.ParentVectorId, overall.DocumentCount, overall.TermsWithScores,
                overall.FirstPageVector, overall.TotalDocumentLength, overall.PageCount, variants);
        }
    }
}
