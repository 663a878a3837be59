namespace UiPath.Orchestrator.Application.Dto.Blobs;

/// <summary>
/// A file or directory of a bucket as the services answer it.
/// </summary>
public class BlobFileDto
{
    public string FullPath { get; set; }

    public string ContentType { get; set; }

    public long? Size { get; set; }

    public bool IsDirectory { get; set; }
}
