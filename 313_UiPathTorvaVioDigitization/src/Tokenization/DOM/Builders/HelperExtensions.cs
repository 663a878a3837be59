/*
 * Computes the population standard deviation of a sequence of doubles, dividing by n rather than
 * n−1, and returns 0 for an empty sequence. Example: for {2, 4}, the mean is 3, the sum of squares
 * is 2, and the result is sqrt(2/2) = 1.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace UiPath.TorvaVio.Digitization.Tokenization.DOM.Builders
{
    internal static class HelperExtensions
    {
        public static double StdDev(this IEnumerable<double> values)
        {
            double ret = 0;
            // Materializes the sequence once, unless it is already an array, so that Average and
            // the loop do not enumerate it twice.
            var enumerable = values as double[] ?? values.ToArray();
            if (enumerable.Any())
            {
                //Compute the Average
                double avg = enumerable.Average();

                //Perform the Sum of (value-avg)_2_2
                double sum = 0;
                foreach (var item in enumerable)
                {
                    sum += (item - avg) * (item - avg);
                }

                //Put it all together
                ret = Math.Sqrt(sum / enumerable.Length);
            }

            return ret;
        }
    }
}
