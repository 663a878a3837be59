/*
 * Scores how alike two strings are, from 0.0 to 1.0, as one minus a weighted edit distance divided
 * by the longer length. Insertions and deletions cost 1, and substitutions cost 1 unless the
 * character pair is found in the similarity table. CalculateSimilarity first rejects strings whose
 * lengths differ too much, then calls ComputeLevenshteinDistance, which seeds the matrix edges and
 * has ComputeDistanceMatrix fill in the rest using AreSimilar.
 */
namespace UiPath.Shared.Text;

internal static class PercentageLevenshtein
{
    /// <summary>
    /// Results at or above this value get the small-string bonus.
    /// </summary>
    public const double LowestDefaultThreshold = 0.5;

    /// <summary>
    /// The default minimumScore, which only the length prefilter uses.
    /// </summary>
    public const double DefaultThreshold = 0.7;

    private const int SmallStringLength = 4;

    /// <summary>
    /// Substitution costs for look-alike character pairs; a pair that isn't found costs the full
    /// 1.0.
    /// </summary>
    private static readonly Dictionary<SimilarityKey, double> s_charsSimilarity = new()
    {
        { new(',', '.'), 0.3 },
        { new(',', '،'), 0.3 },
        { new('.', '،'), 0.3 },
        { new(':', ';'), 0.3 },
        { new('\'', '`'), 0.3 },
        { new('\'', '’'), 0.3 },
        { new('\'', '‘'), 0.3 },
        { new('`', '‘'), 0.3 },
        { new('`', '’'), 0.3 },
        { new('‘', '’'), 0.3 },
        { new('"', '“'), 0.3 },
        { new('"', '”'), 0.3 },
        { new('“', '”'), 0.3 },
        { new('0', 'O'), 0.25 },
        { new('_', ' '), 0.5 },
        { new('3', 'E'), 0.5 },
        { new('l', 'I'), 0.3 },
        { new('o', 'O'), 0.2 },
        { new('u', 'U'), 0.2 },
        { new('w', 'W'), 0.2 },
        { new('y', 'Y'), 0.3 },
        { new('p', 'P'), 0.2 },
        { new('v', 'V'), 0.2 },
        { new('s', 'S'), 0.2 },
        { new('k', 'K'), 0.3 },
        { new('z', 'Z'), 0.2 },
        { new('x', 'X'), 0.2 },
        { new('c', 'C'), 0.2 },
        { new('S', '$'), 0.3 },
        { new('s', '$'), 0.4 },
    };

    public static double CalculateSimilarity(string source, string target, double minimumScore = DefaultThreshold)
    {
        // https://en.wikipedia.org/wiki/Approximate_string_matching
        if (source == null || target == null) return 0.0;
        // Two empty strings also score 0.0, because this check runs before the equality check.
        if (source.Length == 0 || target.Length == 0) return 0.0;
        if (source == target) return 1.0;

        int sourceWordCount = source.Length;
        int targetWordCount = target.Length;

        // The prefilter applies only when both strings have at least 10 characters. For example,
        // 10 against 20 gives a ratio of 0.5, below the default 0.7 - 0.1 = 0.6, so 0 is returned
        // without computing any distance.
        if (sourceWordCount >= 10 && targetWordCount >= 10)
        {
            double minLength = Math.Min(sourceWordCount, targetWordCount);
            double maxLength = Math.Max(sourceWordCount, targetWordCount);
            double relativeLengths = minLength / maxLength;

            if (relativeLengths < minimumScore - 0.1)
            {
                return 0;
            }
        }

        double levenshteinDistance = ComputeLevenshteinDistance(source, target);
        // For example, "kitten" and "sitting", with no listed pairs, have distance 3, giving 1 -
        // 3/7 ≈ 0.571.
        double result = 1.0 - (levenshteinDistance / Math.Max(source.Length, target.Length));

        // for small strings (up to 4 characters), if we have a result above 0.5 we can increase it a bit
        if (Math.Min(source.Length, target.Length) <= SmallStringLength && result >= LowestDefaultThreshold)
        {
            // For example, "cat" and "cot" give 1 - 1/3 ≈ 0.667, which passes 0.5, and the shorter
            // length of 3 is within 4, so the score becomes ≈ 0.867.
            result += 0.2;
        }

        return Math.Min(1.0, result);
    }

    private static double ComputeLevenshteinDistance(string source, string target)
    {
        if (source is null || target is null)
        {
            return 0;
        }

        if (source.Length == 0 && target.Length == 0)
        {
            return 0;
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

        // The matrix holds doubles because listed pairs make substitution costs fractional; row 0
        // and column 0 hold the cost of inserting or deleting every character.
        var distance = new double[sourceWordCount + 1, targetWordCount + 1];

        for (var i = 0; i <= sourceWordCount; i++)
        {
            distance[i, 0] = i;
        }

        for (var j = 0; j <= targetWordCount; j++)
        {
            distance[0, j] = j;
        }

        distance.ComputeDistanceMatrix(sourceWordCount, targetWordCount, source, target);

        return distance[sourceWordCount, targetWordCount];
    }

    private static void ComputeDistanceMatrix(this double[,] distance, int sourceWordCount, int targetWordCount, string source, string target)
    {
        for (var i = 1; i <= sourceWordCount; i++)
        {
            for (var j = 1; j <= targetWordCount; j++)
            {
                var score = 1.0;
                // AreSimilar receives the target character first, so the table key is built as
                // (target char, source char).
                double levenshteinPenalty = AreSimilar(target[j - 1], source[i - 1], out score) ? score : 1.0;

                var cost = target[j - 1] == source[i - 1] ? 0.0 : levenshteinPenalty;

                // Takes the cheapest of deleting from the source, inserting into the target, or
                // substituting at the weighted cost.
                distance[i, j] = Math.Min(
                        Math.Min(distance[i - 1, j] + 1, distance[i, j - 1] + 1),
                        distance[i - 1, j - 1] + cost);
            }
        }
    }

    private static bool AreSimilar(char source, char target, out double score)
    {
        var key = new SimilarityKey(source, target);
        return s_charsSimilarity.TryGetValue(key, out score);
    }
}
