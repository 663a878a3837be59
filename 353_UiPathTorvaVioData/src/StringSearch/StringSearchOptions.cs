/*
 * Holds immutable settings for FuzzyStringFinder. Both percentage values are percents of the
 * search string's length, so 20 means 20%. The merging flag allows neighbouring words to be
 * joined, and the overlap is a multiple of the starting word's height, defaulting to 2.
 */
namespace UiPath.TorvaVio.Data.StringSearch
{
    internal class StringSearchOptions
    {
        public float MaximumLevensteinDistInPercentRelativeToLengthToMatchWords { get; }
        public float MaximumLengthDifferenceInPercentToMatchWords { get; }
        public bool AllowWordMerging { get; }
        public double MaximumAllowedWordOverlap { get; }

        internal StringSearchOptions(float maximumLevensteinDistInPercentRelativeToLengthToMatchWords, float maximumLengthDifferenceInPercentToMatchWords, bool allowWordMerging, double maximumAllowedOverlap = 2)
        {
            MaximumLevensteinDistInPercentRelativeToLengthToMatchWords = maximumLevensteinDistInPercentRelativeToLengthToMatchWords;
            MaximumLengthDifferenceInPercentToMatchWords = maximumLengthDifferenceInPercentToMatchWords;
            AllowWordMerging = allowWordMerging;
            MaximumAllowedWordOverlap = maximumAllowedOverlap;
        }
    }
}
