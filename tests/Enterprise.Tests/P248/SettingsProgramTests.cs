using System;
using System.Linq;
using System.Threading.Tasks;
using Abp.Dependency;
using UiPath.Orchestrator.Analytics.Core.BackgroundJobs;
using UiPath.Orchestrator.Analytics.Core.Interfaces;
using UiPath.Orchestrator.Core.FeatureFlags;
using UiPath.Orchestrator.Core.Services.Settings;
using UiPath.Orchestrator.Core.Settings;
using UiPath.Orchestrator.Packages.Settings;
using Xunit;

namespace Enterprise.Tests.P248
{
    [Collection(ProgramHost.Collection)]
    public class SettingsProgramTests
    {
        [Fact]
        public async Task The_settings_that_the_parts_read_through_the_setting_manager_are_defined_with_the_defaults_their_code_implies()
        {
            await ProgramHost.AppAsync();
            var settings = IocManager.Instance.Resolve<IUiSettingManager>();

            // Off unless a setting says so: a tenant's analytics tables, personal workspaces, publishing to the shared libraries.
            var sources = new IAnalyticsTableSource[] { IocManager.Instance.Resolve<AnalyticsProcessWatcher>(), IocManager.Instance.Resolve<AnalyticsQueueWatcher>() };
            Assert.Equal(new[] { false, false }, await Task.WhenAll(sources.Select(source => source.GetTableSourceEnabledAsync(1))));
            Assert.False(await IocManager.Instance.Resolve<IPersonalWorkspaceFeatureChecker>().IsPWFeatureEnabledAsync(1));
            Assert.False(await settings.DoesAllowPublishAsync());

            // A stored value is read: the reporting server's address and a tenant's process tables.
            try
            {
                await settings.ChangeSettingForApplicationAsync("Insights.Portal.BaseUrl", "https://bi.example.test/");
                await settings.ChangeSettingForTenantAsync(1, "Insights.PerProcessTables", "true");
                Assert.Equal(new Uri("https://bi.example.test/jwt?jwt=t&return_to=r"), await IocManager.Instance.Resolve<ISiSenseManager>().JwtAuthenticationReplyUri("t", "r"));
                Assert.Equal(new[] { true, false }, await Task.WhenAll(sources.Select(source => source.GetTableSourceEnabledAsync(1))));
            }
            finally
            {
                // The program's database is shared by the other tests: the stored values go again.
                var manager = IocManager.Instance.Resolve<UiSettingManager>();
                await manager.ResetSettingValueForApplicationAsync("Insights.Portal.BaseUrl");
                await manager.ResetSettingValueForTenantAsync("Insights.PerProcessTables", 1);
            }
        }
    }
}
