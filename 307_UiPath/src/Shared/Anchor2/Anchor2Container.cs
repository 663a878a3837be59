using System.Collections.Generic;

namespace UiPath.Shared.Anchor2
{
    /// <summary>
    /// One target with its anchors, the scale of the design-time and run-time images, and which
    /// position factors count in the score.
    /// </summary>
    internal class Anchor2Container : IAnchor2Container
    {
        private readonly List<IAnchorInfo> _anchors = new List<IAnchorInfo>();

        public ITargetInfo Target { get; set; }

        public IReadOnlyList<IAnchorInfo> Anchors => _anchors;

        public double DesignTimeScaleFactor { get; set; } = 1;

        public double RuntimeScaleFactor { get; set; } = 1;

        public PositionFactors Factors { get; private set; } = PositionFactors.Default;

        public Anchor2Version Version { get; set; }

        public IRelationThresholdProvider RelationThresholdProvider { get; set; }

        public IRelationThresholdProvider DesignTimeRelationThresholdProvider { get; set; }

        public ISimilarityThresholdProvider SimilarityThresholdProvider { get; set; }

        public void AddAnchors(IEnumerable<IAnchorInfo> anchors) => _anchors.AddRange(anchors);

        public void DisableFactor(PositionFactors factor) => Factors &= ~factor;
    }
}
