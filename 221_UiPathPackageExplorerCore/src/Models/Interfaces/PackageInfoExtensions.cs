using NuGet.Versioning;

namespace UiPath.PackageExplorer.Core.Models.Interfaces
{
    public static class PackageInfoExtensions
    {
        /// <summary>
        /// Package ids compare case-insensitively, as NuGet compares them.
        /// </summary>
        public static bool HasSameId(this IPackageInfo packageInfo, string id)
        {
            return string.Equals(packageInfo.Id, id, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Same id and same version; versions that parse compare as versions, so 1.0 equals 1.0.0.
        /// </summary>
        public static bool HasSameIdentity(this IPackageInfo packageInfo, UiPath.NuGet.Package package)
        {
            if (!packageInfo.HasSameId(package.Id))
            {
                return false;
            }

            return NuGetVersion.TryParse(packageInfo.Version, out var version) && NuGetVersion.TryParse(package.Version, out var otherVersion)
                ? version == otherVersion
                : string.Equals(packageInfo.Version, package.Version, StringComparison.OrdinalIgnoreCase);
        }

        public static UiPath.NuGet.Package ToPackage(this IPackageInfo packageInfo)
        {
            return new UiPath.NuGet.Package(packageInfo.Id, packageInfo.Version);
        }
    }
}
