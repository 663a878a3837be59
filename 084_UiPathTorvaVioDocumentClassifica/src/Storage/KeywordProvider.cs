/*
 * Shared flow for keyword storage. Subclasses only read and write raw ClassificationInformation;
 * this class shapes the data on both sides. SaveKeywords passes each entry's keywords through
 * KeywordUtils.GetDistinctKeywordsToLower before storing. GetKeywords rebuilds each stored entry
 * with GetKeywordsWithConfidence and keeps its document type id.
 */
using System.Collections.Immutable;
using System.Linq;
using System.Threading.Tasks;
using UiPath.TorvaVio.DocumentClassification.Learning.KeywordLearning;
using UiPath.TorvaVio.DocumentClassification.Utils;

namespace UiPath.TorvaVio.DocumentClassification.Storage
{
    internal abstract partial class KeywordProvider : IKeywordProvider
    {
        protected abstract Task<string> SaveClassificationInformation(ImmutableArray<ClassificationInformation> classificationInformation);

        protected abstract Task<ImmutableArray<ClassificationInformation>> GetClassificationInformation();
        public async Task<ImmutableArray<ClassificationInformation>> GetKeywords()
        {
            var classificationInformation = await GetClassificationInformation().ConfigureAwait(false);
            // Both a default and an empty array give an empty result, so callers never receive a
            // default array.
            if (classificationInformation.IsDefaultOrEmpty)
            {
                return ImmutableArray<ClassificationInformation>.Empty;
            }

            return classificationInformation
                .Select(c => new ClassificationInformation(c.DocumentTypeId, GetKeywordsWithConfidence(c.Keywords)))
                .ToImmutableArray();
        }

        public async Task<string> SaveKeywords(ImmutableArray<ClassificationInformation> classificationInformation)
        {
            // Document type ids are kept as they are. Only each entry's keyword list goes through
            // KeywordUtils.GetDistinctKeywordsToLower.
            var trainingConfiguration = classificationInformation.Select(ci => new ClassificationInformation(ci.DocumentTypeId, KeywordUtils.GetDistinctKeywordsToLower(ci.Keywords).ToImmutableArray())).ToImmutableArray();
            return await SaveClassificationInformation(trainingConfiguration);
        }
    }
}
