/*
 * Numeric thresholds for relating elements: distance limits, alignment and angle deviation, and
 * overlap ratios for contains and intersects. It also supplies a similarity checker for far center
 * distances.
 */
namespace UiPath.Shared.Anchor2
{
    internal interface IRelationThresholdProvider
    {
        double DistanceMaxScaleFactor { get; }
        double MinimumDistance { get; }
        double AlignmentThreshold { get; }
        double AngleMaxDeviation { get; }
        double OverlapContainsThreshold { get; }
        double OverlapIntersectsThreshold { get; }
        double RelationAlignmentVerticalOverlap { get; }
        double AlignmentOverlapThreshold { get; }
        IScoreSimilarity CenterDistanceScoreFarThresholds { get; }
    }
}
