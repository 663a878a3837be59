namespace UiPath.Orchestrator.Core.Model.Blobs;

/// <summary>
/// A file or directory of a bucket, its path relative to the bucket's root.
/// </summary>
public class BlobFileInfo
{
    public string FullPath { get; set; }

    public string ContentType { get; set; }

    public long? Size { get; set; }

    public bool IsDirectory { get; set; }
}
