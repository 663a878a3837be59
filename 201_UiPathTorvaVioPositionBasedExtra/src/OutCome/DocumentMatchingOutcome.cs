/*
 * Records the result of matching a whole document against a form template: which template matched
 * and the page index where the match starts, on top of the matched words and confidence kept by
 * the base outcome. Successful results go through Success, which validates its arguments, while
 * Fail is one shared instance.
 */
using System.Collections.Immutable;
using System.Drawing.Drawing2D;
using UiPath.TorvaVio.PositionBasedExtraction.Matching;
using UiPath.TorvaVio.PositionBasedExtraction.Storage.Model;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.PositionBasedExtraction.OutCome
{
    internal class DocumentMatchingOutcome : MatchingOutcome
    {
        /// <summary>
        /// Built through the protected constructor, so it skips Success's checks; index -1 and a
        /// null template mark the failure, and the base still accepts confidence 0.
        /// </summary>
        public static readonly DocumentMatchingOutcome Fail = new DocumentMatchingOutcome(false,-1, null, ImmutableArray<WordMatch>.Empty, 0f);

        public int FirstPageIndex { get; }
        public FormTemplate Template { get; }

        protected DocumentMatchingOutcome(
            bool isMatchSuccessful,
            int firstPageIndex,
            FormTemplate template,
            ImmutableArray<WordMatch> matchedWords,
            float confidence
        ) : base(isMatchSuccessful, matchedWords, confidence)
        {
            FirstPageIndex = firstPageIndex;
            Template = template;
        }

        public static DocumentMatchingOutcome Success(
            FormTemplate template,
            int firstPageIndex,
            ImmutableArray<WordMatch> matchedWords, float confidence)
        {
            Check.Positive(firstPageIndex, nameof(firstPageIndex));
            Check.NotNull(template, nameof(template));
            Check.NotEmpty(matchedWords, nameof(matchedWords));
            Check.Positive(confidence, nameof(confidence));

            return new DocumentMatchingOutcome(
                isMatchSuccessful: true,
                firstPageIndex: firstPageIndex,
                template: template,
                matchedWords: matchedWords,
                confidence: confidence);
        }
    }
}
