namespace UiPath.DocumentUnderstanding.Digitizer.Optimization.Processors
{
    /// <summary>
    ///     Configuration object for scaling images
    /// </summary>
    internal class ScalingConfiguration
    {
        /// <summary>
        ///     Default scaling configuration
        /// </summary>
        public static readonly ScalingConfiguration Default = new ScalingConfiguration(2000, 500);

        /// <summary>
        /// Width values stay at 0 here; DontScale is the only meaningful setting.
        /// </summary>
        public static readonly ScalingConfiguration NoScaling = new ScalingConfiguration(true);

        /// <summary>
        /// Default uses target 2000 with tolerance 500.
        /// </summary>
        public ScalingConfiguration(int widthTargetForResize, int widthTolerance)
        {
            WidthTargetForResize = widthTargetForResize;
            WidthTolerance = widthTolerance;
        }

        private ScalingConfiguration(bool dontScale)
        {
            DontScale = dontScale;
        }

        /// <summary>
        /// Ideal width desired for resized images.
        /// </summary>
        public int WidthTargetForResize { get; private set; }

        /// <summary>
        ///     Allowable range of width for an image before it attempts to resize it.
        /// </summary>
        public int WidthTolerance { get; private set; }

        public bool DontScale { get; private set; }
    }
}
