using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Abp.Configuration;
using Abp.Modules;
using Enterprise.Tests.P422;
using Newtonsoft.Json.Linq;
using UiPath.Orchestrator.Application;
using UiPath.Orchestrator.Application.Interfaces;
using UiPath.Orchestrator.Core.Exceptions;
using UiPath.Orchestrator.Packages.Feeds;
using UiPath.Orchestrator.Resources.Enums;
using Xunit;

namespace Enterprise.Tests.P133;

/// <summary>
/// The application module over the packages test host.
/// </summary>
[DependsOn(typeof(UiPathApplicationModule), typeof(PackagesTestModule))]
public class ApplicationPackagesTestModule : AbpModule
{
}

public class PackagesServiceTests
{
    [Fact]
    public async Task A_bulk_upload_answers_each_file_with_its_own_status_and_goes_on_after_a_refused_one()
    {
        using var host = new PackagesTestHost(typeof(ApplicationPackagesTestModule));
        var libraries = host.AddFeed("Libraries", FeedType.Library);
        var service = host.Resolve<ILibraryPackagesService>();

        var results = (await host.Request(() => service.UploadPackagesAsync(null, new (string, Stream)[]
        {
            ("notes.txt", new MemoryStream()),
            ("Utils.1.0.0.nupkg", TestPackageFile.Write("Utils:1.0.0")),
        }))).ToList();

        Assert.Equal(new[] { "notes.txt", "Utils.1.0.0.nupkg" }, results.Select(r => r.Key));
        Assert.Equal(HttpStatusCode.BadRequest, results[0].Status);
        Assert.Equal((int)ErrorCode.PackageInvalidExtension, (int)JObject.Parse(results[0].Body)["ErrorCode"]);
        Assert.Equal(HttpStatusCode.OK, results[1].Status);
        Assert.Single(host.PackagesOf(libraries.Id).Items);
    }

    [Fact]
    public async Task A_tenant_on_the_shared_libraries_feed_publishes_only_when_the_host_allows_it_and_never_deletes()
    {
        using (var host = new PackagesTestHost(typeof(ApplicationPackagesTestModule)))
        {
            host.AddFeed("Libraries", FeedType.Library, tenantId: null);
            host.Settings.Rows.Add(new Setting(1, null, "Deployment.Libraries.UseSharedFeed", "true"));
            var service = host.Resolve<ILibraryPackagesService>();

            var upload = await Assert.ThrowsAsync<BadRequestException>(() => host.Request(() => service.UploadPackageAsync(null, "Utils.1.0.0.nupkg", TestPackageFile.Write("Utils:1.0.0"))));
            Assert.Equal(ErrorCode.CannotPublishToSharedFeed, upload.Code);
            var delete = await Assert.ThrowsAsync<BadRequestException>(() => host.Request(() => service.DeletePackageAsync(null, "Utils:1.0.0")));
            Assert.Equal(ErrorCode.CannotUploadOnSharedFeed, delete.Code);
        }

        using (var host = new PackagesTestHost(typeof(ApplicationPackagesTestModule)))
        {
            var shared = host.AddFeed("Libraries", FeedType.Library, tenantId: null);
            host.Settings.Rows.Add(new Setting(1, null, "Deployment.Libraries.UseSharedFeed", "true"));
            host.Settings.Rows.Add(new Setting(null, null, "Deployment.Libraries.AllowTenantPublish", "true"));
            var service = host.Resolve<ILibraryPackagesService>();

            await host.Request(() => service.UploadPackageAsync(null, "Utils.1.0.0.nupkg", TestPackageFile.Write("Utils:1.0.0")));

            Assert.Single(host.PackagesOf(shared.Id).Items);
        }
    }
}
