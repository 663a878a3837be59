using System;

namespace UiPath.Orchestrator.Core.Buckets
{
    /// <summary>
    /// The storage providers that buckets may use; a setting lists several of them.
    /// </summary>
    [Flags]
    public enum BucketStorageProviders
    {
        Orchestrator = 1,
        FileSystem = 2,
        Azure = 4,
        Amazon = 8,
        Minio = 16,
    }
}
