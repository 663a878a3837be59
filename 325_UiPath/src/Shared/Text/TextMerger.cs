/*
 * Joins word boxes that sit side by side into phrases. Words are sorted left to right and used as
 * seeds in turn. The current phrase absorbs the first remaining word whose box crosses a thin
 * probe just past its right edge. This repeats until no word is found, CanMerge refuses, or the
 * phrase ends in sentence punctuation (unless intermediate results are kept). Each finished phrase
 * goes through the optional filter into the result.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace UiPath.Shared.Text
{
    public static class TextMerger
    {
        /// <summary>
        /// The probe width is 1.3 average character widths, plus one unit.
        /// </summary>
        private const double SpaceToLookAfter = 1.3;

        public static IEnumerable<IWordInfo> MergeWords(IEnumerable<IWordInfo> words, IMergeOptions mergeOptions = null)
        {
            // Sorting by Left and then Top makes each seed the leftmost remaining word, whatever
            // line it is on.
            var list = words.OrderBy(x => x.Area.Left).ThenBy(x => x.Area.Top).ToList();

            if ( list.Count == 0 )
            {
                return new List<WordInfo>();
            }

            var keepIntermediateResults = mergeOptions?.KeepIntermediateResults ?? false;

            var mergedWordFilter = mergeOptions?.MergedWordFilter;
            var canMergeCheck    = mergeOptions?.CanMerge;

            var breakers = new[] { ":", ".", "!", "?", ";" };
            
            var result = new List<WordInfo>();
            var toInspect = list.First();
            var rectA = toInspect.Area;
            var newResult = new WordInfo(toInspect.Text, rectA);
            list.Remove(toInspect);

            var found = breakers.Any(d => newResult.Text.EndsWith(d));

            while (toInspect != null)
            {
                // The average character width comes from the phrase box width and text length. For
                // example, a 50-wide box for "hello" gives 10, so the probe is (int)13 + 1 = 14
                // wide and 1 tall, starting at the right edge at half the box height.
                var charWidth = (double)rectA.Width / newResult.Text.Length;
                var rectangleInRight = new Rectangle(rectA.Right, rectA.Top + rectA.Height / 2, (int)(charWidth * SpaceToLookAfter) + 1, 1);
                // This takes the first match in sorted order, so the leftmost intersecting word
                // wins.
                var wordInRight = list.FirstOrDefault(x => x.Area.IntersectsWith(rectangleInRight));

                var canMerge = true;
                if (wordInRight != null && canMergeCheck != null)
                {
                    canMerge = canMergeCheck(newResult, wordInRight);
                }

                if (wordInRight != null && canMerge && (!found || keepIntermediateResults))
                {
                    // In keep mode, each partial phrase is emitted before it grows, and the
                    // absorbed word stays in the list, so it later seeds its own phrases too.
                    // Otherwise the word is removed so that it is used only once.
                    if (keepIntermediateResults)
                    {
                        if (mergedWordFilter is null || mergedWordFilter(newResult))
                        {
                            result.Add(newResult);
                        }
                    }
                    else
                    {
                        list.Remove(wordInRight);
                    }

                    newResult = Merge(newResult, wordInRight);
                    rectA = newResult.Area;
                    found = breakers.Any(x => newResult.Text.EndsWith(x));
                }
                else
                {
                    if (mergedWordFilter is null || mergedWordFilter(newResult))
                    {
                        result.Add(newResult);
                    }
                    
                    // The next seed is the leftmost remaining word, and the loop ends once the
                    // list is empty.
                    toInspect = list.FirstOrDefault();
                    if (toInspect != null)
                    {
                        list.Remove(toInspect);
                        rectA = toInspect.Area;
                        newResult = new WordInfo(toInspect.Text, rectA);
                        found = breakers.Any(x => newResult.Text.EndsWith(x));
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// The texts are joined with one space. The new box keeps the left word's X, reaches the
        /// right word's right edge, and spans both boxes vertically. For example, (0,10,40,12) plus
        /// (45,8,30,16) gives (0,8,75,16).
        /// </summary>
        private static WordInfo Merge(IWordInfo word, IWordInfo toMerge)
        {
            var text = word.Text + " " + toMerge.Text;
            var y = Math.Min(toMerge.Area.Y, word.Area.Y);
            var height = Math.Max(toMerge.Area.Bottom, word.Area.Bottom) - y;
            var newArea = new Rectangle(word.Area.X, y, toMerge.Area.Right - word.Area.X, height);
            return new WordInfo(text, newArea);
        }
    }
}
