using System;
using System.Net;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using Abp.Dependency;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;
using Enterprise.Tests.P218;
using Microsoft.AspNetCore.TestHost;
using NuGet.Packaging;
using UiPath.Orchestrator.Core.Model.MultiTenancy;
using UiPath.Orchestrator.NuGet3.Server;
using UiPath.Orchestrator.NuGet3.Server.Stores;
using UiPath.Orchestrator.Packages;
using UiPath.Orchestrator.Packages.Feeds;
using UiPath.Orchestrator.Packages.Storage;
using Xunit;

namespace Enterprise.Tests.P248
{
    [Collection(ProgramHost.Collection)]
    public class FeedsProgramTests
    {
        /// <summary>
        /// A tenant's processes and libraries feeds as the program serves them over its database and
        /// its storage (the shipped file system one). Each package is stored as a push stores it: its
        /// file through the feed's content store, its definition the latest of its id (the push's own
        /// update of the latest flags is a SQL Server statement, which the test database can't run).
        /// </summary>
        [Fact]
        public async Task A_tenants_feeds_serve_their_packages_to_its_user_and_refuse_a_wrong_key_an_anonymous_read_and_an_unknown_feed()
        {
            var app = await ProgramHost.AppAsync();
            var processes = new UiPackageFeed { Id = Guid.NewGuid(), Name = StandardFeeds.Processes, NormalizedName = StandardFeeds.ProcessesNormalized, Purpose = FeedType.Processes, IsPublic = true, ApiKey = "process-key" };
            var libraries = new UiPackageFeed { Id = Guid.NewGuid(), Name = StandardFeeds.Libraries, NormalizedName = StandardFeeds.LibrariesNormalized, Purpose = FeedType.Library, IsPublic = true, ApiKey = "library-key" };
            var uowManager = IocManager.Instance.Resolve<IUnitOfWorkManager>();
            int tenantId;
            using (var uow = uowManager.Begin())
            using (uowManager.Current.DisableFilter(AbpDataFilters.MayHaveTenant, AbpDataFilters.MustHaveTenant))
            {
                tenantId = await IocManager.Instance.Resolve<IRepository<UiTenant>>().InsertAndGetIdAsync(new UiTenant { TenancyName = "feeds", Name = "feeds", IsActive = true, Key = "feeds-key" });
                processes.TenantId = libraries.TenantId = tenantId;
                await IocManager.Instance.Resolve<IRepository<UiPackageFeed, Guid>>().InsertAsync(processes);
                await IocManager.Instance.Resolve<IRepository<UiPackageFeed, Guid>>().InsertAsync(libraries);
                await uow.CompleteAsync();
            }

            foreach (var (feed, id) in new[] { (processes, "Contoso.Invoices"), (libraries, "Contoso.Activities") })
            {
                using var uow = uowManager.Begin();
                using (uowManager.Current.SetTenantId(tenantId))
                {
                    var info = await IocManager.Instance.Resolve<ServerFeedsService>().GetFeedAsync(feed.Id);
                    var package = FeedServerHost.Nupkg(id, "1.0.0");
                    var definition = new PackageArchiveReader(package, leaveStreamOpen: true).ReadPackageDefinition(info);
                    (definition.FeedId, definition.TenantId) = (feed.Id, tenantId);
                    definition.SemVer1IsLatest = definition.SemVer1IsAbsoluteLatest = definition.SemVer2IsLatest = definition.SemVer2IsAbsoluteLatest = true;
                    package.Position = 0;
                    await IocManager.Instance.Resolve<Func<InternalFeedInfo, IPackageContentStore>>()(info).PutAsync(definition, package);
                    await IocManager.Instance.Resolve<IRepository<UiPackageDefinition, long>>().InsertAsync(definition);
                    await uow.CompleteAsync();
                }
            }

            // A push with another feed's key and a read without a user are refused; an unknown feed is not found.
            var anonymous = app.GetTestClient();
            var push = new HttpRequestMessage(HttpMethod.Put, $"/v3/{processes.Id}/package") { Content = new StreamContent(FeedServerHost.Nupkg("Contoso.Other", "1.0.0")) };
            push.Headers.Add("X-NuGet-ApiKey", libraries.ApiKey);
            Assert.Equal(HttpStatusCode.Unauthorized, (await anonymous.SendAsync(push)).StatusCode);
            Assert.Equal(HttpStatusCode.Unauthorized, (await anonymous.GetAsync($"/v3/{processes.Id}/query")).StatusCode);
            Assert.Equal(HttpStatusCode.NotFound, (await anonymous.GetAsync($"/v3/{Guid.NewGuid()}/index.json")).StatusCode);

            // The tenant's user, whose role may view packages, signed in with the program's application cookie, finds and downloads each package.
            await PermissionsProgramTests.GrantAsync(tenantId, 1, "Packages.View");
            var user = PermissionsProgramTests.SignedIn(app, tenantId, 1);
            foreach (var (feed, id) in new[] { (processes, "Contoso.Invoices"), (libraries, "Contoso.Activities") })
            {
                using var search = JsonDocument.Parse(await user.GetStringAsync($"/v3/{feed.Id}/query?q=contoso"));
                Assert.Equal(id, Assert.Single(search.RootElement.GetProperty("data").EnumerateArray()).GetProperty("id").GetString());
                using var registration = JsonDocument.Parse(await user.GetStringAsync($"/v3/{feed.Id}/registration/{id.ToLowerInvariant()}/index.json"));
                var download = registration.RootElement.GetProperty("items")[0].GetProperty("items")[0].GetProperty("packageContent").GetString();
                using var reader = new PackageArchiveReader(await user.GetStreamAsync(download));
                Assert.Equal(id, reader.GetIdentity().Id);
            }

            // The legacy routes find the tenant's feeds by the tenant's name, and a feed by its id.
            Assert.Contains("<p2:Id>Contoso.Invoices</p2:Id>", await anonymous.GetStringAsync("/feed/feeds/Packages"));
            Assert.Contains("<p2:Id>Contoso.Activities</p2:Id>", await anonymous.GetStringAsync("/activities/feeds/Search()?searchTerm='contoso'"));
            Assert.Contains("<p2:Id>Contoso.Invoices</p2:Id>", await anonymous.GetStringAsync($"/{processes.Id}/FindPackagesById()?id='Contoso.Invoices'"));
        }
    }
}
