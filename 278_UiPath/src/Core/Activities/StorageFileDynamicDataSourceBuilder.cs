/*
 * Supplies a designer dropdown of the files in one storage bucket, found by folder path and bucket
 * name. Each request resolves the folder id, reloads that folder's buckets, resolves the bucket id
 * by name and lists the files under key "/". The results are filtered by search text, sorted and
 * paged. Any failed step or thrown exception yields an empty list instead. The last file listing
 * is kept so that the data source's converter can map a stored literal path back to a file object.
 */
using System.Activities.DesignViewModels;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Activities.Api.Base;
using UiPath.Activities.System;
using UiPath.Orchestrator.Client.Models;
using UiPath.Shared.Activities.Services;
using UiPath.Shared.Activities;
using System;
using System.Linq;
using UiPath.Orchestrator.Client;

namespace UiPath.Core.Activities
{
    internal class StorageFileDynamicDataSourceBuilder : StorageBucketDynamicDataSourceBuilder
    {
        /// <summary>
        /// Name of the bucket whose files are listed; it is matched against the freshly loaded
        /// buckets on each request.
        /// </summary>
        public string _storageBucketName;
        /// <summary>
        /// Last successful file listing, read by the converter when it turns an argument back into
        /// a file.
        /// </summary>
        protected ODataResponseListBlobFileDto _files;

        private DataSource<BlobFileDto> FileDataSource { get; set; }

        public StorageFileDynamicDataSourceBuilder(IAccessProvider tokenProvider, IDesignServices designServices = null, string folderPath = null, string storageBucketName = null) 
            : base(tokenProvider, designServices, null)
        {
            _folderPath = folderPath;
            _storageBucketName = storageBucketName;
            // Builds the data source once. Each request then only replaces its Data.
            ConfigureFilesDataSource();
        }

        public override async ValueTask<IDataSource> GetDynamicDataSourceAsync(string searchText, int limit, int skip, CancellationToken ct = default)
        {
            try
            {
                var isInitialized = await EnsureInit(ct);

                if (isInitialized)
                {
                    // Without a folder id, a bucket id, or a listing with a non-null Value,
                    // execution falls through to the empty result at the end.
                    var folderId = await GetFolderIdFromFolderPath(_folderPath);
                    if (folderId.HasValue)
                    {
                        var buckets = await _orchestrator.Buckets.GetBucketsAsync(folderId: folderId.Value, cancellationToken: ct);
                        // Buckets are stored before GetBucketIdFromBucketName runs, because that
                        // lookup uses the stored list.
                        await SafeExecuteAsync(() => _buckets = buckets, ct);
                        var bucketId = GetBucketIdFromBucketName(_storageBucketName);
                        if (bucketId.HasValue)
                        {
                            var files = (await _orchestrator.Buckets.GetFilesByKeyWithHttpMessagesAsync(bucketId.Value, "/", null, null, null, null, folderId, null, ct))?.Body;

                            if (files?.Value != null)
                            {
                                await SafeExecuteAsync(() => _files = files, ct);
                                // Matches are case-insensitive substring hits on FullPath, ordered
                                // by path and then paged. For example, skip 10 and limit 5 return
                                // sorted matches 11 through 15. A null searchText makes Contains
                                // throw, and the catch turns that into an empty list.
                                FileDataSource.Data = _files.Value.Where(f => f.FullPath.Contains(searchText, StringComparison.InvariantCultureIgnoreCase))
                                                                  .OrderBy(f => f.FullPath)
                                                                  .Skip(skip)
                                                                  .Take(limit)
                                                                  .ToArray();

                                return FileDataSource;
                            } 
                        }
                    }
                }
            }
            catch (Exception)
            {
                // ignored
            }

            // The same instance is returned on every path, with empty data when anything failed.
            FileDataSource.Data = Array.Empty<BlobFileDto>();
            return FileDataSource;
        }

        private void ConfigureFilesDataSource()
        {
            // A file's id and label are both its FullPath. Selecting a file stores a literal
            // argument holding that path. Reading back looks up the exact path in the last
            // listing, and gives null for a non-literal argument or a path not present in that
            // listing.
            FileDataSource = DataSourceBuilder<BlobFileDto>.WithId(s => s.FullPath)
                                                           .WithLabel(s => s.FullPath)
                                                           .WithSingleItemConverter(
                                                               s => ArgumentFactoryHelper.CreateLiteralArgument(s.FullPath),
                                                               s => s.TryGetInArgumentValue(out var value) 
                                                                  ? _files?.Value.FirstOrDefault(a => a.FullPath == value) 
                                                               : null)
                                                           .Build();
        }
    }
}
