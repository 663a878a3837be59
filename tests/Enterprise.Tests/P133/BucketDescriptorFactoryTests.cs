using System;
using System.Threading.Tasks;
using Abp;
using Enterprise.Tests.P007;
using UiPath.Orchestrator.Application.Buckets;
using UiPath.Orchestrator.Application.Interfaces;
using UiPath.Orchestrator.Core.Services.OrganizationUnits;
using Xunit;

namespace Enterprise.Tests.P133;

public class BucketDescriptorFactoryTests
{
    [Fact]
    public async Task The_session_folder_s_buckets_are_named_by_its_key_and_a_session_without_a_folder_is_refused()
    {
        var folderKey = Guid.NewGuid();
        var jobKey = Guid.NewGuid();
        long? folder = 3;
        var session = Proxy.Of<IUiSession>(call => call.Method.Name switch
        {
            "get_OrganizationUnitId" => (object)folder,
            "get_TenantId" => (object)(int?)1,
            _ => null,
        });
        var cache = Proxy.Of<IOrganizationUnitCache>(call => Task.FromResult(new OrganizationUnitCacheItem { Id = (long)call.Arguments[0], Key = folderKey }));
        var factory = new BucketDescriptorFactory(session, cache);

        var jobBucket = (await factory.GetCurrentJobBucket(jobKey, "logs")).SystemBucket;
        Assert.Equal((folderKey, 1), (jobBucket.FolderKey, jobBucket.TenantId));
        Assert.Equal(new[] { "jobs", $"job-{jobKey}", "logs" }, jobBucket.PathSegments);
        Assert.Equal(new[] { "customcollection" }, (await factory.GetCurrentFolderBucket()).SystemBucket.PathSegments);

        folder = null;
        await Assert.ThrowsAsync<AbpException>(() => factory.GetCurrentFolderBucket());
    }
}
