using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Abp.Domain.Uow;
using Abp.Notifications;
using Castle.MicroKernel.Registration;
using Enterprise.Tests.P007;
using Microsoft.Extensions.Options;
using UiPath.Orchestrator.Configuration;
using UiPath.Orchestrator.Core.Alerts;
using UiPath.Orchestrator.Core.Audit;
using UiPath.Orchestrator.Core.Audit.Configuration;
using UiPath.Orchestrator.Core.DataProtection.Interfaces;
using UiPath.Orchestrator.Core.Exceptions;
using UiPath.Orchestrator.Core.Interfaces.Repositories;
using UiPath.Orchestrator.Core.Model.Audit;
using UiPath.Orchestrator.Core.Model.CredentialStore;
using UiPath.Orchestrator.Core.Model.Templates;
using UiPath.Orchestrator.Core.SecureStores;
using UiPath.Orchestrator.Core.Services.Alerts;
using UiPath.Orchestrator.Core.Settings;
using UiPath.Orchestrator.Core.Services.CredentialStoreHosts;
using UiPath.Orchestrator.Core.Services.Templates;
using UiPath.Orchestrator.Extensibility.Configuration;
using UiPath.Orchestrator.Extensibility.SecureStores;
using UiPath.OrchestratorCredentialsProxy.Web.Client.Current;
using Xunit;

namespace Enterprise.Tests.P358;

public class StoresAndManagersTests
{
    [Fact]
    public async Task CredentialStoreHosts_KeepTheirSecretProtected_AndHandItOutPlain()
    {
        var hosts = new HostsRepository();
        using var host = new CoreTestHost(ioc => ioc.IocContainer.Register(
            Component.For<IUiPathRepository<UiCredentialStoreHost>>().Instance(hosts),
            Component.For<IDataProtectionService>().Instance(Proxy.Of<IDataProtectionService>(call =>
                Task.FromResult(call.Method.Name == nameof(IDataProtectionService.ProtectAsync) ? "protected:" + call.Arguments[0] : ((string)call.Arguments[0]).Replace("protected:", ""))))));
        var manager = host.Resolve<CredentialStoreHostsManager>();

        using var unitOfWork = host.Resolve<IUnitOfWorkManager>().Begin();
        var created = await manager.CreateAsync(new UiCredentialStoreHost { Name = "proxy", Url = "https://proxy.test", Secret = "a2V5" });
        var read = await manager.GetInstanceAsync(created.Id);

        Assert.Equal("a2V5", created.Secret);
        Assert.Equal("a2V5", read.Secret);
        Assert.Equal("protected:a2V5", Assert.Single(hosts.SavedSecrets));
        Assert.Empty(await manager.GetAllByIdsAsync(new List<long>()));
    }

    [Fact]
    public async Task CredentialsProxyClients_NeedHttpsWhenAsked_AndABase64Key()
    {
        var factory = new HostedSecureStoreClientFactory(Options.Create(new CredentialsProxyOptions { EnforceHttps = true, Issuer = "orchestrator", Audience = "proxy" }));

        await Assert.ThrowsAsync<InvalidOperationException>(() => factory.CreateClient(new UiCredentialStoreHost { Url = "http://proxy.test", Secret = "a2V5" }));
        var badKey = await Assert.ThrowsAsync<InvalidOperationException>(() => factory.CreateClient(new UiCredentialStoreHost { Url = "https://proxy.test", Secret = "not base64!" }));
        Assert.Equal("Key can not be null.", badKey.Message);
    }

    [Fact]
    public async Task AHostedStore_LearnsItsDescriptionFromTheProxy_AndKeepsValuesUnderTheKeyTheProxyGives()
    {
        var handler = new RecordingHandler(request => new HttpResponseMessage(HttpStatusCode.OK)
        {
            Content = new StringContent(request.Method == HttpMethod.Get
                ? "{\"Identifier\":\"Vault\",\"IsReadOnly\":null,\"StoreConfiguration\":[{\"Key\":\"Url\",\"DisplayName\":\"Address\",\"ValueType\":5}]}"
                : "{\"Key\":\"vault-key-1\"}")
        });
        var api = new CredentialsProxyWebApi(new Uri("https://proxy.test"), null, handler);
        var store = new HostedSecureStore(new HostedSecureStoreClient(null, api));
        var client = new HostedSecureStoreClient(new UiCredentialStore { Type = "Vault" }, api);
        await client.InitializeClientsSecureStoreData();
        var key = await new HostedSecureStore(client).CreateValueAsync("ctx", "asset", "v");

        Assert.Equal(("Vault", false), (client.GetStoreInfo().Identifier, client.GetStoreInfo().IsReadOnly));
        var entry = Assert.IsType<ConfigurationValue>(Assert.Single(client.GetConfiguration()));
        Assert.Equal(("Url", ConfigurationValueType.Secret), (entry.Key, entry.ValueType));
        Assert.Equal("vault-key-1", key);
        Assert.Equal((HttpMethod.Post, "/api/CredentialStores/Vault/CreateValue"), (handler.Requests.Last().Method, handler.Requests.Last().Path));
        Assert.Null(store.GetStoreInfo());
    }

    [Fact]
    public void SecureStorePlugins_AreKeptByIdentifier_WithTheirOwnSettings_AndASecondOneIsIgnored()
    {
        var settings = Proxy.Of<ISettingsProvider>(call => new[]
        {
            new KeyValuePair<string, string>("Plugins.SecureStores.Vault.Url", "https://vault.test"),
            new KeyValuePair<string, string>("Plugins.SecureStores.Other.Url", "https://other.test"),
        });
        var manager = new SecureStoreManager(Castle.Core.Logging.NullLogger.Instance, settings);
        var first = new PluginStore("Vault");
        var second = new PluginStore("Vault");

        manager.RegisterSecureStore(first);
        manager.RegisterSecureStore(second);

        Assert.True(manager.TryGetSecureStore("Vault", out var found));
        Assert.Same(first, found);
        Assert.Equal(new Dictionary<string, string> { ["Url"] = "https://vault.test" }, first.Settings);
        Assert.Null(second.Settings);
        Assert.Equal(new[] { "Vault" }, manager.GetAvailableSecureStoreTypes());
    }

    [Fact]
    public async Task MessageTemplates_OfATenantOverrideTheApplications_ByName()
    {
        var templates = new MemoryRepository<UiMessageTemplate>();
        templates.Rows.AddRange(new[]
        {
            new UiMessageTemplate { Id = 1, Name = "Welcome" },
            new UiMessageTemplate { Id = 2, Name = "Reset" },
            new UiMessageTemplate { Id = 3, Name = "Welcome", TenantId = 4 },
            new UiMessageTemplate { Id = 4, Name = "TenantOnly", TenantId = 4 },
        });
        using var host = new CoreTestHost(ioc => ioc.IocContainer.Register(Component.For<IUiPathRepository<UiMessageTemplate>>().Instance(templates)));
        var manager = host.Resolve<MessageTemplatesManager>();

        using var unitOfWork = host.Resolve<IUnitOfWorkManager>().Begin();
        Assert.Equal(3, (await manager.GetAsync("Welcome", 4)).Id);
        Assert.Equal(2, (await manager.GetAsync("Reset", 4)).Id);
        Assert.Equal(1, (await manager.GetAsync("Welcome", null)).Id);
        Assert.Equal(new long[] { 3, 2 }, (await manager.GetAllAsync(4)).Select(t => t.Id));
    }

    [Fact]
    public void Alerts_AreDefinedUnderTheirTitles_AndUsersAreSubscribedToThem()
    {
        using var host = new CoreTestHost();

        Assert.NotNull(host.Resolve<INotificationDefinitionManager>().GetOrNull("Insights.SisenseCustomTableCountOverThreshold"));
        Assert.Contains(AlertSubscriptionsManager.GetAllNotificationSubscriptions(7, 2),
            s => (s.TenantId, s.UserId, s.NotificationName) == (2, 7L, "Insights.SisenseCustomTableCountOverThreshold"));
    }

    [Fact]
    public void TheAuditLogsOwnRows_AreNeverAudited()
    {
        var configuration = new AuditorConfiguration();

        Assert.True(configuration.ShouldIgnoreType(typeof(UiAuditLog), new AuditorInfo()));
        Assert.True(configuration.ShouldIgnoreType(typeof(UiAuditLogEntity), new AuditorInfo()));
        Assert.False(configuration.ShouldIgnoreType(typeof(UiCredentialStoreHost), new AuditorInfo()));
    }

    private sealed class HostsRepository : MemoryRepository<UiCredentialStoreHost, long>, IUiPathRepository<UiCredentialStoreHost>
    {
        public List<string> SavedSecrets { get; } = new List<string>();

        public override UiCredentialStoreHost Insert(UiCredentialStoreHost entity)
        {
            SavedSecrets.Add(entity.Secret);
            return base.Insert(entity);
        }
    }

    private sealed class PluginStore : ISecureStore
    {
        private readonly string _identifier;

        public PluginStore(string identifier) => _identifier = identifier;

        public Dictionary<string, string> Settings { get; private set; }

        public void Initialize(Dictionary<string, string> hostSettings) => Settings = hostSettings;

        public IEnumerable<ConfigurationEntry> GetConfiguration() => Enumerable.Empty<ConfigurationEntry>();

        public SecureStoreInfo GetStoreInfo() => new SecureStoreInfo { Identifier = _identifier };

        public Task ValidateContextAsync(string context) => Task.CompletedTask;

        public Task<string> GetValueAsync(string context, string key) => throw new NotSupportedException();

        public Task<Credential> GetCredentialsAsync(string context, string key) => throw new NotSupportedException();

        public Task<string> CreateValueAsync(string context, string key, string value) => throw new NotSupportedException();

        public Task<string> CreateCredentialsAsync(string context, string key, Credential value) => throw new NotSupportedException();

        public Task<string> UpdateValueAsync(string context, string key, string oldAugumentedKey, string value) => throw new NotSupportedException();

        public Task<string> UpdateCredentialsAsync(string context, string key, string oldAugumentedKey, Credential value) => throw new NotSupportedException();

        public Task RemoveValueAsync(string context, string key) => throw new NotSupportedException();
    }
}
