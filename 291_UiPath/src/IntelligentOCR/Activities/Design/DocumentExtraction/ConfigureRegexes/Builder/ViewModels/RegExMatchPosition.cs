/*
 * A mutable start and end pair for a regex match, with a comparer that treats two positions as
 * equal when both bounds match.
 */
using System.Collections.Generic;

namespace UiPath.IntelligentOCR.Activities.Design.DocumentExtraction.ConfigureRegexes.Builder.ViewModels
{
    internal class RegExMatchPosition
    {
        public int Start { get; set; }
        public int End { get; set; }

        public RegExMatchPosition(int start, int end)
        {
            Start = start;
            End = end;
        }
    }

    internal class RegExMatchPositionEqualityComparer : IEqualityComparer<RegExMatchPosition>
    {
        public bool Equals(RegExMatchPosition x, RegExMatchPosition y)
        {
            // A null on either side gives false, and this runs before the reference check, so even
            // two nulls compare unequal.
            if (x == null || y == null)
            {
                return false;
            }
            if (ReferenceEquals(x, y))
            {
                return true;
            }

            return x.Start == y.Start && x.End == y.End;
        }

        public int GetHashCode(RegExMatchPosition obj)
        {
            if (obj == null)
            {
                return 0;
            }

            var startCode = obj.Start.GetHashCode();
            var endCode = obj.End.GetHashCode();

            // An int hashes to itself, so (3, 5) gives 3 ^ 5 = 6; (5, 3) gets the same hash, but
            // Equals still tells the two apart.
            return startCode ^ endCode;
        }
    }
}
