/*
 * Thresholds for judging whether distance, positional score, angle and content are close. It also
 * supplies checks for a far angle and a far distance.
 */
namespace UiPath.Shared.Anchor2
{
    internal interface ISimilarityThresholdProvider
    {
        double IsCloseDistanceThreshold { get; }
        double IsClosePositionalScoreThreshold { get; }
        IScoreSimilarity DistanceScoreFarThresholds { get; }
        double IsFarAngleThreshold { get; }
        double IsCloseAngleThreshold { get; }

        double IsCloseContentThreshold { get; }
    }
}
