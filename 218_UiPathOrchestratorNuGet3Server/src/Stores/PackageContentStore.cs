/*
 * Keeps package archive files for one feed in the tenant's object storage. Each operation first
 * gets a storage client for the feed's tenant, then addresses the object through GetLocation,
 * which derives the bucket, folder levels and file name from the feed and the package. Only write
 * failures of type IOException are turned into invalid-package errors.
 */
using Abp.Dependency;
using NuGet.Versioning;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Orchestrator.Packages;
using UiPath.Orchestrator.Packages.Storage;
using UiPath.Orchestrator.Storage;
using UiPath.Storage.Client;

namespace UiPath.Orchestrator.NuGet3.Server.Stores
{
    public sealed class PackageContentStore : IPackageContentStore, ITransientDependency
    {
        private readonly OrchestratorStorageConfiguration _storageConfig;
        private readonly InternalFeedInfo _feed;
        private readonly IStorageManager _storageManager;

        public PackageContentStore(InternalFeedInfo feed, IStorageManager storageManager, OrchestratorStorageConfiguration storageConfig)
        {
            _feed = feed;
            _storageManager = storageManager;
            _storageConfig = storageConfig;
        }

        

        public async Task<bool> ExistsAsync(IPackageDefinitionEntity package, CancellationToken cancellationToken = default)
        {
            // A feed with no tenant passes a null id to the storage manager.
            var client = await _storageManager.GetTenantClientAsync(_feed.Tenant?.Id);
            return await client.ObjectExistsAsync(GetLocation(package), cancellationToken);
        }


        public async Task<Stream> GetAsync(IPackageDefinitionEntity package, CancellationToken cancellationToken = default)
        {
            var client = await _storageManager.GetTenantClientAsync(_feed.Tenant?.Id);
            return await client.GetObjectStreamAsync(GetLocation(package), cancellationToken);
        }


        public async Task PutAsync(IPackageDefinitionEntity package, Stream stream, CancellationToken cancellationToken = default)
        {
            var client = await _storageManager.GetTenantClientAsync(_feed.Tenant?.Id);

            // Only IOException becomes InvalidPackage; any other exception from the write reaches
            // the caller unchanged.
            try
            {
                await client.SafeWriteObjectAsync(GetLocation(package), stream, cancellationToken);
            }
            catch (IOException e)
            {
                throw Errors.InvalidPackage(_feed, e);
            }
        }


        public async Task DeleteAsync(IPackageDefinitionEntity package, CancellationToken cancellationToken = default)
        {
            var client = await _storageManager.GetTenantClientAsync(_feed.Tenant?.Id);

            await client.DeleteObjectAsync(GetLocation(package), cancellationToken);
        }


        /// <summary>
        /// The bucket comes from the feed's storage key, or from the host key when that is null;
        /// objects sit under the feed name and then the package id, so package MyLib at normalized
        /// version 1.2.0 is stored as MyLib.1.2.0.nupkg in the MyLib folder.
        /// </summary>
        private StorageLocation GetLocation(IPackageDefinitionEntity package)
        {
            var loc = new StorageLocation
            {
                Bucket = _storageManager.GetTenantBucket(_feed.StorageKey ?? _storageConfig.HostKey),
                ContentPrefix = new StorageContentPrefix()
                {
                    Levels = { _feed.Name, package.Identifier }
                },
                Key = package.Identifier + "." + package.NormalizedVersion + ".nupkg"
            };

            return loc;
        }
    }
}
