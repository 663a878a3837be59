namespace UiPath.Storage.Client.Query
{
    /// <summary>
    /// Determine what kind of items to return (e.g. only files) from a location, (non)recursively.
    /// </summary>
    public enum ItemQueryType
    {
        /// <summary>
        /// Files from the location, not including subdirectories.
        /// </summary>
        FilesNonRecursive = 0,

        /// <summary>
        /// Directories from the location, not contents of the subdirectories.
        /// </summary>
        DirectoriesNonRecursive = 1,

        /// <summary>
        /// Files and directories from the location, not including subdirectories.
        /// </summary>
        FilesAndDirectoriesNonRecursive = 2,

        /// <summary>
        /// Recursively return files from the location and from the subdirectories.
        /// </summary>
        FilesFlatRecursive = 3
    }

    /// <summary>
    /// Specifies what type of files to return.
    /// </summary>
    public sealed class GetItemsRequest
    {
        /// <summary>
        /// The query type to execute, by default <see cref="ItemQueryType.FilesNonRecursive"/>.
        /// </summary>
        public ItemQueryType ItemQueryType { get; set; } = ItemQueryType.FilesNonRecursive;

        /// <summary>
        /// Only the two non-recursive modes that include directories return them.
        /// </summary>
        public bool GetDirs => ItemQueryType == ItemQueryType.DirectoriesNonRecursive
            ||
                               ItemQueryType == ItemQueryType.FilesAndDirectoriesNonRecursive;

        public bool GetFiles => ItemQueryType == ItemQueryType.FilesNonRecursive
                                ||
                                ItemQueryType == ItemQueryType.FilesAndDirectoriesNonRecursive
                                ||
                                ItemQueryType == ItemQueryType.FilesFlatRecursive;

        /// <summary>
        /// Only the flat file mode descends into subdirectories.
        /// </summary>
        public bool Recursive => ItemQueryType == ItemQueryType.FilesFlatRecursive;

        /// <summary>
        /// The number of system prefix parts to remove from the full item name.
        /// </summary>
        public int SystemPrefixLength { get; set; }

        /// <summary>
        /// The location to search items into.
        /// </summary>
        public StorageLocation Location { get; set; }

        /// <summary>
        /// Number of items to skip.
        /// </summary>
        public int? Skip { get; set; }

        /// <summary>
        /// Number of items to take.
        /// </summary>
        public int? Take { get; set; }

        /// <summary>
        /// Additional filters.
        /// </summary>
        public GetItemsFilter Filter { get; set; }

        public GetItemsRequest Clone()
        {
            // Location and Filter are cloned, so changing the copy leaves this request as it was.
            return new GetItemsRequest
            {
                SystemPrefixLength = SystemPrefixLength,
                Location = Location?.Clone(),
                ItemQueryType = ItemQueryType,
                Skip = Skip,
                Take = Take,
                Filter = Filter?.Clone()
            };
        }
    }
}
