/*
 * Builds blob-storage bucket descriptors scoped to the current session's tenant and folder. Both
 * public methods delegate to GetCurrentSystemBucket with a fixed leading segment. That method
 * resolves the folder key from the session's organization unit through the cache.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Abp;
using Abp.Runtime.Session;
using UiPath.Orchestrator.Application.Interfaces;
using UiPath.Orchestrator.Core.Extensions;
using UiPath.Orchestrator.Core.Model.Blobs;
using UiPath.Orchestrator.Core.Services.OrganizationUnits;

namespace UiPath.Orchestrator.Application.Buckets;

public class BucketDescriptorFactory : IBucketDescriptorFactory
{
    /// <summary>
    /// Leading path segments that keep folder collections and job buckets apart under the same
    /// folder key.
    /// </summary>
    public const string CustomCollectionsFolder = "customcollection";
    public const string JobsCollectionsFolder = "jobs";

    private readonly IAbpSession _abpSession;
    private readonly IOrganizationUnitCache _organizationUnitCache;

    public BucketDescriptorFactory(IAbpSession abpSession, IOrganizationUnitCache organizationUnitCache)
    {
        _abpSession = abpSession;
        _organizationUnitCache = organizationUnitCache;
    }

    public async Task<BucketDescriptor> GetCurrentFolderBucket(string collection = null)
    {
        return await GetCurrentSystemBucket(CustomCollectionsFolder, collection);
    }

    public async Task<BucketDescriptor> GetCurrentJobBucket(Guid jobKey, string collection = null)
    {
        // For a job key k and a collection "logs" the segments are ["jobs", "job-k", "logs"]; with
        // no collection they are ["jobs", "job-k"].
        return await GetCurrentSystemBucket(JobsCollectionsFolder, $"job-{jobKey}", collection);
    }

    private async Task<BucketDescriptor> GetCurrentSystemBucket(params string[] paths)
    {
        var organizationUnitId = _abpSession.GetOrganizationUnitId();
        var tenantId = _abpSession.GetTenantId();
        // Fails before any cache lookup when no folder is set on the session.
        if (organizationUnitId == null)
        {
            throw new AbpException("Session.OrganizationUnitId is null! Possible problems: No user logged in or OrganizationUnitId not set on session (missing header).");
        }

        var organizationUnit = await _organizationUnitCache.GetAsync(organizationUnitId.Value);

        // Null or empty segments are filtered out, so an omitted collection adds no empty segment
        // to the path.
        var bucketDescriptor = new BucketDescriptor
        {
            SystemBucket = new SystemBucket
            {
                FolderKey = organizationUnit.Key,
                TenantId = tenantId,
                PathSegments = paths.Where(p => !string.IsNullOrEmpty(p)).ToArray()
            }
        };
        return bucketDescriptor;
    }
}
