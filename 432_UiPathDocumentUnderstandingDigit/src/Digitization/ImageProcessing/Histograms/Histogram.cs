/*
 * Holds an array of bin values together with their total.
 */
using System.Collections.Generic;

namespace UiPath.DocumentUnderstanding.Digitizer.Digitization.ImageProcessing.Histograms
{
    internal class Histogram
    {
        public int[] Values { get; }

        public long TotalCount { get; }

        public Histogram(int[] values)
        {
            Values = values;
            // Summed as long because the total of many int bins can exceed int.MaxValue.
            TotalCount = SumAsLong(values);
        }

        private static long SumAsLong(IEnumerable<int> values)
        {
            long sum = 0;
            foreach (var val in values)
            {
                sum += val;
            }
            return sum;
        }
    }
}
