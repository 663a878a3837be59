/*
 * Adds IStorageOffload to the virtual bucket client. Both access-info calls rewire the location
 * exactly as the base class does and forward it, with the policy unchanged, to the wrapped client.
 */
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Storage.Client
{
    public sealed class VirtualOffloadBucketStorageClient : VirtualBucketStorageClient, IStorageOffload
    {
        private readonly IStorageOffload _storageClient;

        /// <summary>
        /// The cast succeeds on the factory path, which calls this only for clients implementing
        /// IStorageOffload; any other client would throw InvalidCastException here.
        /// </summary>
        internal VirtualOffloadBucketStorageClient(IStorageClient client, VirtualBucketStorageOptions options)
            : base(client, options)
        {
            _storageClient = (IStorageOffload)client;
        }

        public Task<StorageAccessInfo> GetDirectoryAccessInfoAsync(StorageLocation location, StorageAccessPolicy policy, CancellationToken cancellationToken = default)
        {
            return _storageClient.GetDirectoryAccessInfoAsync(RewireLocation(location), policy, cancellationToken);
        }

        public Task<StorageAccessInfo> GetObjectAccessInfoAsync(StorageLocation location, StorageAccessPolicy policy, CancellationToken cancellationToken = default)
        {
            return _storageClient.GetObjectAccessInfoAsync(RewireLocation(location), policy, cancellationToken);
        }
    }
}
