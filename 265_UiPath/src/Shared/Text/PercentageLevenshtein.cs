/*
 * Scores how alike two strings are, from 0 to 1, using a weighted Levenshtein edit distance.
 * CalculateSimilarity screens out null, empty and identical input, and also, for strings of 10 or
 * more characters, badly mismatched lengths. ComputeLevenshteinDistance then seeds the edges of a
 * (length+1)-sized matrix and ComputeDistanceMatrix fills the rest. AreSimilar looks up
 * substitutions between character pairs listed in s_charsSimilarity, and such a pair costs its
 * weight instead of 1, so look-alike glyphs lower the score less. The table is only read after it
 * is built.
 */
namespace UiPath.Shared.Text
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Computes the Levenshtein distance
    /// https://en.wikipedia.org/wiki/Levenshtein_distance
    /// </summary>
    public static class PercentageLevenshtein
    {
        public const double LowestDefaultThreshold = 0.5;
        public const double DefaultThreshold = 0.7;

        /// <summary>
        /// Strings whose shorter side has at most this many characters get a 0.2 bonus once they
        /// reach LowestDefaultThreshold.
        /// </summary>
        private const int SmallStringLength = 4;
        private const double LengthDifferencePercentage = 0.6;

        // Similarity weights for specific pairs of characters
        private static readonly Dictionary<SimilarityKey, double> s_charsSimilarity = new Dictionary<SimilarityKey, double>()
        {
            // Punctuation characters
            { new SimilarityKey(',', '.'), 0.3 },
            { new SimilarityKey(',', '،'), 0.3 },
            { new SimilarityKey('.', '،'), 0.3 },
            { new SimilarityKey(':', ';'), 0.3 },
            { new SimilarityKey('\'','`'), 0.3 },
            { new SimilarityKey('\'','’'), 0.3 },
            { new SimilarityKey('\'','‘'), 0.3 },
            { new SimilarityKey('`','‘'), 0.3 },
            { new SimilarityKey('`','’'), 0.3 },
            { new SimilarityKey('‘','’'), 0.3 },
            { new SimilarityKey('"','“'), 0.3 },
            { new SimilarityKey('"','”'), 0.3 },
            { new SimilarityKey('“','”'), 0.3 },
            // Common characters substitutions in pdf fonts
            { new SimilarityKey('0','O'), 0.25 },
            { new SimilarityKey('_',' '), 0.5 },
            { new SimilarityKey('3','E'), 0.5 },
            { new SimilarityKey('l','I'), 0.3 },
            { new SimilarityKey('o','O'), 0.2 },
            { new SimilarityKey('u','U'), 0.2 },
            { new SimilarityKey('w','W'), 0.2 },
            { new SimilarityKey('y','Y'), 0.3 },
            { new SimilarityKey('p','P'), 0.2 },
            { new SimilarityKey('v','V'), 0.2 },
            { new SimilarityKey('s','S'), 0.2 },
            { new SimilarityKey('k','K'), 0.3 },
            { new SimilarityKey('z','Z'), 0.2 },
            { new SimilarityKey('x','X'), 0.2 },
            { new SimilarityKey('c','C'), 0.2 },
            { new SimilarityKey('S','$'), 0.3 },
            { new SimilarityKey('s','$'), 0.4},
        };

        public static double CalculateSimilarity(string source, string target, double minimumScore = DefaultThreshold)
        {
            if (source == null || target == null)
            {
                return 0.0;
            }

            if (source.Length == 0 || target.Length == 0)
            {
                return 0.0;
            }

            if (source == target)
            {
                return 1.0;
            }

            // check similarity
            int sourceWordCount = source.Length;
            int targetWordCount = target.Length;
            double sizeRatio = -1;
            // The counts are character lengths; the rough ratio check runs only when both strings
            // have at least 10.
            if (sourceWordCount >= 10 && targetWordCount >= 10)
            {
                // For large expressions, first make a rough similarity check

                if (sourceWordCount < targetWordCount)
                {
                    sizeRatio = (double)sourceWordCount / targetWordCount;
                }
                else
                {
                    sizeRatio = (double)targetWordCount / sourceWordCount;
                }

                // Skip the string if the length difference guarantees an unsuccesful match
                if (sizeRatio < minimumScore - 0.1)
                {
                    // With the default 0.7, lengths 10 and 20 give a ratio of 0.5, below 0.6, so
                    // the pair scores 0 without computing the distance.
                    return 0.0;
                }
            }

            double distance = ComputeLevenshteinDistance(source, target);
            // Distance is normalized by the longer length: "cat" against "cot" has distance 1, so
            // the score is 1 - 1/3 ≈ 0.667.
            double score = 1.0 - (distance / Math.Max(source.Length, target.Length));

            // Continuing the example, the shorter length 3 is at most 4 and 0.667 reaches 0.5, so
            // the score becomes about 0.867; the final Min caps any bonus at 1.0.
            if (Math.Min(source.Length, target.Length) <= SmallStringLength && score >= LowestDefaultThreshold)
            {
                score += 0.2;
            }

            return Math.Min(1.0, score);
        }

        #region Private methods

        /// <summary>
        /// WARNING: Two conventions (lowest similarity, highest similarity) and (highest distance, lowest distance) are meant to be used in the score calculation somewhere
        /// DIFFERENCE is the LOWEST SIMILARITY (0).
        /// </summary>
        /// <param name="source">The source string</param>
        /// <param name="target">The target string</param>
        /// <returns>The distance between source and target strings</returns>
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

            int sourceWordCount = source.Length;
            int targetWordCount = target.Length;

            // Step 1
            if (sourceWordCount == 0)
            {
                return targetWordCount;
            }

            if (targetWordCount == 0)
            {
                return sourceWordCount;
            }

            // Cell [i, j] holds the cheapest cost of turning the first i source characters into
            // the first j target characters, so the answer is the bottom-right cell.
            double[,] distance = new double[sourceWordCount + 1, targetWordCount + 1];

            // Step 2
            for (int i = 0; i <= sourceWordCount; distance[i, 0] = i, i++)
            {
            }

            // Together with the loop above, the edge cells cost i deletions or j insertions, the
            // price of matching against an empty prefix.
            for (int j = 0; j <= targetWordCount; distance[0, j] = j, j++)
            {
            }

            ComputeDistanceMatrix(distance, sourceWordCount, targetWordCount, source, target);

            return distance[sourceWordCount, targetWordCount];
        }

        private static void ComputeDistanceMatrix(
            this double[,] distance,
            int sourceWordCount,
            int targetWordCount,
            string source,
            string target)
        {
            // Step 3
            for (int i = 1; i <= sourceWordCount; i++)
            {
                // Step 4
                for (int j = 1; j <= targetWordCount; j++)
                {
                    // Step 5
                    double fullMismatch = 1.0;
                    // TryGetValue sets fullMismatch to 0 when the pair is absent, so the ternary
                    // falls back to 1.0 instead of using it; a listed pair costs its weight, for
                    // example 0.3.
                    double cost = AreSimilar(target[j - 1], source[i - 1], ref fullMismatch) ? fullMismatch : 1.0;

                    // Exact matches cost 0 even if the table lists them; the cell then takes the
                    // minimum of deletion, insertion (1 each) and this substitution cost.
                    double costIfNotEmpty = (target[j - 1] == source[i - 1]) ? 0 : cost;

                    // Step 6
                    distance[i, j] = Math.Min(Math.Min(distance[i - 1, j] + 1, distance[i, j - 1] + 1), distance[i - 1, j - 1] + costIfNotEmpty);
                }
            }
        }

        private static bool AreSimilar(char source, char target, ref double score)
        {
            // A lookup succeeds only for pairs that SimilarityKey equality matches against a table
            // key; the caller passes the target character first.
            var key = new SimilarityKey(source, target);
            return s_charsSimilarity.TryGetValue(key, out score);
        }

        #endregion
    }
}
