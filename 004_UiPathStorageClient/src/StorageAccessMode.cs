namespace UiPath.Storage.Client
{
    /// <summary>
    /// The kinds of access that can be requested for storage.
    /// </summary>
    public enum StorageAccessMode
    {
        Read,
        Write,
        List,
        ReadWrite,
        ReadWriteVersions,
        Append,
    }
}
