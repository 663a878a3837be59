// Stand-in for the maker's NuGet v3 protocol library: the contracts of a feed's client and
// publisher, the server side of the JSON protocol, the query options they take and the
// protocol's error.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using NuGet.Versioning;
using UiPath.Orchestrator.NuGet3.Protocol.JsonApi;

namespace UiPath.Orchestrator.NuGet3.Protocol
{
    /// <summary>
    /// One page of package versions and the number of all that matched.
    /// </summary>
    public sealed class PackageMetadataPage
    {
        public PackageMetadataPage(IReadOnlyList<IPackageMetadata> items, int totalCount)
        {
            Items = items ?? Array.Empty<IPackageMetadata>();
            TotalCount = totalCount;
        }

        public IReadOnlyList<IPackageMetadata> Items { get; }

        public int TotalCount { get; }
    }

    /// <summary>
    /// Which versions of a package to list, and the page of them.
    /// </summary>
    public sealed class PackageVersionsFilter
    {
        /// <summary>
        /// Every version: prereleases and unlisted ones included, not paged.
        /// </summary>
        public static PackageVersionsFilter All => new PackageVersionsFilter { IncludePrerelease = true, IncludeUnlisted = true };

        public bool IncludePrerelease { get; set; }

        public bool IncludeUnlisted { get; set; }

        public int? Skip { get; set; }

        public int? Take { get; set; }
    }

    /// <summary>
    /// A search by text in package ids; by default the first 20 packages, stable SemVer1
    /// versions only.
    /// </summary>
    public sealed class SearchOptions
    {
        public string QueryText { get; set; }

        public int Skip { get; set; }

        public int Take { get; set; } = 20;

        public bool IncludePrerelease { get; set; }

        public bool IncludeSemVer2 { get; set; }
    }

    public interface INuGetPublisher
    {
        Task<IPackageMetadata> PushAsync(Stream packageStream, CancellationToken token = default);

        Task DeleteAsync(string packageId, NuGetVersion version, CancellationToken token = default);

        Task RelistAsync(string packageId, NuGetVersion version, CancellationToken token = default);
    }

    /// <summary>
    /// Reads a feed's packages; <see cref="Publisher"/> changes them.
    /// </summary>
    public interface INuGetClient
    {
        INuGetPublisher Publisher { get; }

        Task<bool> ExistsAsync(string packageId, NuGetVersion version = null, bool includeUnlisted = true, CancellationToken token = default);

        Task<NuGetVersion> GetLatestVersionAsync(string packageId, bool includePrerelease = true, bool includeUnlisted = false, CancellationToken token = default);

        Task<IReadOnlyDictionary<string, NuGetVersion>> GetLatestVersionsAsync(IEnumerable<string> packageIds, bool includePrerelease = true, bool includeUnlisted = false, CancellationToken token = default);

        Task<IPackageMetadata> GetMetadataAsync(string packageId, NuGetVersion version, CancellationToken token = default);

        Task<PackageMetadataPage> GetMetadataAsync(string packageId, PackageVersionsFilter filter = null, CancellationToken token = default);

        Task<PackageMetadataPage> SearchAsync(SearchOptions searchOptions, CancellationToken token = default);

        Task<int> CountAsync(CancellationToken token = default);

        Task<Stream> GetContentStreamAsync(string packageId, NuGetVersion version, bool buffered = true, CancellationToken token = default);
    }

    /// <summary>
    /// The resources of the JSON protocol that a feed answers: package content and manifest,
    /// registrations, the versions list, search, and the push, delete and relist commands.
    /// </summary>
    public interface IJsonProtocolClient
    {
        Task<bool> ExistsAsync(string packageId, NuGetVersion version = null, CancellationToken token = default);

        Task<Stream> GetContentStreamAsync(string packageId, NuGetVersion version, bool buffered, CancellationToken token = default);

        Task<Stream> GetManifestStreamAsync(string packageId, NuGetVersion version, CancellationToken token = default);

        Task<RegistrationIndexResource> GetRegistrationIndexAsync(string packageId, CancellationToken token = default);

        Task<RegistrationPage> GetRegistrationPageAsync(string packageId, NuGetVersion lower, NuGetVersion upper, CancellationToken token = default);

        Task<RegistrationLeaf> GetRegistrationLeafAsync(string packageId, NuGetVersion version, CancellationToken token = default);

        Task<PackageContentVersions> GetVersionsAsync(string packageId, CancellationToken token = default);

        Task<SearchResource> SearchAsync(SearchOptions searchOptions = null, CancellationToken token = default);

        Task PushAsync(string apiKey, Stream packageStream, CancellationToken token = default);

        Task DeleteAsync(string apiKey, string packageId, NuGetVersion version, CancellationToken token = default);

        Task RelistAsync(string apiKey, string packageId, NuGetVersion version, CancellationToken token = default);
    }

    /// <summary>
    /// A failed protocol call, with the HTTP status that answers it.
    /// </summary>
    public class NuGetProtocolException : Exception
    {
        public NuGetProtocolException(HttpStatusCode statusCode, string message, Exception innerException = null)
            : base(message, innerException)
        {
            StatusCode = statusCode;
        }

        public HttpStatusCode StatusCode { get; }
    }
}

namespace UiPath.Orchestrator.NuGet3
{
    /// <summary>
    /// The metadata of one package version.
    /// </summary>
    /// <remarks>In the family's root namespace, so it is found before NuGet.Packaging's
    /// interface of the same name.</remarks>
    public interface IPackageMetadata
    {
        string Id { get; }
        NuGetVersion Version { get; }
        string Title { get; }
        string Authors { get; }
        string Description { get; }
        string Summary { get; }
        string ReleaseNotes { get; }
        string Tags { get; }
        DateTime? Published { get; }
        bool Listed { get; }
        Uri DownloadUrl { get; }
        Uri IconUrl { get; }
        Uri LicenseUrl { get; }
        Uri ProjectUrl { get; }
    }
}
