/*
 * Base for page and document matching results: holds whether the match succeeded, the word matches
 * it relied on and a confidence, and owns the word matches, disposing each of them on Dispose.
 */
using System;
using System.Collections.Immutable;
using UiPath.TorvaVio.PositionBasedExtraction.Matching;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.PositionBasedExtraction.OutCome
{
    internal abstract class MatchingOutcome : IDisposable
    {
        public bool IsMatchSuccessful { get; }
        public ImmutableArray<WordMatch> MatchedWords { get; }
        public float Confidence { get; }

        protected MatchingOutcome(bool isMatchSuccessful, ImmutableArray<WordMatch> matchedWords, float confidence)
        {
            Check.NotNull(matchedWords, nameof(matchedWords));
            // Confidence is a ratio: 0.75 passes, while 1.2 or -0.1 fails here, for every subclass
            // including the Fail instances.
            Check.Condition(0f <= confidence && confidence <= 1f, "Confidence must be between 0 and 1");
            IsMatchSuccessful = isMatchSuccessful;
            MatchedWords = matchedWords;
            Confidence = confidence;
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Subclasses override this and call the base, as PageMatchingOutcome does, so the words
        /// are still released.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (var word in MatchedWords)
                {
                    word.Dispose();
                }
            }
        }
    }
}
