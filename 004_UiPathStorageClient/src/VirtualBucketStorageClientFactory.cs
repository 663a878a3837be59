/*
 * Chooses the wrapper type: a client that also implements IStorageOffload gets the offload
 * subclass, and any other client gets the plain virtual bucket client.
 */
namespace UiPath.Storage.Client
{
    public class VirtualBucketStorageClientFactory
    {
        public static readonly VirtualBucketStorageClientFactory Instance = new VirtualBucketStorageClientFactory();

        public VirtualBucketStorageClient Create(IStorageClient client, VirtualBucketStorageOptions options)
        {
            if (client is IStorageOffload)
            {
                return new VirtualOffloadBucketStorageClient(client, options);
            }

            return new VirtualBucketStorageClient(client, options);
        }
    }
}
