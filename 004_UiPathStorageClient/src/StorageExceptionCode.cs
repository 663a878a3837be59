namespace UiPath.Storage.Client
{
    /// <summary>
    /// Classifies storage failures so callers can react without parsing messages.
    /// </summary>
    public enum StorageExceptionCode
    {
        /// <summary>
        /// Unknown error.
        /// </summary>
        Unknown,

        /// <summary>
        /// Invalid credentials.
        /// </summary>
        InvalidClient,

        /// <summary>
        /// Bucket identifier invalid or access denied.
        /// </summary>
        BucketNotFound,

        // Object key invalid or access denied.
        LocationNotFound,
        
        /// <summary>
        /// When the given prefix, folder or blob name is empty or contains invalid characters
        /// for its type. E.g. a file name containing <c>\</c>.
        /// </summary>
        InvalidResourceName
    }
}
