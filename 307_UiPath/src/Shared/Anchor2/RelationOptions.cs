namespace UiPath.Shared.Anchor2
{
    /// <summary>
    /// Which position factors count when two elements are related, and the thresholds that apply.
    /// </summary>
    internal class RelationOptions : IRelationOptions
    {
        public PositionFactors Factors { get; set; } = PositionFactors.Default;

        public IRelationThresholdProvider Provider { get; set; } = DefaultThresholdProvider.Instance;

        /// <summary>
        /// Whether the thresholds follow the page's layout changes (a responsive page); off, the
        /// fixed thresholds apply.
        /// </summary>
        public bool IsResponsiveEnabled { get; set; }

        public bool IsDistanceEnabled => (Factors & PositionFactors.Distance) != 0;

        public bool IsAngleEnabled => (Factors & PositionFactors.Angle) != 0;
    }

    /// <summary>
    /// The fixed thresholds: elements are aligned when their projections overlap by half, and one
    /// is inside the other when nine tenths of it lies within.
    /// </summary>
    internal sealed class DefaultThresholdProvider : IRelationThresholdProvider
    {
        public static readonly DefaultThresholdProvider Instance = new DefaultThresholdProvider();

        private DefaultThresholdProvider()
        {
        }

        public double DistanceMaxScaleFactor => 2;
        public double MinimumDistance => 1;
        public double AlignmentThreshold => 0.5;
        public double AngleMaxDeviation => 45;
        public double OverlapContainsThreshold => 0.9;
        public double OverlapIntersectsThreshold => 0.1;
        public double RelationAlignmentVerticalOverlap => 0.5;
        public double AlignmentOverlapThreshold => 0.5;
        public IScoreSimilarity CenterDistanceScoreFarThresholds => null;
    }
}
