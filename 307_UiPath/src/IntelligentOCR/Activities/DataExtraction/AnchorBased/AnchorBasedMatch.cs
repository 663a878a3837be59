/*
 * Holds one anchor-based match: the words found in the value region, a confidence that must lie
 * between 0 and 1, and the page index. Tokens are copied into an array, so later changes to the
 * source sequence do not affect the match.
 */
using System.Collections.Generic;
using System.Linq;
using UiPath.TorvaVio.Data.DocumentModel;
using UiPath.TorvaVio.Utils;

namespace UiPath.IntelligentOCR.Activities.DataExtraction.AnchorBased
{
    internal class AnchorBasedMatch
    {
        public TokenizedWord[] Tokens { get; }
        public float Confidence { get; }
        public int PageIndex { get; }

        public AnchorBasedMatch(IEnumerable<TokenizedWord> tokens, float confidence, int pageIndex)
        {
            Check.NotNull(tokens, nameof(tokens));
            Check.Condition(confidence >= 0 && confidence <= 1, nameof(confidence));
            Check.Positive(pageIndex, nameof(pageIndex));

            Tokens = tokens.ToArray();
            Confidence = confidence;
            PageIndex = pageIndex;
        }
    }
}
