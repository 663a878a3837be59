using System.Collections.Immutable;
using System.Linq;
using UiPath.TorvaVio.Data.DocumentModel;

namespace UiPath.TorvaVio.Data.Extraction
{
    internal partial class ContentReference
    {
        /// <summary>
        /// The tokens of one page covering the given words: their text range (first word's start to the last word's end),
        /// the page's index and size, and one box per word.
        /// </summary>
        private static ValueTokens CreateFromWords(ImmutableArray<TokenizedWord> words, TokenizedPage page)
        {
            var first = words.First();
            var last = words.Last();
            var textLength = last.IndexInText + last.Text.Length - first.IndexInText;

            return new ValueTokens(first.IndexInText, textLength, page.PageIndex, (float)page.Size.Width, (float)page.Size.Height,
                words.Select(w => w.Box).ToImmutableArray());
        }
    }
}
