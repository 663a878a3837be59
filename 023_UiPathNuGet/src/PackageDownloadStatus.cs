namespace UiPath.NuGet
{
    public enum PackageDownloadState
    {
        Started,
        Finished,
        Failed
    }

    /// <summary>
    /// One step of a package download (.nupkg) made while a command installs packages.
    /// </summary>
    public class PackageDownloadStatus
    {
        public PackageDownloadStatus(string packageUrl, PackageDownloadState state)
        {
            PackageUrl = packageUrl;
            State = state;
        }

        public string PackageUrl { get; }
        public PackageDownloadState State { get; }

        /// <summary>
        /// The size the server announced, when it sent one.
        /// </summary>
        public long? PackageSizeInBytes { get; set; }
    }
}
