namespace UiPath.Storage.Client
{
    /// <summary>
    /// Generic description of storage object/directory.
    /// </summary>
    public sealed class StorageItem
    {
        /// <summary>
        /// Full path of the location with all the content prefix levels
        /// so that it can be easily understood and displayed.
        /// No leading or trailing character should be added onto the
        /// path to simplify handling pretty-printing.
        /// </summary>
        public string FullPath { get; set; }

        /// <summary>
        /// Content type of the object for objects only, not for directories.
        /// </summary>
        public string ContentType { get; set; }

        /// <summary>
        /// Size of the item in bytes for objects only, not for directories.
        /// </summary>
        public long Size { get; set; }
    }
}
