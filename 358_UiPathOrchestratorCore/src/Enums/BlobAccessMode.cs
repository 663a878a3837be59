namespace UiPath.Orchestrator.Core.Enums
{
    /// <summary>
    /// What a link to a stored file lets its holder do: read it, write it, or download it as an
    /// attachment.
    /// </summary>
    public enum BlobAccessMode
    {
        Read,
        Write,
        Download,
    }
}
