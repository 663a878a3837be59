namespace UiPath.Orchestrator.Core.Model.Blobs;

/// <summary>
/// What a bucket listing returns: the directories right under the prefix, the files right under
/// it, or every file beneath it.
/// </summary>
public enum BlobsQueryType
{
    FilesInCurrentDirectory,
    DirectoryOnly,
    AllFiles,
}

/// <summary>
/// A bucket listing's directory, kind, page and file name glob.
/// </summary>
public class BlobListAllFilesArgs
{
    public BlobFilePath Prefix { get; set; }

    public BlobsQueryType BlobsQueryType { get; set; }

    public int? Top { get; set; }

    public int? Skip { get; set; }

    public string FileNameGlob { get; set; }
}
