/*
 * Builds storage locations for test automation persistence inside each tenant's bucket, and hands
 * out the tenant's storage client through the storage manager. File and folder locations share one
 * builder. Both place content under the TestAutomationPersistence level followed by the test set
 * execution key, and they differ only in whether a Key names a single persisted instance.
 */
using Abp.MultiTenancy;
using System;
using System.Threading.Tasks;
using UiPath.Orchestrator.Core.Caching;
using UiPath.Orchestrator.Storage;
using UiPath.Storage.Client;

namespace UiPath.Orchestrator.TestAutomation.DataAccess
{
    public class TestAutomationPersistenceStorage : ITestAutomationPersistenceStorage
    {
        private const string PersistenceFolder = "TestAutomationPersistence";
        private readonly IStorageManager _storageManager;
        private readonly ITenantCache _tenantCache;

        public TestAutomationPersistenceStorage(ITenantCache tenantCache, IStorageManager storageManager)
        {
            _tenantCache = tenantCache;
            _storageManager = storageManager;
        }

        public async Task<IStorageClient> CreateClientAsync(int tenantId)
            => await _storageManager.GetTenantClientAsync(tenantId);

        /// <summary>
        /// The persistence instance id becomes the object key, so each instance maps to one file
        /// inside its execution's folder.
        /// </summary>
        public StorageLocation CreateFileStorageLocation(int tenantId, Guid testSetExecutionKey, Guid persistenceInstanceId)
            => InternalCreateStorageLocation(tenantId, testSetExecutionKey: testSetExecutionKey.ToString(), key: persistenceInstanceId.ToString());

        /// <summary>
        /// A null Key makes the location address the whole prefix rather than one object.
        /// </summary>
        public StorageLocation CreateFolderStorageLocation(int tenantId, Guid testSetExecutionKey)
            => InternalCreateStorageLocation(tenantId, testSetExecutionKey: testSetExecutionKey.ToString(), key: null);

        private StorageLocation InternalCreateStorageLocation(int tenantId, string testSetExecutionKey, string key)
        {
            // The tenant id is resolved through the cache to the tenant's Key, which selects the
            // bucket. The cached entry must be a UiTenantCacheItem, or the cast throws.
            var tenantCacheItem = (UiTenantCacheItem)_tenantCache.Get(tenantId);
            var bucket = _storageManager.GetTenantBucket(tenantCacheItem.Key);
            var prefix = new StorageContentPrefix
            {
                Levels =
                {
                    PersistenceFolder,
                    testSetExecutionKey,
                }
            };

            return new StorageLocation
            {
                Bucket = bucket,
                ContentPrefix = prefix,
                Key = key,
            };
        }
    }
}
