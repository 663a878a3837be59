namespace UiPath.Studio.App.Search
{
    /// <summary>
    /// Jaro-Winkler similarity of two texts, ignoring case: 1 for equal texts, 0 when nothing matches
    /// or either is empty.
    /// </summary>
    public static class JaroWinkler
    {
        private const double PrefixScale = 0.1;
        private const int MaxPrefixLength = 4;

        public static double RateSimilarity(string first, string second)
        {
            if (string.IsNullOrEmpty(first) || string.IsNullOrEmpty(second))
            {
                return 0;
            }

            first = first.ToLowerInvariant();
            second = second.ToLowerInvariant();

            if (first == second)
            {
                return 1;
            }

            var matchWindow = Math.Max(0, Math.Max(first.Length, second.Length) / 2 - 1);
            var firstMatched = new bool[first.Length];
            var secondMatched = new bool[second.Length];
            var matches = 0;

            for (var i = 0; i < first.Length; i++)
            {
                var start = Math.Max(0, i - matchWindow);
                var end = Math.Min(second.Length - 1, i + matchWindow);
                for (var j = start; j <= end; j++)
                {
                    if (!secondMatched[j] && first[i] == second[j])
                    {
                        firstMatched[i] = true;
                        secondMatched[j] = true;
                        matches++;
                        break;
                    }
                }
            }

            if (matches == 0)
            {
                return 0;
            }

            // Matched characters that stand in another order, counted in halves.
            var transpositions = 0;
            for (int i = 0, j = 0; i < first.Length; i++)
            {
                if (!firstMatched[i])
                {
                    continue;
                }

                while (!secondMatched[j])
                {
                    j++;
                }

                if (first[i] != second[j])
                {
                    transpositions++;
                }

                j++;
            }

            var jaro = ((double)matches / first.Length + (double)matches / second.Length +
                        (matches - transpositions / 2.0) / matches) / 3;

            var prefix = 0;
            while (prefix < Math.Min(MaxPrefixLength, Math.Min(first.Length, second.Length)) && first[prefix] == second[prefix])
            {
                prefix++;
            }

            return jaro + prefix * PrefixScale * (1 - jaro);
        }
    }
}
