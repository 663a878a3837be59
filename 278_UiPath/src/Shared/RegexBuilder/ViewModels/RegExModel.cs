/*
 * A match as a start offset and an exclusive end offset, with value equality: two positions are
 * equal when both offsets match, and the comparer lets them serve as keys in hash-based
 * collections.
 */
using System.Collections.Generic;

namespace UiPath.Shared.RegexBuilder.ViewModels
{
    public class RegExMatchPosition
    {
        public int Start { get; set; }
        public int End { get; set; }
        public RegExMatchPosition(int start, int end)
        {
            Start = start;
            End = end;
        }

        public override bool Equals(object obj)
        {
            var comparer = new RegExMatchPositionEqualityComparer();
            return comparer.Equals(this, obj as RegExMatchPosition);
        }

        public static bool operator ==(RegExMatchPosition x, RegExMatchPosition y)
        {
            // Checks x for null first so a null on the left never calls Equals; two nulls are
            // equal here, while the comparer itself treats any null as unequal.
            return (object)x == null ? (object)y == null : x.Equals(y);
        }

        public static bool operator !=(RegExMatchPosition x, RegExMatchPosition y)
        {
            return !(x == y);
        }
    }

    public class RegExMatchPositionEqualityComparer : IEqualityComparer<RegExMatchPosition>
    {
        public bool Equals(RegExMatchPosition x, RegExMatchPosition y)
        {
            if ((object)x == null || (object)y == null)
            {
                return false;
            }

            if (x == (object)y)
            {
                return true;
            }

            return x.Start == y.Start && x.End == y.End;
        }

        public int GetHashCode(RegExMatchPosition obj)
        {
            if ((object)obj == null)
            {
                return 0;
            }
            int hashStart = obj.Start.GetHashCode();
            int hashEnd = obj.End.GetHashCode();
            // XOR of both hashes, so (2,5) and (5,2) hash alike; only Equals tells them apart.
            return hashStart ^ hashEnd;
        }
    }
}
