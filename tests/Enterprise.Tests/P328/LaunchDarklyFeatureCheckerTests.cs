using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Abp;
using Abp.Application.Features;
using Abp.Dependency;
using Abp.Modules;
using Abp.MultiTenancy;
using Abp.Runtime.Session;
using Castle.MicroKernel.Registration;
using Enterprise.Tests.P007;
using LaunchDarkly.Client;
using Microsoft.Extensions.Configuration;
using UiPath.Orchestrator.Configuration;
using UiPath.Orchestrator.Core;
using UiPath.Orchestrator.Core.Caching;
using UiPath.Orchestrator.Core.FeatureFlags;
using UiPath.Orchestrator.Core.Services.Settings;
using UiPath.Orchestrator.FeatureFlag.LaunchDarkly;
using Xunit;

namespace Enterprise.Tests.P328;

[DependsOn(typeof(UiPathCoreModule), typeof(LaunchDarklyFeatureCheckerModule))]
public class FeatureFlagHostModule : AbpModule
{
    public override void PreInitialize() => Configuration.Features.Providers.Add<TestFeatureProvider>();

    public override void Initialize() => IocManager.Register<TestFeatureProvider>();
}

public class TestFeatureProvider : FeatureProvider
{
    public override void SetFeatures(IFeatureDefinitionContext context)
    {
        context.Create("Features.On", "true");
        context.Create("Features.Off", "false");
    }
}

public class LaunchDarklyFeatureCheckerTests
{
    private static ISettingsProvider Settings(params (string Key, string Value)[] appSettings)
    {
        var values = new Dictionary<string, string>();
        foreach (var (key, value) in appSettings)
        {
            values["appSettings:" + key] = value;
        }

        return new ConfigurationSettingsProvider(new ConfigurationBuilder().AddInMemoryCollection(values).Build());
    }

    private static AbpBootstrapper Start(ISettingsProvider settings)
    {
        var bootstrapper = AbpBootstrapper.Create<FeatureFlagHostModule>(options => options.IocManager = new IocManager());
        bootstrapper.IocManager.IocContainer.Register(
            Component.For<ISettingsProvider>().Instance(settings),
            Component.For<ITenantCache>().Instance(Proxy.Of<ITenantCache>(_ => null)),
            Component.For<IUiSettingManager>().Instance(Proxy.Of<IUiSettingManager>(_ => null)),
            Component.For<IFeatureValueStore>().Instance(Proxy.Of<IFeatureValueStore>(_ => null)),
            Component.For<Castle.Core.Logging.ILogger>().Instance(Castle.Core.Logging.NullLogger.Instance));
        bootstrapper.Initialize();
        return bootstrapper;
    }

    [Fact]
    public async Task Enabled_module_answers_application_features_through_the_flag_client()
    {
        using var bootstrapper = Start(Settings(
            ("FeatureChecker.LaunchDarkly.Enabled", "true"),
            ("LaunchDarkly.OfflineInitialization", "true"),
            ("Scalability.SignalR.AspNetSignalRCompatibility.Enabled", "true")));

        var checker = bootstrapper.IocManager.Resolve<IUiFeatureChecker>();

        Assert.IsType<LaunchDarklyFeatureChecker>(checker);
        // No flag data: the configuration's application value is the answer.
        Assert.True(await checker.IsApplicationFeatureEnabledAsync("Scalability.SignalR.AspNetSignalRCompatibility.Enabled"));
        Assert.False(await checker.IsApplicationFeatureEnabledAsync("Queues.RetentionWorkers.Enabled"));
        // Tenant features: the feature's own default when no tenant value is stored.
        var features = (LaunchDarklyFeatureChecker)checker;
        Assert.True(features.IsEnabled(5, "Features.On"));
        Assert.False(await features.IsEnabledAsync("Features.Off"));
    }

    [Fact]
    public void Module_registers_nothing_unless_its_setting_is_true()
    {
        using var bootstrapper = Start(Settings(("LaunchDarkly.OfflineInitialization", "true")));

        Assert.False(bootstrapper.IocManager.IsRegistered<ILaunchDarklyClient>());
        Assert.False(bootstrapper.IocManager.IsRegistered<ILaunchDarklyClientProvider>());
    }

    [Fact]
    public void Stored_tenant_value_wins_over_the_flag_and_is_skipped_without_a_tenant()
    {
        var stored = new Dictionary<(int, string), string> { [(7, "Features.On")] = "FALSE", [(7, "Features.Off")] = "TRUE" };
        var checker = new LaunchDarklyFeatureChecker(
            Proxy.Of<IFeatureManager>(call => new Feature((string)call.Arguments[0], ((string)call.Arguments[0]).EndsWith("On") ? "true" : "false")),
            Proxy.Of<IFeatureValueStore>(call =>
            {
                var value = stored.GetValueOrDefault(((int)call.Arguments[0], ((Feature)call.Arguments[1]).Name));
                return call.Method.Name.EndsWith("Async") ? Task.FromResult(value) : value;
            }),
            new FlagClient(),
            Proxy.Of<IApplicationFeatureChecker>(_ => false));

        Assert.False(checker.IsEnabled(7, "Features.On"));
        Assert.True(checker.IsEnabled(7, "Features.Off"));
        Assert.Equal("True", checker.GetValue(8, "Features.On"));
        // A session without a tenant maps to -1, and no stored value is read.
        Assert.True(checker.IsEnabled("Features.On"));
        checker.AbpSession = Proxy.Of<IAbpSession>(call => call.Method.Name == "get_TenantId" ? 7 : null);
        Assert.True(checker.IsEnabledAsync("Features.Off").Result);
    }

    [Fact]
    public void Undefined_feature_is_refused()
    {
        var checker = new LaunchDarklyFeatureChecker(Proxy.Of<IFeatureManager>(_ => null), Proxy.Of<IFeatureValueStore>(_ => null),
            new FlagClient(), Proxy.Of<IApplicationFeatureChecker>(_ => false));

        Assert.Throws<FeatureNotDefinedException>(() => checker.GetValue(1, "Features.Missing"));
        Assert.ThrowsAsync<FeatureNotDefinedException>(() => checker.GetValueAsync(1, "Features.Missing")).Wait();
    }

    [Theory]
    [InlineData(3)]
    [InlineData(0)]
    public void Provider_gives_up_when_the_client_never_initializes(int retries)
    {
        var settings = Settings(("LaunchDarkly.SdkKey", "sdk-key"), ("LaunchDarkly.MaxStartWaitTimeInSeconds", "0"),
            ("LaunchDarkly.MaxInitializationRetries", retries.ToString()), ("LaunchDarkly.MaxInitializationDelayInSecondsBetweenRetries", "-1"));

        var error = Assert.Throws<LaunchDarklyClientNotInitializedException>(() => new LaunchDarklyClientProvider(settings));

        Assert.Equal($"Unable to initialize the sdk after {retries} retries", error.Message);
    }

    [Fact]
    public void Flags_are_evaluated_for_the_tenant_key_else_the_installation_else_the_shared_key()
    {
        var recorder = new RecordingClient();
        var provider = Proxy.Of<ILaunchDarklyClientProvider>(_ => recorder);
        var tenants = new Dictionary<int, TenantCacheItem> { [3] = new UiTenantCacheItem { Id = 3, Key = "tenant-key" }, [4] = new TenantCacheItem { Id = 4 } };
        var cache = Proxy.Of<ITenantCache>(call => tenants.GetValueOrDefault((int)call.Arguments[0]));
        IAbpSession Session(int? tenantId) => Proxy.Of<IAbpSession>(call => call.Method.Name == "get_TenantId" ? tenantId : null);
        IUiSettingManager Installation(string id) => Proxy.Of<IUiSettingManager>(call => (string)call.Arguments[0] == "InstallationId" ? id : null);

        new LaunchDarklyClient(provider, Session(null), cache, Installation(null)).BoolVariation("F", true);
        Assert.Equal("Orchestrator", recorder.User.Key);
        Assert.Empty(recorder.User.Custom);

        Assert.False(new LaunchDarklyClient(provider, Session(4), cache, Installation("install-1")).BoolVariation("F", false));
        Assert.Equal("install-1", recorder.User.Key);
        Assert.Equal(new Dictionary<string, string> { ["ServiceInstanceId"] = "install-1" }, recorder.User.Custom);

        new LaunchDarklyClient(provider, Session(3), cache, Installation("install-1")).BoolVariation("F", false);
        Assert.Equal("tenant-key", recorder.User.Key);
        Assert.Equal("tenant-key", recorder.User.Custom["TenantId"]);
        Assert.Equal("install-1", recorder.User.Custom["ServiceInstanceId"]);
    }

    private sealed class FlagClient : ILaunchDarklyClient
    {
        public bool BoolVariation(string key, bool defaultValue) => defaultValue;
    }

    private sealed class RecordingClient() : LdClient(LaunchDarkly.Client.Configuration.Default(null).WithOffline(true))
    {
        public User User { get; private set; }

        public override bool BoolVariation(string key, User user, bool defaultValue)
        {
            User = user;
            return base.BoolVariation(key, user, defaultValue);
        }
    }
}
