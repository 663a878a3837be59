/*
 * Bundles the input that every IAnchor2Service method takes. This includes the target, the ordered
 * anchors, the design-time and runtime scale factors, the position factors and the algorithm
 * version. It also holds three threshold providers, with relation thresholds split between runtime
 * and design time.
 */
using System.Collections.Generic;

namespace UiPath.Shared.Anchor2
{
    internal interface IAnchor2Container
    {
        ITargetInfo Target { get; }
        IReadOnlyList<IAnchorInfo> Anchors { get; }
        double DesignTimeScaleFactor { get; }
        double RuntimeScaleFactor { get; }
        PositionFactors Factors { get; }
        Anchor2Version Version { get; }

        IRelationThresholdProvider RelationThresholdProvider { get; }
        IRelationThresholdProvider DesignTimeRelationThresholdProvider { get; }
        ISimilarityThresholdProvider SimilarityThresholdProvider { get; }
    }
}
