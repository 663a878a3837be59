using System.Drawing;

namespace UiPath.Shared.Text;

/// <summary>
/// Provides functionality to merge words based on proximity for OCR engines.
/// OCR engines have the tendency of designating sentences as words.
/// </summary>
internal static class TextMerger
{
    /// How close must a text be to another text in order to be merged - multiplier for space size
    private const double SpaceToLookAfter = 1.3;

    /// <summary>
    /// Merges neighbouring words
    /// </summary>
    public static IEnumerable<IWordInfo> MergeWords(IEnumerable<IWordInfo> words, IMergeOptions mergeOptions = null)
    {
        // Sorting by left edge, then top, makes the first remaining word always the leftmost one,
        // so words from different lines interleave.
        var allWords = words.OrderBy(x => x.Area.Left).ThenBy(x => x.Area.Top).ToList();

        if (allWords.Count == 0)
        {
            return new List<WordInfo>();
        }

        var keepIntermediateResults = mergeOptions?.KeepIntermediateResults ?? false;
        var mergedWordFilter = mergeOptions?.MergedWordFilter;
        var canMerge = mergeOptions?.CanMerge;
        // Unless NoDelimiters is set, a chain stops growing once its text ends with one of these,
        // except when intermediate results are kept.
        string[] specialEnding = mergeOptions?.NoDelimiters ?? false
            ? Array.Empty<string>()
            : new[] { ":", ".", "!", "?", ";" };

        var mergedWords = new List<WordInfo>();

        var remainingWord = allWords.First();
        var remainingWordArea = remainingWord.Area;
        var newResult = new WordInfo(remainingWord.Text, remainingWordArea);
        allWords.Remove(remainingWord);
        var delimiterFound = specialEnding.Any(d => newResult.Text.EndsWith(d));

        while (remainingWord != null)
        {
            // The probe is a 1px strip at mid-height just right of the current area. For example,
            // a 40px four-character word gives 10px per character and a strip of (int)(10 * 1.3) +
            // 1 = 14px.
            var oneCharacterWidth = (double)remainingWordArea.Width / newResult.Text.Length;
            var rectangleInRight = new Rectangle(
                x: remainingWordArea.Right,
                y: remainingWordArea.Top + (remainingWordArea.Height / 2),
                width: (int)(oneCharacterWidth * SpaceToLookAfter) + 1,
                height: 1);

            // Picks the first word, in left-to-right order, whose area crosses the strip.
            var wordAfterRemaining = allWords.FirstOrDefault(x => x.Area.IntersectsWith(rectangleInRight));

            var allowMerge = true;
            if (wordAfterRemaining != null && canMerge != null)
            {
                allowMerge = canMerge(newResult, wordAfterRemaining);
            }

            if (wordAfterRemaining != null && allowMerge && (!delimiterFound || keepIntermediateResults))
            {
                // When intermediate results are kept, each partial chain is emitted and the
                // absorbed word stays in the list, so it also starts its own chain later.
                if (keepIntermediateResults)
                {
                    if (mergedWordFilter == null || mergedWordFilter(newResult))
                    {
                        // Keep intermediate results
                        mergedWords.Add(newResult);
                    }
                }
                else
                {
                    allWords.Remove(wordAfterRemaining);
                }

                newResult = Merge(newResult, wordAfterRemaining);
                remainingWordArea = newResult.Area;

                // Check if we found a special ending character inside the string we have so far
                delimiterFound = specialEnding.Any(x => newResult.Text.EndsWith(x));
            }
            else
            {
                // The filter applies to every emitted result, intermediate or final.
                if (mergedWordFilter == null || mergedWordFilter(newResult))
                {
                    mergedWords.Add(newResult);
                }

                remainingWord = allWords.FirstOrDefault();
                if (remainingWord != null)
                {
                    allWords.Remove(remainingWord);

                    remainingWordArea = remainingWord.Area;
                    newResult = new WordInfo(remainingWord.Text, remainingWordArea);

                    delimiterFound = specialEnding.Any(x => newResult.Text.EndsWith(x));
                }
            }
        }

        return mergedWords;
    }

    /// <summary>
    /// The merged box spans from the first word's left edge to the second word's right edge. For
    /// example, tops 10 and 12 with height 20 give y 10 and height max(32 - 10, 20) = 22.
    /// </summary>
    private static WordInfo Merge(IWordInfo word, IWordInfo toMerge)
    {
        var text = word.Text + " " + toMerge.Text;

        // Y takes the whole height of the highest text
        var y = Math.Min(toMerge.Area.Y, word.Area.Y);

        // Heights taken into consideration because of slighly uneven text on the same line
        var height = Math.Max(toMerge.Area.Bottom, word.Area.Bottom) - y;
        var rectangle = new Rectangle(
            x: word.Area.X,
            y: y,
            width: toMerge.Area.Right - word.Area.X,
            height: height);

        return new WordInfo(text, rectangle);
    }
}
