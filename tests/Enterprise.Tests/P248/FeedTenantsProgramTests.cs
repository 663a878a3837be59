using System;
using System.Net;
using System.Text.Json;
using System.Threading.Tasks;
using Abp.Dependency;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;
using Enterprise.Tests.P218;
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
    public class FeedTenantsProgramTests
    {
        /// <summary>
        /// A tenant's feed that is not public, read through the v3 routes by the tenant's own user and
        /// by another tenant's user, each with a role that may view packages in its own tenant.
        /// </summary>
        [Fact]
        public async Task Another_tenants_user_is_refused_a_feeds_search_and_download_that_the_feeds_own_user_gets()
        {
            var app = await ProgramHost.AppAsync();
            var feed = new UiPackageFeed { Id = Guid.NewGuid(), Name = StandardFeeds.Processes, NormalizedName = StandardFeeds.ProcessesNormalized, Purpose = FeedType.Processes };
            var uowManager = IocManager.Instance.Resolve<IUnitOfWorkManager>();
            int acme, globex;
            using (var uow = uowManager.Begin())
            using (uowManager.Current.DisableFilter(AbpDataFilters.MayHaveTenant, AbpDataFilters.MustHaveTenant))
            {
                var tenants = IocManager.Instance.Resolve<IRepository<UiTenant>>();
                acme = await tenants.InsertAndGetIdAsync(new UiTenant { TenancyName = "acme-feeds", Name = "acme-feeds", IsActive = true, Key = "acme-feeds-key" });
                globex = await tenants.InsertAndGetIdAsync(new UiTenant { TenancyName = "globex-feeds", Name = "globex-feeds", IsActive = true, Key = "globex-feeds-key" });
                feed.TenantId = acme;
                await IocManager.Instance.Resolve<IRepository<UiPackageFeed, Guid>>().InsertAsync(feed);
                await uow.CompleteAsync();
            }

            using (var uow = uowManager.Begin())
            using (uowManager.Current.SetTenantId(acme))
            {
                var info = await IocManager.Instance.Resolve<ServerFeedsService>().GetFeedAsync(feed.Id);
                var package = FeedServerHost.Nupkg("Contoso.Invoices", "1.0.0");
                var definition = new PackageArchiveReader(package, leaveStreamOpen: true).ReadPackageDefinition(info);
                (definition.FeedId, definition.TenantId) = (feed.Id, acme);
                definition.SemVer1IsLatest = definition.SemVer1IsAbsoluteLatest = definition.SemVer2IsLatest = definition.SemVer2IsAbsoluteLatest = true;
                package.Position = 0;
                await IocManager.Instance.Resolve<Func<InternalFeedInfo, IPackageContentStore>>()(info).PutAsync(definition, package);
                await IocManager.Instance.Resolve<IRepository<UiPackageDefinition, long>>().InsertAsync(definition);
                await uow.CompleteAsync();
            }

            await PermissionsProgramTests.GrantAsync(acme, 51, "Packages.View");
            await PermissionsProgramTests.GrantAsync(globex, 52, "Packages.View");
            var download = $"/v3/{feed.Id}/packages/contoso.invoices/1.0.0/contoso.invoices.1.0.0.nupkg";

            var owner = PermissionsProgramTests.SignedIn(app, acme, 51);
            using (var search = JsonDocument.Parse(await owner.GetStringAsync($"/v3/{feed.Id}/query?q=contoso")))
            {
                Assert.Equal("Contoso.Invoices", Assert.Single(search.RootElement.GetProperty("data").EnumerateArray()).GetProperty("id").GetString());
            }

            using (var reader = new PackageArchiveReader(await owner.GetStreamAsync(download)))
            {
                Assert.Equal("Contoso.Invoices", reader.GetIdentity().Id);
            }

            var other = PermissionsProgramTests.SignedIn(app, globex, 52);
            Assert.Equal(HttpStatusCode.Unauthorized, (await other.GetAsync($"/v3/{feed.Id}/query?q=contoso")).StatusCode);
            Assert.Equal(HttpStatusCode.Unauthorized, (await other.GetAsync(download)).StatusCode);
        }
    }
}
