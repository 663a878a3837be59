/*
 * Names the relative cache folder and the file names used to store solution metadata JSON and its
 * SHA-256 checksum.
 */
namespace UiPath.ResourceBuilder.Helpers
{
    public static class LocalCacheFolder
    {
        public static string CacheFolderName { get; } = Path.Combine(".local", "resource-builder");

        public const string MetadataFileName = "metadata.json";

        public const string MetadataChecksumFileName = "metadata.sha256";
    }
}
