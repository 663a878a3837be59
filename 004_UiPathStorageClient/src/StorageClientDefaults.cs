namespace UiPath.Storage.Client
{
    /// <summary>
    /// Defaults used by the storage client implementation.
    /// </summary>
    public static class StorageClientDefaults
    {
        /// <summary>
        /// Default buffer size used during upload/download operations.
        /// </summary>
        public static int BufferSize { get; } = 81920;
    }
}
