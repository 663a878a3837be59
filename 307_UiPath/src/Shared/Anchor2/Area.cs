using System.Drawing;

namespace UiPath.Shared.Anchor2
{
    /// <summary>
    /// A region found at run time, with the score of its content match (1 for an exact match).
    /// </summary>
    internal class Area
    {
        public Area(Rectangle region, double contentScore)
        {
            Region = region;
            ContentScore = contentScore;
        }

        public Rectangle Region { get; }

        public double ContentScore { get; }

        /// <summary>
        /// A region taken as it is, with a full content score.
        /// </summary>
        public static explicit operator Area(Rectangle region) => new Area(region, 1);
    }
}
