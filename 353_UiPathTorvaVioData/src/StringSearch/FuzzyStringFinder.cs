/*
 * Finds places in OCR'd words whose text is close to a search string, tolerating OCR errors and
 * words split into pieces. Search uses each word with a polygon as a starting point and, when
 * merging is allowed, keeps appending words while a neighbour exists to the right on the same
 * line. It yields a match whenever the joined text falls within a length window and an edit
 * distance, both derived from percentages of the search string's length. Merged candidates from
 * different starts can overlap, so SearchWithRemoveDuplicates filters them by box overlap. Results
 * are lazy and computed only while enumerated.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using UiPath.DocumentProcessing.Contracts;
using UiPath.TorvaVio.Data.DocumentModel;
using UiPath.TorvaVio.Data.Utils;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.Data.StringSearch
{
    internal class FuzzyStringFinder
    {
        /// <summary>
        /// This is the overlap fraction passed to IsOverlapping when comparing match boxes during
        /// deduplication.
        /// </summary>
        private const float MinOverlap = 0.65f;

        public IEnumerable<FuzzySearchMatch> SearchWithRemoveDuplicates(
            IEnumerable<TokenizedWord> wordTokensToSearchIn, string stringToFind, StringSearchOptions matchingOptions)
        {
            var results = Search(wordTokensToSearchIn, stringToFind, matchingOptions);
            // Without merging, every match is a single word, so the results are returned without
            // deduplication.
            return !matchingOptions.AllowWordMerging
                ? results
                : DeduplicateResults(results);
        }


        public IEnumerable<FuzzySearchMatch> Search(IEnumerable<TokenizedWord> wordTokensToSearchIn,
            string stringToFind, StringSearchOptions matchingOptions)
        {
            var (acceptableLevDistance, minLength, maxLength) =
                GetAcceptabilityParameters(stringToFind, matchingOptions);

            // Words without a polygon are excluded both as starts and as neighbours; all indexes
            // below refer to this filtered array.
            var wordTokens = wordTokensToSearchIn.Where(w => w.Polygon != null).ToArray();
            var normalizedSearchedString = stringToFind.ToCaseInsensitive();

            for (int currentWordIndex = 0; currentWordIndex < wordTokens.Length; currentWordIndex++)
            {
                int skipTokensForward = 0;
                var finalString = new StringBuilder();
                var allWords = new List<TokenizedWord>();
                var currentWord = wordTokens[currentWordIndex];

                // Width is point 1 minus point 0 in X, and height is point 0 minus the last point
                // in Y, both taken from the starting word; they stay fixed while more words are
                // appended.
                var averageWordWidth = currentWord.Polygon!.Points[1].X - currentWord.Polygon.Points[0].X;
                var averageWordHeight =
                    currentWord.Polygon!.Points[0].Y - currentWord.Polygon.Points[^1].Y;

                // With the default factor of 2 and a height of 12, this gives 24, which
                // GetNearestWordToTheRight later caps at a third of the word width.
                double maximumAllowedOverlap = matchingOptions.MaximumAllowedWordOverlap * averageWordHeight;

                // E.g. minLength 8, width 20 and height 12 give a horizontal range of 8*20/4*1.5 =
                // 60 and a vertical range of 12/4*1.5 = 4.5.
                double acceptableHorizontalRange = (minLength * averageWordWidth) / 4 * 1.5;
                double acceptableVerticalRange = (averageWordHeight / 4) * 1.5;

                while (true)
                {
                    // Texts are joined with no separator, so "INV" + "OICE" is compared as
                    // "INVOICE".
                    finalString.Append(currentWord.Text);
                    allWords.Add(currentWord);

                    var (matchSucceeded, levDistanceBetweenStringToFindAndCurrentWordgroup) =
                        AreFuzzyEquivalent(finalString.ToString().ToCaseInsensitive(), normalizedSearchedString,
                            acceptableLevDistance, minLength, maxLength);


                    if (matchSucceeded)
                    {
                        // A single word is yielded as-is; several words are combined by MergeWords
                        // into one word with a union box.
                        yield return new FuzzySearchMatch
                        {
                            Word = allWords.Count == 1 ? currentWord : MergeWords(allWords),
                            Distance = levDistanceBetweenStringToFindAndCurrentWordgroup
                        };
                    }

                    // Once the joined text is longer than the search string, adding more words can
                    // only lengthen it, so the loop stops (a longer text is still tested above,
                    // within the length window).
                    if (finalString.Length > normalizedSearchedString.Length)
                    {
                        break;
                    }

                    // Candidates start after the last appended word, and the reference point is
                    // that word's Points[0]. Only whether a neighbour exists matters: the word
                    // appended next is simply the next token in array order.
                    bool existsWordToTheRight = GetNearestWordToTheRight(
                        wordTokens.Skip(currentWordIndex + 1 + skipTokensForward).ToArray(),
                        currentWord.Polygon.Points[0], averageWordWidth, acceptableHorizontalRange,
                        acceptableVerticalRange, maximumAllowedOverlap) != null;
                    if (!matchingOptions.AllowWordMerging || !existsWordToTheRight)
                    {
                        break;
                    }

                    skipTokensForward++;
                    currentWord = wordTokens[currentWordIndex + skipTokensForward];
                }
            }
        }

        private static TokenizedWord? GetNearestWordToTheRight(IEnumerable<TokenizedWord> wordList,
            PointF topRightCornerOfPrevWord, double previousWordWidth, double acceptableHorizontalRange,
            double acceptableVerticalRange, double maximumAllowedOverlap)
        {
            var minYOfNeighbor = topRightCornerOfPrevWord.Y - acceptableVerticalRange;
            var maxYOfNeighbor = topRightCornerOfPrevWord.Y + acceptableVerticalRange;

            // E.g. a word width of 30 caps an allowed overlap of 24 down to 10.
            maximumAllowedOverlap = Math.Min(previousWordWidth / 3, maximumAllowedOverlap);

            TokenizedWord? nearestWord = null;

            var min_distance = float.MaxValue;
            foreach (var w in wordList.Where(w => w.Polygon != null))
            {
                var bottomLeftCorner = w.Polygon!.Points[0];

                // A candidate's point 0 may sit up to the allowed overlap to the left of the
                // reference X and must sit less than the horizontal range to its right. Its Y must
                // lie strictly within the vertical range. Among candidates, the smallest squared
                // distance wins, and ties keep the earlier word.
                if (bottomLeftCorner.X + maximumAllowedOverlap >= topRightCornerOfPrevWord.X &&
                    bottomLeftCorner.Y > minYOfNeighbor && bottomLeftCorner.Y < maxYOfNeighbor &&
                    bottomLeftCorner.X < topRightCornerOfPrevWord.X + acceptableHorizontalRange)
                {
                    var current_dist = (float)Math.Pow(topRightCornerOfPrevWord.X - bottomLeftCorner.X, 2) +
                                       (float)Math.Pow(topRightCornerOfPrevWord.Y - bottomLeftCorner.Y, 2);
                    if (current_dist < min_distance)
                    {
                        min_distance = current_dist;
                        nearestWord = w;
                    }
                }
            }

            return nearestWord;
        }

        private static (bool, int) AreFuzzyEquivalent(string actualString, string stringToFind,
            int acceptableLevDistance, int minLength, int maxLength)
        {
            // The length window is checked before the Levenshtein distance, so strings outside it
            // skip that computation and report int.MaxValue.
            if (actualString.Length < minLength || actualString.Length > maxLength)
            {
                return (false, int.MaxValue);
            }

            var distanceBetweenStringToFindAndCurrentWordgroup =
                stringToFind.CaseInsensitiveLevenshtein(actualString);
            // E.g. for "INVOICE" with an allowed distance of 1, "INV0ICE" matches at distance 1.
            if (distanceBetweenStringToFindAndCurrentWordgroup <= acceptableLevDistance)
            {
                return (true, distanceBetweenStringToFindAndCurrentWordgroup);
            }

            return (false, distanceBetweenStringToFindAndCurrentWordgroup);
        }

        private static TokenizedWord MergeWords(List<TokenizedWord> words)
        {
            var firstWord = words.First();
            var totalBox = words.Select(w => w.Box).Union();
            var polygons = words.Where(w => w.Polygon != null).Select(w => w.Polygon!).ToArray();
            Polygon? totalPolygon = null;
            if (polygons.Length > 1)
            {
                totalPolygon = polygons.Merge();
            }
            else if (polygons.Length == 1)
            {
                totalPolygon = polygons.Single();
            }

            var sb = new StringBuilder();
            foreach (var word in words)
            {
                sb.Append(word.Text);
            }

            var text = sb.ToString();
            // The merged word takes its index, line number and text type from the first word, and
            // the lowest OCR confidence among all the words.
            return new TokenizedWord(totalBox, totalPolygon, text, firstWord.IndexInText, words.Min(w => w.OcrConfidence),
                firstWord.VisualLineNumber, firstWord.TextType);
        }

        private static (int, int, int) GetAcceptabilityParameters(string stringToFind, StringSearchOptions matchingOptions)
        {
            // Both values truncate toward zero; e.g. a 10-character string with 15% and 30% gives
            // distance 1 and a length window of 7 to 13.
            var maximumLevensteinDistToMatchWords =
                (int)((stringToFind.Length * matchingOptions.MaximumLevensteinDistInPercentRelativeToLengthToMatchWords) /
                      100f);
            var acceptanceRangeLength =
                (int)((stringToFind.Length * matchingOptions.MaximumLengthDifferenceInPercentToMatchWords) / 100f);
            var minLength = stringToFind.Length - acceptanceRangeLength;
            var maxLength = stringToFind.Length + acceptanceRangeLength;
            return (maximumLevensteinDistToMatchWords, minLength, maxLength);
        }

        private static IEnumerable<FuzzySearchMatch> DeduplicateResults(IEnumerable<FuzzySearchMatch> allResults)
        {
            // Matches are sorted worst distance first, and a match is kept only if no later one
            // (equal or closer) overlaps its box by MinOverlap. The sort is stable, so among
            // overlapping matches with equal distance, the one that came later in the results
            // survives.
            var sorted = allResults.OrderByDescending((FuzzySearchMatch m) => m.Distance).ToArray();
            for (var index = 0; index < sorted.Length; index++)
            {
                var match = sorted[index];
                if (!sorted.Skip(index + 1).Any((FuzzySearchMatch m) =>
                        m.Word.Box.IsOverlapping(match.Word.Box, MinOverlap)))
                {
                    yield return match;
                }
            }
        }
    }
}
