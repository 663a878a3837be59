using System.Drawing;

namespace UiPath.Core.Activities.Anchor2
{
    /// <summary>
    /// A region with the score of its content match.
    /// </summary>
    public class Area
    {
        public Area(Rectangle region, double contentScore)
        {
            Region = region;
            ContentScore = contentScore;
        }

        public Rectangle Region { get; }

        public double ContentScore { get; }
    }
}
