using System.Drawing;
using System.Linq;
using UiPath.Shared.Text;
using Xunit;

namespace Enterprise.Tests.P325
{
    public class TextTests
    {
        private sealed class Options : IMergeOptions
        {
            public bool KeepIntermediateResults { get; set; }
            public System.Func<IWordInfo, bool> MergedWordFilter { get; set; }
            public System.Func<IWordInfo, IWordInfo, bool> CanMerge { get; set; }
        }

        private static readonly IWordInfo[] Words =
        {
            new WordInfo("next", new Rectangle(100, 0, 40, 10)),
            new WordInfo("Total", new Rectangle(0, 0, 50, 10)),
            new WordInfo("due:", new Rectangle(56, 1, 40, 10)),
            new WordInfo("below", new Rectangle(0, 30, 50, 10)),
        };

        [Fact]
        public void Words_side_by_side_merge_into_a_phrase_that_ends_at_a_breaker()
        {
            var merged = TextMerger.MergeWords(Words).ToList();

            Assert.Equal(new[] { "Total due:", "below", "next" }, merged.Select(word => word.Text));
            Assert.Equal(new Rectangle(0, 0, 96, 11), merged[0].Area);
        }

        [Fact]
        public void Merging_follows_the_options()
        {
            var refused = TextMerger.MergeWords(Words, new Options { CanMerge = (left, right) => false });
            Assert.Equal(new[] { "Total", "below", "due:", "next" }, refused.Select(word => word.Text));

            var intermediate = TextMerger.MergeWords(Words, new Options { KeepIntermediateResults = true, MergedWordFilter = word => word.Text.Contains(" ") });
            Assert.Equal(new[] { "Total due:", "Total due: next", "due: next" }, intermediate.Select(word => word.Text));

            Assert.Empty(TextMerger.MergeWords(new IWordInfo[0]));
        }

        [Fact]
        public void Similarity_counts_look_alike_characters_as_near_and_short_strings_get_a_bonus()
        {
            Assert.Equal(1.0, PercentageLevenshtein.CalculateSimilarity("invoice", "invoice"));
            Assert.Equal(1 - 0.25 / 11, PercentageLevenshtein.CalculateSimilarity("HELL0 WORLD", "HELLO WORLD"), 6);
            Assert.Equal(1 - 0.25 / 11, PercentageLevenshtein.CalculateSimilarity("HELLO WORLD", "HELL0 WORLD"), 6);
            Assert.Equal(0.95, PercentageLevenshtein.CalculateSimilarity("abcd", "abce"), 6);
            Assert.Equal(0.0, PercentageLevenshtein.CalculateSimilarity("0123456789", "01234567890123456789"));
            Assert.Equal(0.0, PercentageLevenshtein.CalculateSimilarity(null, "a"));
        }
    }
}
