// Stand-in for the maker's NuGet v3 protocol library: the URLs of a feed's resources.
using System;
using NuGet.Versioning;

namespace UiPath.Orchestrator.NuGet3.Protocol
{
    /// <summary>
    /// The addresses of a feed's registration and package content resources, laid out as the
    /// NuGet v3 protocol names them: ids and versions in lower case, under the resource's base
    /// address.
    /// </summary>
    public sealed class FeedServiceIndex
    {
        public FeedServiceIndex(Uri registrationBaseUrl, Uri packageBaseAddress)
        {
            RegistrationBaseUrl = WithTrailingSlash(registrationBaseUrl ?? throw new ArgumentNullException(nameof(registrationBaseUrl)));
            PackageBaseAddress = WithTrailingSlash(packageBaseAddress ?? throw new ArgumentNullException(nameof(packageBaseAddress)));
        }

        /// <summary>
        /// RegistrationsBaseUrl: {base}/{id}/index.json, {id}/page/{lower}/{upper}.json and
        /// {id}/{version}.json.
        /// </summary>
        public Uri RegistrationBaseUrl { get; }

        /// <summary>
        /// PackageBaseAddress: {base}/{id}/{version}/{id}.{version}.nupkg.
        /// </summary>
        public Uri PackageBaseAddress { get; }

        public Uri RegistrationIndex(string packageId)
            => new Uri(RegistrationBaseUrl, $"{Id(packageId)}/index.json");

        public Uri RegistrationPage(string packageId, NuGetVersion lower, NuGetVersion upper)
            => new Uri(RegistrationBaseUrl, $"{Id(packageId)}/page/{lower.ToLowerNormalizedString()}/{upper.ToLowerNormalizedString()}.json");

        public Uri RegistrationLeaf(string packageId, NuGetVersion version)
            => new Uri(RegistrationBaseUrl, $"{Id(packageId)}/{version.ToLowerNormalizedString()}.json");

        public Uri PackageDownloadUrl(string packageId, NuGetVersion version)
        {
            var id = Id(packageId);
            var v = version.ToLowerNormalizedString();
            return new Uri(PackageBaseAddress, $"{id}/{v}/{id}.{v}.nupkg");
        }

        private static string Id(string packageId) => Uri.EscapeDataString(packageId.ToLowerInvariant());

        private static Uri WithTrailingSlash(Uri uri)
            => uri.OriginalString.EndsWith("/", StringComparison.Ordinal) ? uri : new Uri(uri.OriginalString + "/", UriKind.RelativeOrAbsolute);
    }
}
