using System.Collections.Immutable;
using System.Linq;
using UiPath.TorvaVio.DocumentClassification.Learning.KeywordLearning;

namespace UiPath.TorvaVio.DocumentClassification.Storage
{
    internal abstract partial class KeywordProvider
    {
        /// <summary>
        /// Gives each keyword its confidence relative to the most confirmed keyword of the same
        /// document type; keywords that were never confirmed keep no confidence.
        /// </summary>
        private static ImmutableArray<Keyword> GetKeywordsWithConfidence(ImmutableArray<Keyword> keywords)
        {
            if (keywords.IsDefaultOrEmpty)
            {
                return ImmutableArray<Keyword>.Empty;
            }

            var maximumCountReported = keywords.Max(k => k.NumberOfTimesConfirmed);
            if (maximumCountReported <= 0)
            {
                return keywords;
            }

            return keywords.Select(k => k.UpdateConfidence(maximumCountReported)).ToImmutableArray();
        }
    }
}
