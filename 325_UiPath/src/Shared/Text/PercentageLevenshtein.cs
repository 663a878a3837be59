/*
 * Scores how alike two strings are, from 0 to 1, using a weighted Levenshtein distance.
 * Substituting a listed look-alike pair, such as comma and period or zero and capital O, costs the
 * table weight instead of 1. Insertions and deletions cost 1. The distance is divided by the
 * longer length, short strings get a bonus, and long strings of very different lengths are
 * rejected before the matrix is built.
 */
using System;
using System.Collections.Generic;

namespace UiPath.Shared.Text
{
    public static class PercentageLevenshtein
    {
        private const double LengthDifferencePercentage = 0.6;

        /// <summary>
        /// Weights are substitution costs, so lower means closer. A character pair missing from the
        /// table costs a full 1.
        /// </summary>
        private static readonly Dictionary<SimilarityKey, double> s_charsSimilarity =
            new()
            {
                { new SimilarityKey(','    , '.' ), 0.30},
                { new SimilarityKey(','    , '،' ), 0.30},
                { new SimilarityKey('.'    , '،' ), 0.30},
                { new SimilarityKey(':'    , ';' ), 0.30},
                { new SimilarityKey('\''   , '`' ), 0.30},
                { new SimilarityKey('\''   , '’' ), 0.30},
                { new SimilarityKey('\''   , '‘' ), 0.30},
                { new SimilarityKey('`'    , '‘' ), 0.30},
                { new SimilarityKey('`'    , '’' ), 0.30},
                { new SimilarityKey('‘'    , '’' ), 0.30},
                { new SimilarityKey('"'    , '“' ), 0.30},
                { new SimilarityKey('"'    , '”' ), 0.30},
                { new SimilarityKey('“'    , '”' ), 0.30},
                { new SimilarityKey('0'    , 'O' ), 0.25},
                { new SimilarityKey('_'    , ' ' ), 0.50},
                { new SimilarityKey('3'    , 'E' ), 0.50},
                { new SimilarityKey('l'    , 'I' ), 0.30},
                { new SimilarityKey('o'    , 'O' ), 0.20},
                { new SimilarityKey('u'    , 'U' ), 0.20},
                { new SimilarityKey('w'    , 'W' ), 0.20},
                { new SimilarityKey('y'    , 'Y' ), 0.30},
                { new SimilarityKey('p'    , 'P' ), 0.20},
                { new SimilarityKey('v'    , 'V' ), 0.20},
                { new SimilarityKey('s'    , 'S' ), 0.20},
                { new SimilarityKey('k'    , 'K' ), 0.30},
                { new SimilarityKey('z'    , 'Z' ), 0.20},
                { new SimilarityKey('x'    , 'X' ), 0.20},
                { new SimilarityKey('c'    , 'C' ), 0.20},
                { new SimilarityKey('S'    , '$' ), 0.30},
                { new SimilarityKey('s'    , '$' ), 0.40},
            };

        
        /// <summary>
        /// minimumScore only drives the length pre-check; the returned score is never compared with
        /// it.
        /// </summary>
        public static double CalculateSimilarity(string source, string target, double minimumScore = 0.70)
        {
            if (source == null || target == null)
            {
                return 0.0;
            }

            // Any null or empty input scores 0, even two empty strings, because this runs before
            // the equality check.
            if (source.Length == 0 || target.Length == 0)
            {
                return 0.0;
            }

            if (source == target)
            {
                return 1.0;
            }

            var sourceWordCount = source.Length;
            var targetWordCount = target.Length;

            // These counts are character lengths. For two strings of at least 10 characters, a
            // length ratio below minimumScore - 0.1 returns 0 at once. With the default 0.70,
            // lengths 10 and 17 give 0.588, which is below 0.6, so the result is 0.
            if (sourceWordCount >= 10 && targetWordCount >= 10)
            {
                var lengthDifferencePercentage = sourceWordCount < targetWordCount
                        ? sourceWordCount / (double)targetWordCount
                        : targetWordCount / (double)sourceWordCount;

                if (lengthDifferencePercentage < minimumScore - 0.1)
                {
                    return 0;
                }
            }

            var stepsToSame = ComputeLevenshteinDistance(source, target);
            // The distance is a double, so this is floating-point division. For example, "hello"
            // against "hallo" has distance 1, giving 1 - 1/5 = 0.8.
            var result = (1.0 - (stepsToSame / Math.Max(source.Length, target.Length)));
            
            // If the shorter string has at most 4 characters and the score is already 0.5 or more,
            // 0.2 is added and the sum is capped at 1 below. For example, "cat" against "cut"
            // scores 0.667 and becomes 0.867.
            if (Math.Min(source.Length, target.Length) <= SmallStringLength && result >= LowestDefaultThreshold)
            {
                result += 0.2;
            }

            return Math.Min(1.0, result);
        }


        public const double LowestDefaultThreshold = 0.5;
        public const double DefaultThreshold = 0.7;
        private const int SmallStringLength = 4;

        private static double ComputeLevenshteinDistance(string source, string target)
        {
            if (source == null || target == null)
            {
                return 0.0;
            }
            if (source.Length == 0 && target.Length == 0)
            {
                return 0.0;
            }
            if (source == target)
            {
                return source.Length;
            }
            var sourceWordCount = source.Length;
            var targetWordCount = target.Length;
            if (sourceWordCount == 0)
            {
                return targetWordCount;
            }
            if (targetWordCount == 0)
            {
                return sourceWordCount;
            }
            // The matrix has one extra row and column. The first column holds 0..n and the first
            // row 0..m, the costs of deleting or inserting every character, and the bottom-right
            // cell is returned.
            var distance = new double[sourceWordCount + 1, targetWordCount + 1];
            // The loop bodies are empty because the increment clause does the work: it stores i
            // and then advances it.
            for (var i = 0; i <= sourceWordCount; distance[i, 0] = i++)
            {
            }
            for (var j = 0; j <= targetWordCount; distance[0, j] = j++)
            {
            }
            distance.ComputeDistanceMatrix(sourceWordCount, targetWordCount, source, target);
            return distance[sourceWordCount, targetWordCount];
        }

        private static void ComputeDistanceMatrix(this double[,] distance, int sourceWordCount, int targetWordCount,
            string source, string target)
        {
            // Each cell takes the cheapest of a deletion (the cell above + 1), an insertion (the
            // cell to the left + 1), or a substitution (the diagonal cell + cost).
            for (var i = 1; i <= sourceWordCount; i++)
            {
                for (var j = 1; j <= targetWordCount; j++)
                {
                    double score = 1.0;
                    // The lookup passes the target character first. For source "1.5" and target
                    // "1,5", the key (',', '.') costs 0.30, so the distance is 0.3 and the score
                    // is 1 - 0.3/3 = 0.9. The short-string bonus then raises it to 1.1, which is
                    // capped at 1.0.
                    double cost = AreSimilar(target[j - 1], source[i - 1], ref score) ? score : 1.0;

                    // This runs after the lookup, so identical characters always cost 0.
                    cost = target[j - 1] == source[i - 1] ? 0 : cost;

                    distance[i, j] = Math.Min(
                            Math.Min(distance[i - 1, j] + 1, distance[i, j - 1] + 1),
                            distance[i - 1, j - 1] + cost);
                }
            }
        }

        private static bool AreSimilar(char source, char target, ref double score)
        {
            // On a miss, TryGetValue sets score to 0 and the caller falls back to a cost of 1.
            var result = s_charsSimilarity.TryGetValue(new SimilarityKey(source, target), out score);
            return result;
        }
    }
}
