namespace UiPath.Core.Activities.Storage
{
    /// <summary>A file of a storage bucket as List Storage Files gives it out.</summary>
    public class StorageFileInfo
    {
        public string FullPath { get; set; }
        public string ContentType { get; set; }
        public long Size { get; set; }
    }
}
