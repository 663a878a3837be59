// Stand-in for the AForge.NET math library: the histogram that the intensity statistics hand out.
namespace AForge.Math
{
    public class Histogram
    {
        public Histogram(int[] values)
        {
            Values = values;
        }

        /// <summary>The count of each bin.</summary>
        public int[] Values { get; }

        /// <summary>The sum of all bins.</summary>
        public long TotalCount => System.Linq.Enumerable.Sum(Values, v => (long)v);
    }
}
