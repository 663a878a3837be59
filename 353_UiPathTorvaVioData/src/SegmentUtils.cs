/*
 * Reports whether [x1, x1+length1) and [x2, x2+length2) share length; touching intervals like
 * (0,5),(5,3) don't.
 */
using System;

namespace UiPath.TorvaVio.Data
{
    internal static class SegmentUtils
    {
        public static bool AreOverlapping(int x1, int length1, int x2, int length2)
        {
            return (Math.Min(x1 + length1, x2 + length2) - Math.Max(x1, x2)) > 0;
        }
    }
}
