/*
 * Finds the tokenized words lying under a box on a page, plus small helpers for matrices, disposal
 * and string search. GetWordsUnderBox narrows from sections to word groups to words, testing each
 * level's bounding box after moving it through a matrix. The single-word lookups compare
 * untransformed boxes at a fixed overlap threshold. Union builds the bounding boxes both paths
 * use.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Drawing.Drawing2D;
using System.Linq;
using UiPath.DocumentProcessing.Contracts;
using UiPath.TorvaVio.Data.DocumentModel;
using UiPath.TorvaVio.Data.Utils;

namespace UiPath.TorvaVio.PositionBasedExtraction
{
    internal static class MatchingUtils
    {
        /// <summary>
        /// Sections and groups are pruned by their transformed union boxes first, so only words
        /// inside a touched section and group face the final minimumOverlapPercent test.
        /// </summary>
        public static IReadOnlyList<TokenizedWord> GetWordsUnderBox(Box box, TokenizedPage page, Matrix transformations, float minimumOverlapPercent)
        {
            var all = page.Sections.Where(s => box.Intersects(Union(s.WordGroups).Transform(transformations)))
                                   .SelectMany(s => s.WordGroups)
                                   .Where(g => box.Intersects(g.Words.Select(w => w.Box).Union().Transform(transformations)))
                                   .SelectMany(g => g.Words)
                                   .Where(w => box.IsOverlapping(w.Box.Transform(transformations), minimumOverlapPercent))
                                   .ToArray();
            return all;
        }

        /// <summary>
        /// Boxes that hit no word are skipped, so the result can be shorter than boxes, and two
        /// boxes over the same word add it twice.
        /// </summary>
        public static IReadOnlyList<TokenizedWord> GetWordsUnderBoxes(TokenizedPage tokenizedPage, Box[] boxes)
        {
            var words = new List<TokenizedWord> { };

            foreach (var box in boxes)
            {
                var result = GetWordUnderBox(tokenizedPage, box);
                if (result != null)
                    words.Add(result);
            }

            return words.ToArray();
        }

        public static TokenizedWord GetWordUnderBox(TokenizedPage tokenizedPage, Box box)
        {
            return GetWordAndBelongingSectionUnderBox(tokenizedPage, box).word;
        }

        /// <summary>
        /// Returns the first word, in section, group and word order, that box overlaps at the 0.95
        /// threshold, with its section, or (null, null). No matrix is applied, so box must use page
        /// coordinates.
        /// </summary>
        public static (TokenizedWord word, TokenizedPageSection section) GetWordAndBelongingSectionUnderBox(this TokenizedPage tokenizedPage, Box box)
        {
            foreach (var s in tokenizedPage.Sections.Where(s => box.Intersects(Union(s.WordGroups))))
            {
                foreach (var group in s.WordGroups)
                {
                    foreach (var word in group.Words)
                    {
                        if (box.IsOverlapping(word.Box, 0.95))
                        {
                            return (word, s);
                        }
                    }
                }
            }

            return (null, null);
        }

        public static Matrix GetReverseTransformation(Matrix transformation)
        {
            // Inverting a clone leaves the caller's matrix unchanged.
            var reverseTransformation = transformation.Clone();
            reverseTransformation.Invert();
            return reverseTransformation;
        }

        public static Box Union(ImmutableArray<TokenizedWordGroup> wordGroups)
        {
            return wordGroups.SelectMany(wg => wg.Words)
                             .Select(word => word.Box)
                             .Union();
        }

        public static void DisposeAll(this ImmutableArray<Matching.WordMatch> words)
        {
            foreach (var match in words)
            {
                match.Dispose();
            }
        }

        public static bool Contains(this string source, string toCheck, StringComparison comp)
        {
            // A null source makes IndexOf yield null, and null >= 0 is false, so the result is
            // false.
            return source?.IndexOf(toCheck, comp) >= 0;
        }
    }
}
