using System.Drawing;

namespace UiPath.Shared.Anchor2
{
    /// <summary>
    /// An anchor's run-time region chosen for a target match, with how well its position relative
    /// to the target agrees with the design-time one.
    /// </summary>
    internal class AreaMatch : IElementScores
    {
        public AreaMatch(Area area, double angleScore, double distance, double distanceScore)
        {
            Region = area.Region;
            ContentScore = area.ContentScore;
            AngleScore = angleScore;
            Distance = distance;
            DistanceScore = distanceScore;
        }

        public double AngleScore { get; }
        public double Distance { get; }
        public double DistanceScore { get; }
        public double ContentScore { get; }
        public Rectangle Region { get; }
    }
}
