namespace UiPath.DocumentUnderstanding.Digitizer.Digitization.ImageProcessing.Blobs
{
    /// <summary>
    /// Settings for blob extraction. The null size limits apply no bound.
    /// </summary>
    internal class BlobExtractionSettings
    {
        #region Polygon Extraction Settings

        /// <summary>
        ///     Get or set the starting percentage of 
        ///     approximation to apply on blob.
        ///     Default value is 3, and only suggesting incrementing
        /// </summary>
        public float StartPolygonApproximationPercent { get; set; } = 3;

        /// <summary>
        ///     Get or set the ending percentage of
        ///     approximation to apply on blob.
        ///     Default value is 5
        /// </summary>
        public float EndPolygonApproximationPercent { get; set; } = 5;

        /// <summary>
        ///     Get or set the step of
        ///     percentage increment in approximation.
        ///     Default value is 1
        /// </summary>
        public float PolygonApproximationPercentStep { get; set; } = 1; 

        #endregion Polygon Extraction Settings


        /// <summary>
        ///     Get or set the minimum blob width.
        /// </summary>
        public int? MinWidth { get; set; }

        /// <summary>
        ///     Get or set the maximum blob width.
        /// </summary>
        public int? MaxWidth { get; set; }

        /// <summary>
        ///     Get or set the minimum blob height.
        /// </summary>
        public int? MinHeight { get; set; }

        /// <summary>
        ///     Get or set the maximum blob height.
        /// </summary>
        public int? MaxHeight { get; set; }
    }
}
