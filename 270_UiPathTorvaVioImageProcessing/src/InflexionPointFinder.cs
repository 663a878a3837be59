using System.Collections.Immutable;

namespace UiPath.TorvaVio.ImageProcessing
{
    /// <summary>
    /// Finds the turning points of a histogram profile.
    /// </summary>
    internal static class InflexionPointFinder
    {
        /// <summary>
        /// Positions, in ascending order, of the valleys of the values: a run of equal values (one or more)
        /// lower than the value next to it on each side that has one gives the middle of the run. A run at
        /// an end needs only its inner neighbour to be higher; a flat profile has no valley.
        /// Example: 5 0 0 0 5 2 4 gives 2 and 5.
        /// </summary>
        public static ImmutableArray<int> GetLocalMinima(ImmutableArray<int> values)
        {
            var result = ImmutableArray.CreateBuilder<int>();
            var start = 0;
            while (start < values.Length)
            {
                var end = start;
                while (end + 1 < values.Length && values[end + 1] == values[start])
                {
                    end++;
                }

                var lowerThanBefore = start == 0 || values[start - 1] > values[start];
                var lowerThanAfter = end == values.Length - 1 || values[end + 1] > values[end];
                var hasNeighbour = start > 0 || end < values.Length - 1;
                if (lowerThanBefore && lowerThanAfter && hasNeighbour)
                {
                    result.Add((start + end) / 2);
                }

                start = end + 1;
            }

            return result.ToImmutable();
        }
    }
}
