namespace UiPath.Activities.System.Compression.Zip
{
    /// <summary>How hard Compress Files compresses.</summary>
    public enum ArchiveCompressionLevel { Optimal, Fastest, NoCompression }
}
