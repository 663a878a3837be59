/*
 * Joins OCR words that sit side by side on a line into phrases. MergeWords sorts the words left to
 * right. It then grows a phrase by repeatedly probing a thin strip just right of its current box
 * for the next word, and Merge combines the text and the boxes. Optional IMergeOptions can veto
 * merges, filter published phrases, or keep every intermediate phrase.
 */
namespace UiPath.Shared.Text
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;

    public static class TextMerger
    {
        /// <summary>
        /// Probe width as a multiple of the phrase's average character width.
        /// </summary>
        const double SpaceToLookAfter = 1.3;

        public static IEnumerable<IWordInfo> MergeWords(
            IEnumerable<IWordInfo> words,
            IMergeOptions mergeOptions = null)
        {
            var query = words.OrderBy(x => x.Area.Left).
                    ThenBy(x => x.Area.Top).ToList();

            if (query.Count == 0)
            {
                return new List<WordInfo>();
            }

            var keepIntermediateResults = mergeOptions?.KeepIntermediateResults ?? false;
            var mergedWordFilter = mergeOptions?.MergedWordFilter;
            var canMerge = mergeOptions?.CanMerge;

            // A phrase ending in one of these stops growing, unless intermediate results are kept.
            string[] unmergingEndings = new[] { ":", ".", "!", "?", ";" };

            List<WordInfo> results = new List<WordInfo>();
            var word = query.First();
            var toLeft = word.Area;
            var newResult = new WordInfo(word.Text, toLeft);
            query.Remove(word);
            var isUnmergingCandidate = unmergingEndings.Any(d => newResult.Text.EndsWith(d));

            while (word != null)
            {
                // For example, a 40-pixel box holding "Name" gives 10 per character, so the probe
                // is (int)13 + 1 = 14 pixels wide and one pixel high at the box's vertical middle.
                double wordWidth = (double)toLeft.Width / newResult.Text.Length;
                // right area where similar candidate might appear
                Rectangle rectangleInRight = new Rectangle(
                    x: toLeft.Right,
                    y: toLeft.Top + (toLeft.Height / 2),
                    width: (int)(wordWidth * SpaceToLookAfter) + 1,
                    height: 1);

                // Sorting by Left makes this the leftmost remaining word that touches the probe.
                word = query.FirstOrDefault(x => x.Area.IntersectsWith(rectangleInRight));

                var validMerge = true;
                if (word != null && canMerge != null)
                {
                    validMerge = canMerge(newResult, word);
                }

                if (word != null && validMerge && (!isUnmergingCandidate || keepIntermediateResults))
                {
                    // Keeping intermediate phrases leaves the merged word in the query, so it also
                    // starts its own phrase later; otherwise it is consumed.
                    if (keepIntermediateResults)
                    {
                        if (mergedWordFilter == null || mergedWordFilter(newResult))
                        {
                            results.Add(newResult); // preserve merge result first
                        }
                    }
                    else
                    {
                        query.Remove(word);
                    }

                    // switch
                    newResult = Merge(newResult, word);
                    toLeft = newResult.Area;
                    isUnmergingCandidate = unmergingEndings.Any(x => newResult.Text.EndsWith(x));
                }
                else
                {
                    // publish and start new merge
                    if (mergedWordFilter == null || mergedWordFilter(newResult))
                    {
                        results.Add(newResult);
                    }

                    // The next seed is the leftmost unconsumed word; when none remain, word is
                    // null and the loop ends.
                    word = query.FirstOrDefault();
                    if (word != null)
                    {
                        query.Remove(word);
                        toLeft = word.Area;
                        newResult = new WordInfo(word.Text, toLeft);
                        isUnmergingCandidate = unmergingEndings.Any(x => newResult.Text.EndsWith(x));
                    }
                }
            }

            return results;
        }

        private static WordInfo Merge(IWordInfo word, IWordInfo toMerge)
        {
            string text = word.Text + " " + toMerge.Text;
            int y = Math.Min(toMerge.Area.Y, word.Area.Y);
            // Height runs from the higher top to the lower of the two bottoms, so it covers both
            // the phrase and the merged word.
            int height = Math.Max(toMerge.Area.Bottom, word.Area.Bottom) - y;

            // X comes from the first word and the width reaches the merged word's right edge:
            // (10,20,40,10) with (55,18,30,10) gives (10,18,75,12).
            Rectangle toLeft = new Rectangle(word.Area.X, y, toMerge.Area.Right - word.Area.X, height);
            return new WordInfo(text, toLeft);
        }
    }
}
