/*
 * Relation options: position factors, a threshold provider, and switches that turn the distance
 * and angle checks on or off.
 */
namespace UiPath.Shared.Anchor2
{
    internal interface IRelationOptions
    {
        PositionFactors Factors { get; }
        IRelationThresholdProvider Provider { get; }
        bool IsDistanceEnabled { get; }
        bool IsAngleEnabled { get; }
    }
}
