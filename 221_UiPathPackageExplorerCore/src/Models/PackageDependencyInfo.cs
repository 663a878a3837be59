namespace UiPath.PackageExplorer.Core.Models
{
    public sealed class PackageDependencyInfo : IPackageDependencyInfo
    {
        public PackageDependencyInfo(string id, string minVersion, string maxVersion)
        {
            Id = id;
            MinVersion = minVersion;
            MaxVersion = maxVersion;
        }

        public string Id { get; }
        public string MinVersion { get; }
        public string MaxVersion { get; }
    }
}
