using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Abp.Configuration;
using Abp.Domain.Uow;
using UiPath.Orchestrator.Configuration;
using UiPath.Orchestrator.Core;
using UiPath.Orchestrator.Core.Exceptions;
using UiPath.Orchestrator.Core.IdentityServer;
using UiPath.Orchestrator.Core.Services.MultiTenancy;
using UiPath.Orchestrator.Core.Services.Settings;
using UiPath.Orchestrator.Core.Settings;
using Microsoft.Extensions.Configuration;
using Xunit;

namespace Enterprise.Tests.P358;

public class SettingsTests
{
    private static ISettingsProvider Provider(params (string Key, string Value)[] settings)
        => new ConfigurationSettingsProvider(new ConfigurationBuilder()
            .AddInMemoryCollection(settings.Select(s => new KeyValuePair<string, string>("appSettings:" + s.Key, s.Value)))
            .Build());

    private static CoreTestHost HostWith(params Setting[] stored)
    {
        var host = new CoreTestHost();
        host.Add<Setting, long>(stored);
        return host;
    }

    [Fact]
    public async Task TenantValue_WinsOverTheApplicationValue_WhichTenantsWithoutOneFallBackTo()
    {
        using var host = HostWith(new Setting(null, null, "Jobs.MaxRetries", "5"), new Setting(1, null, "Jobs.MaxRetries", "7"));
        var settings = host.Resolve<IUiSettingManager>();

        Assert.Equal("7", await settings.GetSettingValueAsync("Jobs.MaxRetries", 1, true));
        Assert.Equal("5", await settings.GetSettingValueAsync("Jobs.MaxRetries", 2, true));
        Assert.Null(await settings.GetSettingValueAsync("Jobs.MaxRetries", 2, false));
        Assert.Equal(7, await settings.GetSettingValueAsync<int>("Jobs.MaxRetries", 1));
    }

    [Fact]
    public async Task ChangingATenantsValue_StoresIt_AndLaterReadsSeeIt()
    {
        using var host = HostWith(new Setting(1, null, "Jobs.MaxRetries", "7"));
        var settings = (UiSettingManager)host.Resolve<IUiSettingManager>();
        Assert.Equal("7", await settings.GetSettingValueAsync("Jobs.MaxRetries", 1, true));

        await settings.ChangeSettingForTenantAsync(1, "Jobs.MaxRetries", "9");

        Assert.Equal("9", await settings.GetSettingValueAsync("Jobs.MaxRetries", 1, true));
        Assert.Equal("9", Assert.Single(host.StoredSettings()).Value);
    }

    [Fact]
    public async Task UsersWithoutTheirOwnValue_GetTheTenantsValue_OrNothingWithoutFallback()
    {
        using var host = HostWith(new Setting(1, null, "Alerts.Email.Enabled", "true"), new Setting(1, 10, "Alerts.Email.Enabled", "false"));
        var settings = (UiSettingManager)host.Resolve<IUiSettingManager>();

        var values = await settings.GetSettingValuesForUsersAsync("Alerts.Email.Enabled", 1, new List<long> { 10, 11 });
        var withoutFallback = await settings.GetSettingValuesForUsersAsync("Alerts.Email.Enabled", 1, new List<long> { 10, 11 }, fallbackToDefault: false);

        Assert.Equal("false", values[10]);
        Assert.Equal("true", values[11]);
        Assert.Null(withoutFallback[11]);
    }

    [Fact]
    public async Task UnknownSettings_AreNotFound_AndUnreadableValuesFailTheTypedRead()
    {
        using var host = HostWith(new Setting(1, null, "Jobs.MaxRetries", "many"));
        var settings = host.Resolve<IUiSettingManager>();

        await Assert.ThrowsAsync<NotFoundException>(() => settings.GetSettingValueAsync("No.Such.Setting", 1, true));
        await Assert.ThrowsAnyAsync<Exception>(() => settings.GetSettingValueAsync<int>("Jobs.MaxRetries", 1));
    }

    [Fact]
    public async Task PerTenantValues_AreReadThroughTheTenantDatabases()
    {
        using var host = HostWith(new Setting(1, null, "Jobs.MaxRetries", "7"), new Setting(2, null, "Jobs.MaxRetries", "8"), new Setting(null, null, "Jobs.MaxRetries", "5"));
        var store = host.Resolve<IUiSettingStore>();
        var unitOfWorkManager = host.Resolve<IUnitOfWorkManager>();

        using var unitOfWork = unitOfWorkManager.Begin();
        var perTenant = await store.GetSettingPerTenantAsync("Jobs.MaxRetries");

        Assert.Equal(new Dictionary<int, string> { [1] = "7", [2] = "8" }, perTenant.OrderBy(x => x.Key).ToDictionary(x => x.Key, x => x.Value));
    }

    [Fact]
    public void MultiTenancyOptions_ComeFromTheSettings_WithTheResolversOffByDefault()
    {
        var configured = new MultiTenancySettings();
        new ConfigureMultiTenancySettings(Provider(
            ("MultiTenancy.AllowHostToAccessTenantApi", "true"),
            ("MultiTenancy.TenantResolvers.HttpHeadersEnabled", "true"))).Configure(configured);
        var defaults = new MultiTenancySettings();
        new ConfigureMultiTenancySettings(Provider()).Configure(defaults);

        Assert.True(configured.AllowHostToAccessTenantApi);
        Assert.True(configured.TenantResolver.HttpHeadersEnabled);
        Assert.False(configured.TenantResolver.DnsEnabled);
        Assert.False(defaults.AllowHostToAccessTenantApi);
        Assert.False(defaults.TenantResolver.HttpHeadersEnabled || defaults.TenantResolver.DnsEnabled || defaults.TenantResolver.HttpGlobalIdHeaderEnabled);
    }

    [Fact]
    public void PasswordSignInClient_TakesItsOwnSecretFirst_AndIsOnOnlyWithOpenIdConnectOutsideTheCloud()
    {
        var own = IdentityServerRopcClientSettings.FromConfig(Provider(
            ("Auth.Ropc.ClientSecret", "own"), ("IdentityServer.Integration.ClientSecret", "shared"),
            ("ExternalAuth.System.OpenIdConnect.Enabled", "true")));
        var shared = IdentityServerRopcClientSettings.FromConfig(Provider(
            ("IdentityServer.Integration.ClientSecret", "shared"),
            ("ExternalAuth.System.OpenIdConnect.Enabled", "true"), ("CloudRPA.Instance.Enabled", "true")));

        Assert.Equal(("own", true, "Orchestrator.Ropc"), (own.ClientSecret, own.Enabled, own.ClientId));
        Assert.Equal(("shared", false), (shared.ClientSecret, shared.Enabled));
    }

    [Fact]
    public void SettingsProviderRules_ClampIntervals_AndCombineSwitches()
    {
        var provider = Provider(("Monitoring.Realtime.PollingInterval", "0"), ("Scalability.SignalR.RequireStickySessions", "false"));

        Assert.Equal(1, provider.MonitoringPollingIntervalSeconds());
        Assert.True(provider.SignalRClientsShouldSkipNegotiation());
        Assert.False(Provider(("Scalability.SignalR.RequireStickySessions", "true")).SignalRClientsShouldSkipNegotiation());
        Assert.True(Provider().IsMonitoringModuleEnabled());
        Assert.False(Provider(("Monitoring.ModuleEnabled", "false")).IsMonitoringModuleEnabled());
    }
}
