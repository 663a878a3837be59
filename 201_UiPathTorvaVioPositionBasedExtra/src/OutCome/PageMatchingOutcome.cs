/*
 * Result of matching one page: alongside the base words and confidence it keeps the transformation
 * matrix found for the match, and it owns that matrix. Success requires a matrix and at least one
 * matched word, while Fail is a shared failed instance with no matrix.
 */
using System.Collections.Immutable;
using System.Drawing.Drawing2D;
using UiPath.TorvaVio.PositionBasedExtraction.Matching;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.PositionBasedExtraction.OutCome
{
    internal class PageMatchingOutcome : MatchingOutcome
    {
        public Matrix Transformation { get; }

        public static readonly PageMatchingOutcome Fail =
            new PageMatchingOutcome(isMatchSuccessful: false, transformation: null, matchedWords: ImmutableArray<WordMatch>.Empty, confidence: 0f);

        protected PageMatchingOutcome(
            bool isMatchSuccessful,
            ImmutableArray<WordMatch> matchedWords,
            Matrix transformation, float confidence
        ) : base(isMatchSuccessful, matchedWords, confidence)
        {
            Transformation = transformation;
        }

        public static PageMatchingOutcome Success(
            ImmutableArray<WordMatch> matchedWords,
            Matrix transformation, float confidence)
        {
            // Confidence is not checked here; the base constructor enforces the 0 to 1 range.
            Check.NotNull(transformation, nameof(transformation));
            Check.NotEmpty(matchedWords, nameof(matchedWords));

            return new PageMatchingOutcome(
                isMatchSuccessful: true,
                matchedWords: matchedWords,
                transformation: transformation, confidence: confidence);
        }

        /// <summary>
        /// The base releases the word matches first, then the GDI+ matrix is disposed; the null
        /// check covers the Fail instance.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (disposing)
            {
                Transformation?.Dispose();
            }
        }
    }
}
