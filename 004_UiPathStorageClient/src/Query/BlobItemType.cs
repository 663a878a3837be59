namespace UiPath.Storage.Client.Query
{
    /// <summary>
    /// Define a particular item returned by the blob storage.
    /// </summary>
    public enum BlobItemType
    {
        Directory = 0,
        File = 1
    }
}
