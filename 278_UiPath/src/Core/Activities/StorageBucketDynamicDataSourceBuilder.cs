/*
 * Supplies a searchable, paged list of storage buckets from one folder to a designer picker. On
 * each query, the folder path given to the constructor is resolved to a folder id, and that
 * folder's buckets are fetched and cached in _buckets. The page shown is then cut from that cache.
 * The same cache backs the converter that maps an argument back to a bucket, and also the
 * name-to-id lookup.
 */
using System;
using System.Linq;
using UiPath.Activities.Api.Base;
using UiPath.Orchestrator.Client.Models;
using UiPath.Shared.Activities;
using System.Activities.DesignViewModels;
using System.Activities.ViewModels;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Shared.Activities.Services;

namespace UiPath.Core.Activities
{
    internal class StorageBucketDynamicDataSourceBuilder : FolderPathDynamicDataSourceBuilder
    {
        public string? _folderPath;
        /// <summary>
        /// Holds the result of the latest successful fetch; it is read by the converter and by
        /// GetBucketIdFromBucketName.
        /// </summary>
        protected ODataResponseListBucketDto? _buckets;

        private DataSource<BucketDto> BucketDataSource { get; set; }

        public StorageBucketDynamicDataSourceBuilder(IAccessProvider tokenProvider, IDesignServices? designServices = null, string? folderPath = null)
            : base(tokenProvider, designServices, null, true)
        {
            _folderPath = folderPath;
            ConfigureBucketsDataSource();
        }

        public override async ValueTask<IDataSource> GetDynamicDataSourceAsync(string searchText, int limit, int skip, CancellationToken ct = default)
        {
            try
            {
                // These early returns leave Data as it was after the previous call.
                if (!await EnsureInit(ct)) return this.BucketDataSource;
                var folderId = await GetFolderIdFromFolderPath(_folderPath);
                if (folderId == null ) return this.BucketDataSource;

                var buckets = await _orchestrator.Buckets.GetBucketsAsync(folderId: folderId.Value, cancellationToken: ct);
               
                if (buckets?.Value != null)
                {
                    await SafeExecuteAsync(()=> _buckets = buckets, ct);
                    // Matching is a case-insensitive substring test on the name; results are
                    // sorted by name and then paged, so skip 10 with limit 5 gives the 11th to
                    // 15th matches.
                    this.BucketDataSource.Data = _buckets.Value
                        .Where(q => q.Name.Contains(searchText, StringComparison.InvariantCultureIgnoreCase))
                        .OrderBy(q => q.Name)
                        .Skip(skip)
                        .Take(limit)
                        .ToArray();

                    return this.BucketDataSource;
                }
            }
            catch(Exception) { }

            // Reached after any exception, such as a null searchText that Contains rejects, or
            // when the response holds no list; the picker then shows nothing.
            this.BucketDataSource.Data = Array.Empty<BucketDto>();
            return this.BucketDataSource;
        }

        /// <summary>
        /// Uses an exact, case-sensitive name match against the cache, and gives null before any
        /// fetch or when no bucket matches.
        /// </summary>
        public long? GetBucketIdFromBucketName(string bucketName) => _buckets?.Value?.FirstOrDefault(b => b.Name == bucketName)?.Id;

        private void ConfigureBucketsDataSource()
        {
            this.BucketDataSource = DataSourceBuilder<BucketDto>.WithId(s => s.Name).WithLabel(s => s.Name)
                .WithSingleItemConverter(s => ArgumentFactoryHelper.CreateLiteralArgument(s.Name), s =>
                {
                    // Only a string value read from the argument is matched, by exact name,
                    // against the cached buckets.
                    if (s.TryGetInArgumentValue(out string value))
                    {
                        return _buckets?.Value?.FirstOrDefault(a => a.Name == value);
                    }
                    return null;
                })
                .Build();
        }
    }
}
