// Stand-in for the maker's NuGet v3 protocol library: version helpers.
using NuGet.Versioning;

namespace UiPath.Orchestrator.NuGet3.Protocol
{
    public static class VersionExtensions
    {
        /// <summary>
        /// The normalized version in lower case, as the protocol's URLs and lookups use it.
        /// </summary>
        public static string ToLowerNormalizedString(this NuGetVersion version)
            => version.ToNormalizedString().ToLowerInvariant();

        /// <summary>
        /// Parses a stored version; null stays null.
        /// </summary>
        public static NuGetVersion ToNuGetVersion(this string version)
            => version == null ? null : NuGetVersion.Parse(version);

        /// <summary>
        /// True when either bound of the range is a SemVer2 version.
        /// </summary>
        public static bool IsSemVer2(this VersionRange range)
            => (range?.MinVersion?.IsSemVer2 ?? false) || (range?.MaxVersion?.IsSemVer2 ?? false);
    }
}
