using System.Collections.Generic;
using NuGet.Versioning;

namespace UiPath.Studio.Platform.Contracts.Updater.Models
{
    /// <summary>
    /// A platform package chosen for a target framework: its id, version and the files it brings.
    /// </summary>
    public sealed class PlatformPackageInfo
    {
        public PlatformPackageInfo(NuGetVersion version, string packageId)
        {
            Version = version;
            PackageId = packageId;
        }

        public NuGetVersion Version { get; }

        public string PackageId { get; }

        public List<string> Files { get; } = new List<string>();
    }
}
