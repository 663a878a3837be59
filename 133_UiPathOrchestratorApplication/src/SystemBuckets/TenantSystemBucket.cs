/*
 * Describes the tenant-wide system bucket: a file access request whose Ds is "tenant" converts
 * into a bucket for the given tenant, rooted at storage prefix SystemBuckets/tenant.
 */
using Newtonsoft.Json;
using System;
using UiPath.Orchestrator.Core.Enums;
using UiPath.Storage.Client;

namespace UiPath.Orchestrator.Application.SystemBuckets;

public sealed class TenantSystemBucketFileAccessRequest : SystemBucketFileAccessRequest
{
    [JsonIgnore]
    public new const string Name = "tenant";

    [JsonConstructor]
    public TenantSystemBucketFileAccessRequest(BlobAccessMode am, DateTimeOffset ex)
        : base(am, ex)
    { }

    /// <summary>
    /// Ds returns the same constant used in the root path, keeping request and storage location in
    /// step.
    /// </summary>
    public override string Ds => Name;

    public override ISystemBucket ToBucket(int tenantId) => new TenantSystemBucket(tenantId);
}

public sealed class TenantSystemBucket : BaseSystemBucket
{
    public TenantSystemBucket(int tenantId)
    : base(tenantId)
    { }

    protected override StorageContentPrefix GetRootPath() => new(new[] { "SystemBuckets", TenantSystemBucketFileAccessRequest.Name });
}
