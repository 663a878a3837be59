/*
 * Chooses an outline polygon for a run of character tokens, preferring the polygons of the source
 * words those tokens point to and otherwise falling back to the union of the token boxes. When
 * word indexes are used, FindBestPolygon gathers the referenced words and takes them whole if the
 * tokens cover every character. Otherwise GetWordBounds finds where inside the first and last
 * words the tokens start and end, and those two words are cropped with Polygon.Split before
 * merging. Unless the skew is large, the merged polygon is kept only if it contains both end
 * tokens' inner edge midpoints.
 */
using UiPath.DocumentProcessing.Contracts;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Drawing;
using System.Linq;
using UiPath.TorvaVio.Data.Utils;
using UiPath.TorvaVio.Digitization.Tokenization.Raw;
using System;
using System.Text;


namespace UiPath.TorvaVio.Digitization.Tokenization.DOM.Builders
{
    internal static class TokenWordFinder
    {
        private const int MaxSkewAngleForPolygonGeneration = 5;

        /// <summary>
        /// Example: words "total" and "due" with tokens "aldu" give bounds (3, 1). The first word
        /// is cut with Split(3, 5).Item2 and the last with Split(2, 3).Item1; any middle words stay
        /// whole.
        /// </summary>
        public static Polygon FindBestPolygon(this ImmutableArray<Token> tokens, ImmutableArray<OriginalWord> originalWordsFromSource, bool useWordIndex, float originalSkewAngle)
        {
            if (!useWordIndex)
            {
                return tokens.Union().ToPolygon();
            }

            var wordsContainingTokens = FindWordsContainingTokens(tokens, originalWordsFromSource);
            if (wordsContainingTokens.Count == 0)
                return tokens.Union().ToPolygon();

            var totalLength = wordsContainingTokens.Sum(w => w.Text.Length);
            // A token count equal to the words' total length means the tokens span the words
            // completely, so nothing is cropped.
            if (tokens.Length == totalLength)
            {
                return wordsContainingTokens.Select(w => w.Polygon).Merge();
            }

            var (firstTokenIndex, lastTokenIndex) = tokens.GetWordBounds(wordsContainingTokens.ToImmutableArray());
            if (firstTokenIndex == -1 || lastTokenIndex == -1)
                return tokens.Union().ToPolygon();

            var polygonsForTokens = new List<Polygon>();
           
            for (var i = 0; i < wordsContainingTokens.Count; i++)
            {
                Polygon polygon;
                if (i == 0)
                {
                    var wordLength = wordsContainingTokens[0].Text.Length;
                    var polygonWord = wordsContainingTokens[0].Polygon;
                    // Keeps the first word whole when the tokens start at its first character and
                    // either run on into later words or end at its last character; otherwise crops
                    // its end, its start or both.
                    if (firstTokenIndex == 0 &&
                        (wordsContainingTokens.Count > 1 || lastTokenIndex == wordLength - 1))
                    {
                        polygon = polygonWord;
                    }
                    else if (firstTokenIndex == 0 && wordsContainingTokens.Count == 1 && lastTokenIndex != wordLength - 1)
                    {
                        polygon = polygonWord.Split(lastTokenIndex + 1, wordLength).Item1;
                    }
                    else if (firstTokenIndex > 0 &&
                        (wordsContainingTokens.Count > 1 || lastTokenIndex == wordLength - 1))
                    {
                        polygon = polygonWord.Split(firstTokenIndex, wordLength).Item2;
                    }
                    else
                    {
                        // Crops the start, then cuts the remaining wordLength - firstTokenIndex
                        // characters after lastTokenIndex - firstTokenIndex + 1 of them. Example:
                        // tokens "voi" in "invoice" (offsets 2 to 4) give Split(2, 7).Item2, then
                        // Split(3, 5).Item1.
                        polygon = polygonWord.Split(firstTokenIndex, wordLength).Item2.Split(lastTokenIndex - firstTokenIndex + 1, wordLength - firstTokenIndex).Item1;
                    }
                }
                else if (i == wordsContainingTokens.Count - 1)
                {
                    if (lastTokenIndex == wordsContainingTokens[i].Text.Length - 1)
                    {
                        polygon = wordsContainingTokens[i].Polygon;
                    }
                    else
                    {
                        polygon = wordsContainingTokens[i].Polygon.Split(lastTokenIndex + 1, wordsContainingTokens[i].Text.Length).Item1;
                    }
                }
                else
                {
                    polygon = wordsContainingTokens[i].Polygon;
                }

                polygonsForTokens.Add(polygon);
            }

            var mergedPolygons = polygonsForTokens.Merge();
            var firstTokenMiddleRight = new PointF((float)tokens.First().Box.Right, (float)tokens.First().Box.VerticalCenter);
            var lastTokenMiddleLeft = new PointF((float)tokens.Last().Box.Left, (float)tokens.Last().Box.VerticalCenter);
            // Beyond the skew threshold the containment check is skipped. Otherwise the merged
            // polygon must contain the midpoint of the first token's right edge and the midpoint
            // of the last token's left edge.
            if (Math.Abs(originalSkewAngle) > MaxSkewAngleForPolygonGeneration || (mergedPolygons.ContainsPoint(firstTokenMiddleRight) && mergedPolygons.ContainsPoint(lastTokenMiddleLeft)))
            {
                return mergedPolygons;
            }
            
            return tokens.Union().ToPolygon();
        }

        /// <summary>
        /// Collects the distinct source words referenced by tokens whose WordIndex is not -1, in
        /// order of first reference. Words without a polygon are left out, and the list is empty
        /// when there are no source words.
        /// </summary>
        private static List<OriginalWord> FindWordsContainingTokens(ImmutableArray<Token> tokens, ImmutableArray<OriginalWord> originalWordsFromSource)
        {
            var result = new List<OriginalWord>();

            if (originalWordsFromSource.Any())
            {
                foreach (var token in tokens.Where(t => t.WordIndex != -1))
                {
                    var word = originalWordsFromSource[token.WordIndex];
                    if (word?.Polygon != null && !result.Contains(word))
                    {
                        result.Add(word);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the offsets of the first and last token characters inside their own words, or
        /// (-1, -1) when the token text does not occur in the words' joined text. Example: "total"
        /// and "due" join to "totaldue" with offsets 0,1,2,3,4,0,1,2; tokens "aldu" match positions
        /// 3 to 6, giving (3, 1).
        /// </summary>
        public static (int, int) GetWordBounds(this ImmutableArray<Token> tokens, ImmutableArray<OriginalWord> subsetOfWordsThatContainTheTokens)
        {
            var (mapOfFullWords, ocrStringWithoutSpaces) = ConcatenateWords(subsetOfWordsThatContainTheTokens);
            var stringFromDigitizationWithoutSpaces = new string(tokens.Select(t => t.Char).ToArray());

            var (startIndex, endIndex) = FindStartAndEnd(ocrStringWithoutSpaces, stringFromDigitizationWithoutSpaces);

            if (startIndex == -1)
                return (-1, -1);

            var firstTokenWordStartIndex = mapOfFullWords[startIndex];
            var lastTokenWordEndIndex = mapOfFullWords[endIndex];
            
            return (firstTokenWordStartIndex, lastTokenWordEndIndex);
        }

        /// <summary>
        /// Uses the first occurrence; endIndex is the inclusive index of the match's last
        /// character, kept within the string.
        /// </summary>
        private static (int, int) FindStartAndEnd(string ocrStringWithoutSpaces, string stringFromDigitization)
        {
            var startIndex = ocrStringWithoutSpaces.IndexOf(stringFromDigitization);
            if (startIndex == -1)
                return (-1, -1);

            var endIndex = startIndex + stringFromDigitization.Length - 1;

            endIndex = Math.Min(endIndex, ocrStringWithoutSpaces.Length - 1);

            return (startIndex, endIndex);
        }

        /// <summary>
        /// Joins the word texts with no separator and records each character's index within its own
        /// word, so positions in the joined text map back to word offsets.
        /// </summary>
        private static (int[], string) ConcatenateWords(
            ImmutableArray<OriginalWord> subsetOfWordsThatContainTheTokens
        )
        {
            var mapOfFullWords = new List<int>();
            var words = new StringBuilder();

            foreach (var word in subsetOfWordsThatContainTheTokens)
            {
                for (var i = 0; i < word.Text.Length; i++)
                {
                    words.Append(word.Text[i]);
                    mapOfFullWords.Add(i);
                }
            }
            return (mapOfFullWords.ToArray(), words.ToString());
        }
    }
}
