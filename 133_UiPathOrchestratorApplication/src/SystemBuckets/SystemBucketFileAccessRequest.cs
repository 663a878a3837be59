using System;
using Newtonsoft.Json;
using UiPath.Orchestrator.Core.Enums;
using UiPath.Storage.Client;

namespace UiPath.Orchestrator.Application.SystemBuckets;

/// <summary>
/// A tenant's bucket that the system keeps (not a folder's): its files lie in the tenant's storage
/// under the bucket's root path.
/// </summary>
public interface ISystemBucket
{
    int TenantId { get; }

    StorageContentPrefix RootPath { get; }
}

public abstract class BaseSystemBucket : ISystemBucket
{
    protected BaseSystemBucket(int tenantId)
    {
        TenantId = tenantId;
    }

    public int TenantId { get; }

    public StorageContentPrefix RootPath => GetRootPath();

    protected abstract StorageContentPrefix GetRootPath();
}

/// <summary>
/// A request for access to a system bucket's file, as written in an access link: the access mode
/// (am), the expiry (ex) and the bucket's discriminator (ds), under these short names.
/// </summary>
public abstract class SystemBucketFileAccessRequest
{
    protected SystemBucketFileAccessRequest(BlobAccessMode am, DateTimeOffset ex)
    {
        Am = am;
        Ex = ex;
    }

    [JsonProperty("am")]
    public BlobAccessMode Am { get; }

    [JsonProperty("ex")]
    public DateTimeOffset Ex { get; }

    [JsonProperty("ds")]
    public abstract string Ds { get; }

    /// <summary>
    /// The bucket that the request is for, in the tenant given.
    /// </summary>
    public abstract ISystemBucket ToBucket(int tenantId);
}
