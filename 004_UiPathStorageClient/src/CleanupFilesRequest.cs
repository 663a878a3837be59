namespace UiPath.Storage.Client
{
    /// <summary>
    /// Request to cleanup a location by deleting the objects at and beneath the specified location.
    /// </summary>
    public sealed class CleanupFilesRequest
    {
        /// <summary>
        /// Location to cleanup.
        /// </summary>
        public StorageLocation Location { get; set; }

        #region Backing field

        /// <summary>
        /// The caller's choice is kept here as given; the DeleteContainer getter decides whether it
        /// takes effect.
        /// </summary>
        private bool _deleteContainer = false;

        #endregion 

        /// <summary>
        /// Only delete the container if the location is the container.
        /// </summary>
        public bool DeleteContainer
        {
            // Reads true only when the flag is set and the location is a bucket root with no key
            // and no prefix levels, so a request for a sub-path never reports the bucket itself
            // for deletion.
            get => _deleteContainer && Location?.IsRootContainer == true;
            set => _deleteContainer = value;
        }

        /// <summary>
        /// Level of parallelism used during cleanup.
        /// </summary>
        public int MaxDegreeOfParallelism { get; set; }

        /// <summary>
        /// Max memory bound capacity used in the cleanup process.
        /// </summary>
        public int BoundedCapacity { get; set; }

        /// <summary>
        /// Batch size used in the cleanup process.
        /// </summary>
        public int BatchSize { get; set; }

        /// <summary>
        /// Deep-copies the instance.
        /// </summary>
        /// <returns>The new instance.</returns>
        public CleanupFilesRequest Clone()
        {
            // Copies the backing field rather than the property, so the raw flag survives even
            // when the cloned location is later replaced with one that is not a root.
            return new CleanupFilesRequest
            {
                _deleteContainer = _deleteContainer,
                Location = Location?.Clone(),
                MaxDegreeOfParallelism = MaxDegreeOfParallelism,
                BoundedCapacity = BoundedCapacity,
                BatchSize = BatchSize,
            };
        }
    }
}
