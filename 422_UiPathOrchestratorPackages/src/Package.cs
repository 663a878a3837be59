using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Orchestrator.Packages
{
    /// <summary>
    /// A package version as a feed lists it.
    /// </summary>
    public class Package
    {
        public string Id { get; set; }

        public string Version { get; set; }

        public string Title { get; set; }

        public string Description { get; set; }

        public string Authors { get; set; }

        public DateTime? Published { get; set; }

        public bool IsLatestVersion { get; set; }

        public PackageKey PackageKey => new PackageKey(Id, Version);
    }

    /// <summary>
    /// One page of packages and how many the whole query holds.
    /// </summary>
    public class PackageCollection : IEnumerable<Package>
    {
        public PackageCollection(IEnumerable<Package> items, long totalCount)
        {
            Items = items.ToList();
            TotalCount = totalCount;
        }

        public IReadOnlyList<Package> Items { get; }

        public long TotalCount { get; }

        public IEnumerator<Package> GetEnumerator() => Items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>
    /// The list query (filter, order, page) and the count query that a feed runs over its packages.
    /// </summary>
    public class PackageQueryFilter
    {
        public Expression<Func<IQueryable<Package>, IQueryable<Package>>> ListExpression { get; set; }

        public Expression<Func<IQueryable<Package>, IQueryable<Package>>> CountExpression { get; set; }
    }

    /// <summary>
    /// A package file being uploaded: its key and the files read from it.
    /// </summary>
    public interface IPackageFile
    {
        PackageKey Key { get; }

        /// <summary>
        /// The project file of the package; null when it has none.
        /// </summary>
        Stream GetProjectStream();

        /// <summary>
        /// A file of the package by its path in the project; null when it is not there.
        /// </summary>
        Stream GetVariationStream(string path);
    }

    /// <summary>
    /// The packages of one feed.
    /// </summary>
    public interface IPackageClient
    {
        Task<PackageCollection> GetAllAsync(PackageQueryFilter filter, CancellationToken cancellationToken = default);

        Task<PackageCollection> GetVersionsAsync(string packageId, int? top, int? skip, CancellationToken cancellationToken = default);

        Task<IPackageFile> ExtractAsync(Stream stream, CancellationToken cancellationToken = default);

        /// <summary>
        /// The key of the package's latest version; null when the feed has none.
        /// </summary>
        Task<PackageKey> GetLatestAsync(string packageId, CancellationToken cancellationToken = default);

        Task<IReadOnlyCollection<PackageKey>> GetUpdatesAsync(IEnumerable<PackageKey> packageKeys, CancellationToken cancellationToken = default);

        Task<Package> GetAsync(PackageKey key, CancellationToken cancellationToken = default);

        Task<bool> ExistsAsync(PackageKey key, CancellationToken cancellationToken = default);

        Task DeleteAsync(PackageKey key, CancellationToken cancellationToken = default);

        Task DownloadAsync(PackageKey key, Stream output, CancellationToken cancellationToken = default);

        Task<Package> UploadAsync(IPackageFile packageFile, CancellationToken cancellationToken = default);
    }

    /// <summary>
    /// An installed package version beside the latest one of its feed.
    /// </summary>
    public class PackageStatus
    {
        public PackageKey CurrentKey { get; set; }

        public PackageKey LatestKey { get; set; }

        public bool IsDeleted { get; set; }
    }
}
