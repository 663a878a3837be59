namespace UiPath.Storage.Client.Query
{
    /// <summary>
    /// Represents a blob storage file or directory.
    /// </summary>
    public sealed class BlobItem
    {
        public string FullName { get; set; }
        public long? Size { get; set; }
        public string ContentType { get; set; }
        public BlobItemType ItemType { get; set; }
    }
}
