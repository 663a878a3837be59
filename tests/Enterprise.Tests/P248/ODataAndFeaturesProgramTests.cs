using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Abp.Dependency;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;
using Abp.MultiTenancy;
using Enterprise.Tests.P007;
using Microsoft.AspNetCore.Builder;
using UiPath.Orchestrator.Analytics.Core.Services;
using UiPath.Orchestrator.Core.Model.Authentication;
using UiPath.Orchestrator.Core.Model.MultiTenancy;
using UiPath.Orchestrator.Core.Services.Features;
using UiPath.Orchestrator.Core.Services.Settings;
using UiPath.Orchestrator.Core.Settings;
using Xunit;

namespace Enterprise.Tests.P248
{
    [Collection(ProgramHost.Collection)]
    public class ODataAndFeaturesProgramTests
    {
        [Fact]
        public async Task The_OData_route_serves_its_metadata_and_service_documents()
        {
            var client = await ProgramHost.ClientAsync();

            var metadata = await client.GetAsync("/odata/$metadata");
            Assert.Equal(HttpStatusCode.OK, metadata.StatusCode);
            Assert.Contains("<ActionImport Name=\"RequestHypervisorMaintenance\"", await metadata.Content.ReadAsStringAsync());

            var service = await client.GetAsync("/odata");
            Assert.Equal(HttpStatusCode.OK, service.StatusCode);
            Assert.Contains("\"url\":\"MLSkills\"", await service.Content.ReadAsStringAsync());
        }

        [Fact]
        public async Task A_tenant_without_the_features_is_refused_the_controllers_that_require_them()
        {
            var (app, tenantId) = await TenantAsync();
            await PermissionsProgramTests.GrantAsync(tenantId, 1, "Alerts.Create");
            var user = PermissionsProgramTests.SignedIn(app, tenantId, 1);

            var analytics = await user.GetAsync("/analytics/ApiAuthentication/GetJwtToken");
            Assert.Equal(HttpStatusCode.Forbidden, analytics.StatusCode);
            Assert.Contains("Insights.Enabled", await analytics.Content.ReadAsStringAsync());
            Assert.Equal(HttpStatusCode.Forbidden, (await user.PostAsync("/odata/RequestHypervisorMaintenance", JsonContent.Create(new { request = new { PoolKey = Guid.NewGuid() } }))).StatusCode);
        }

        /// <summary>
        /// The tenant's stored value turns the feature on, as the analytics provisioning reads it; a user
        /// of the tenant with an e-mail and the view permission gets the token from the reporting portal
        /// (the action runs without a unit of work: each repository call runs in its own). A host user
        /// has no tenant whose features could be checked: none is asked, and the action refuses it.
        /// </summary>
        [Fact]
        public async Task A_tenant_whose_value_turns_the_feature_on_reaches_the_actions()
        {
            var (app, tenantId) = await TenantAsync();
            var features = IocManager.Instance.Resolve<IUiFeatureValueStore>();
            await features.SetTenantFeatureValueAsync(tenantId, "Insights.Enabled", bool.TrueString);
            await features.SetTenantFeatureValueAsync(tenantId, "Features.CloudRobots.Enabled", bool.TrueString);
            await PermissionsProgramTests.GrantAsync(tenantId, 1, "Alerts.Create");
            Assert.Contains(tenantId, await IocManager.Instance.Resolve<AnalyticsTableService>().GetAnalyticsEnabledTenantIds());
            Assert.Equal(HttpStatusCode.OK, (await PermissionsProgramTests.SignedIn(app, tenantId, 1).PostAsync("/odata/RequestHypervisorMaintenance", JsonContent.Create(new { request = new { PoolKey = Guid.NewGuid() } }))).StatusCode);

            using var portal = new InMemoryReportingServer();
            portal.GroupIds[IocManager.Instance.Resolve<ITenantCache>().Get(tenantId).TenancyName + "-Consumer"] = "g-view";
            var userId = await IocManager.Instance.Resolve<IRepository<UiUser, long>>().InsertAndGetIdAsync(UiUser.CreateTenantAdminUser(tenantId, "ana@features.test", "p", false, "Ana", "Lee"));
            await PermissionsProgramTests.GrantAsync(tenantId, userId, "Analytics.View");
            var settings = IocManager.Instance.Resolve<IUiSettingManager>();
            var portalSettings = new Dictionary<string, string> { ["Insights.Portal.BaseUrl"] = portal.Address, ["Insights.Portal.AdminPassword"] = portal.AdminPassword };
            foreach (var (name, value) in portalSettings)
            {
                await settings.ChangeSettingForApplicationAsync(name, value);
            }

            try
            {
                var analytics = await PermissionsProgramTests.SignedIn(app, tenantId, userId).GetAsync("/analytics/ApiAuthentication/GetJwtToken");
                Assert.Equal(HttpStatusCode.OK, analytics.StatusCode);
                Assert.Contains("join g-view u-new", portal.Calls);
                Assert.Equal(HttpStatusCode.BadRequest, (await PermissionsProgramTests.SignedIn(app, null, 1).GetAsync("/analytics/ApiAuthentication/GetJwtToken")).StatusCode);
            }
            finally
            {
                // The program's database is shared by the other tests: the stored values go again.
                foreach (var name in portalSettings.Keys)
                {
                    await IocManager.Instance.Resolve<UiSettingManager>().ResetSettingValueForApplicationAsync(name);
                }
            }
        }

        [Fact]
        public async Task The_tags_list_takes_a_filter_without_its_start_and_offset()
        {
            var (app, tenantId) = await TenantAsync();
            await PermissionsProgramTests.GrantAsync(tenantId, 1, "Tags.View");
            var list = await PermissionsProgramTests.SignedIn(app, tenantId, 1).PostAsync("/api/TagManagement/GetList", JsonContent.Create(new { take = 10 }));
            Assert.Equal(HttpStatusCode.OK, list.StatusCode);
        }

        internal static async Task<(WebApplication App, int TenantId)> TenantAsync()
        {
            var app = await ProgramHost.AppAsync();
            var uowManager = IocManager.Instance.Resolve<IUnitOfWorkManager>();
            using var uow = uowManager.Begin();
            using (uowManager.Current.DisableFilter(AbpDataFilters.MayHaveTenant, AbpDataFilters.MustHaveTenant))
            {
                var name = "features" + Guid.NewGuid().ToString("N");
                var tenantId = await IocManager.Instance.Resolve<IRepository<UiTenant>>().InsertAndGetIdAsync(new UiTenant { TenancyName = name, Name = name, IsActive = true, Key = name });
                await uow.CompleteAsync();
                return (app, tenantId);
            }
        }
    }
}
