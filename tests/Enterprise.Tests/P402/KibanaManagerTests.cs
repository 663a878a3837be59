using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using Abp.Authorization;
using Abp.Configuration;
using Abp.Dependency;
using Abp.Runtime.Session;
using Enterprise.Tests.P248;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using UiPath.Orchestrator.Configuration;
using UiPath.Orchestrator.Core.DataProtection;
using UiPath.Orchestrator.Core.FeatureFlags;
using UiPath.Orchestrator.Core.Model.Authentication;
using UiPath.Orchestrator.Core.Model.MultiTenancy;
using UiPath.Orchestrator.Core.Services.Features;
using UiPath.Orchestrator.Logs.Elasticsearch;
using Xunit;

namespace Enterprise.Tests.P402;

/// <summary>
/// The dashboard manager against a dashboard server played by a listener on 127.0.0.1, reading its
/// key identifier, permissions and feature through the program's setting manager, permission checker
/// and feature checker, for user 1 of a tenant of its own.
/// </summary>
[Collection(ProgramHost.Collection)]
public class KibanaManagerTests : IDisposable
{
    private const string Feature = "Features.KibanaIntegration.Enabled";
    private readonly HttpListener _listener;
    private readonly ConcurrentQueue<(string Method, string Path, string Authorization, string Xsrf, string Body)> _requests = new();
    private readonly Dictionary<string, string> _appSettings = new()
    {
        ["Logs.Elasticsearch.SharedIndex"] = "robotlogs",
        ["Logs.Kibana.Uri"] = "placeholder",
        ["IDP.Authority"] = "https://id.example.test/identity",
    };
    private readonly string _baseUri;
    private int? _tenantId;
    private DataProtector _protector;

    public KibanaManagerTests()
    {
        _listener = LoopbackPort.Http(out var url);
        _baseUri = url + "kibana/";
        _ = ServeAsync();
    }

    public void Dispose() => _listener.Close();

    private async Task ServeAsync()
    {
        while (_listener.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = await _listener.GetContextAsync();
            }
            catch (Exception)
            {
                return;
            }

            using var reader = new StreamReader(context.Request.InputStream);
            var path = context.Request.Url.PathAndQuery;
            _requests.Enqueue((context.Request.HttpMethod, path, context.Request.Headers["Authorization"], context.Request.Headers["kbn-xsrf"], await reader.ReadToEndAsync()));
            context.Response.StatusCode = path.EndsWith("/ui-missing") ? 404 : 200;
            context.Response.Close();
        }
    }

    private async Task<KibanaManager> ManagerAsync(string kibanaUri = null)
    {
        _tenantId ??= (await ODataAndFeaturesProgramTests.TenantAsync()).TenantId;
        var settings = new ElasticLoggingSettings("es:9200")
        {
            KibanaUrl = new Uri(kibanaUri ?? _baseUri),
            Username = "kibana",
            Password = "secret",
        };
        var settingsProvider = new ConfigurationSettingsProvider(new ConfigurationBuilder()
            .AddInMemoryCollection(_appSettings.ToDictionary(pair => "appSettings:" + pair.Key, pair => pair.Value))
            .AddInMemoryCollection(new Dictionary<string, string> { ["secureAppSettings:EncryptionKey"] = Convert.ToBase64String(new byte[32]) })
            .Build());
        return new KibanaManager(
            settings,
            IocManager.Instance.Resolve<IPermissionChecker>(),
            _protector = new DataProtector(new DataProtectionService(settingsProvider)),
            IocManager.Instance.Resolve<ISettingManager>(),
            IocManager.Instance.Resolve<IUiFeatureChecker>(),
            settingsProvider);
    }

    /// <summary>
    /// The session of user 1 of the test's tenant, as a request of that user has it.
    /// </summary>
    private IDisposable SignedIn() => IocManager.Instance.Resolve<IAbpSession>().Use(_tenantId, 1);

    private Task SetFeatureAsync(bool on) => IocManager.Instance.Resolve<IUiFeatureValueStore>().SetTenantFeatureValueAsync(_tenantId.Value, Feature, on.ToString());

    [Fact]
    public async Task CreateSpace_AddsTheTenantsSpaceAndImportsItsDashboards()
    {
        using var manager = await ManagerAsync();

        var result = await manager.CreateSpaceAsync("acme", new Dictionary<string, object> { ["name"] = "Acme", ["color"] = "#00FF00" });

        Assert.Null(result);
        var requests = _requests.ToArray();
        Assert.Equal(2, requests.Length);
        Assert.Equal(("POST", "/api/spaces/space"), (requests[0].Method, requests[0].Path));
        Assert.Equal("Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes("kibana:secret")), requests[0].Authorization);
        Assert.Equal("True", requests[0].Xsrf);
        var space = JsonConvert.DeserializeObject<Dictionary<string, object>>(requests[0].Body);
        Assert.Equal(("ui-acme", "Acme", "#00FF00"), ((string)space["id"], (string)space["name"], (string)space["color"]));
        Assert.Contains("dev_tools", space["disabledFeatures"].ToString());
        Assert.Equal(("POST", "/s/ui-acme/api/saved_objects/_import?overwrite=true"), (requests[1].Method, requests[1].Path));
        Assert.Contains("filename=dashboards.ndjson", requests[1].Body);
        Assert.Contains("{\"type\":\"index-pattern\",\"id\":\"ui-acme-logs\",\"attributes\":{\"title\":\"robotlogs*\"", requests[1].Body);
    }

    [Fact]
    public async Task CreateSpace_NamesWhatIsMissing_AndSendsNothing()
    {
        using (var manager = await ManagerAsync())
        {
            Assert.Equal("name", await manager.CreateSpaceAsync("acme", new Dictionary<string, object>()));
        }

        _appSettings.Remove("Logs.Elasticsearch.SharedIndex");
        using (var manager = await ManagerAsync())
        {
            Assert.Equal("_sharedIndexSetting", await manager.CreateSpaceAsync("acme", new Dictionary<string, object> { ["name"] = "Acme" }));
        }

        Assert.Empty(_requests);
    }

    [Fact]
    public async Task SingleSignOn_HandsAProtectedHintThatDecodesIntoTheUsersGroup()
    {
        using var manager = await ManagerAsync();
        await PermissionsProgramTests.GrantAsync(_tenantId, 1, "KibanaDashboards.View");
        var user = new UiUser { Key = Guid.Parse("11111111-2222-3333-4444-555555555555"), Name = "Ana", Surname = "Lee", EmailAddress = "ana@acme.test" };

        Uri uri;
        using (SignedIn())
        {
            uri = await manager.InitiateSingleSignOnAsync(user, new UiTenant { Key = "acme" });
        }

        var query = HttpUtility.ParseQueryString(uri.Query);
        var claims = await manager.DecodeUserDataAsync(query["login_hint"]);

        Assert.Equal("/kibana/api/security/v1/oidc", uri.AbsolutePath);
        Assert.Equal("https://id.example.test/identity", query["iss"]);
        Assert.Equal(("GET", "/api/spaces/space/ui-acme"), (_requests.Single().Method, _requests.Single().Path));
        Assert.Equal("ana@acme.test", claims["email"]);
        Assert.Equal("Ana Lee", claims["fullName"]);
        Assert.Equal("u-11111111-2222-3333-4444-555555555555", claims["sub"]);
        Assert.Equal("es|robotlogs|acme|viewer", claims["group"]);
    }

    [Fact]
    public async Task SingleSignOn_NeedsAPermissionAndAnExistingSpace()
    {
        using var manager = await ManagerAsync();
        var user = new UiUser { Key = Guid.NewGuid() };
        using var session = SignedIn();

        Assert.Null(await manager.InitiateSingleSignOnAsync(user, new UiTenant { Key = "acme" }));
        Assert.Empty(_requests);

        await PermissionsProgramTests.GrantAsync(_tenantId, 1, "KibanaDashboards.Edit");
        Assert.Null(await manager.InitiateSingleSignOnAsync(user, new UiTenant { Key = "missing" }));
        Assert.NotNull(await manager.InitiateSingleSignOnAsync(user, new UiTenant { Key = "acme" }));
    }

    [Fact]
    public async Task DecodeUserData_RefusesAHintOlderThanNinetySecondsOrUnreadable()
    {
        using var manager = await ManagerAsync();
        var old = JsonConvert.SerializeObject(new { TenantKey = "acme", Iat = DateTime.Now.AddSeconds(-91).Ticks });

        var expired = await Assert.ThrowsAsync<UnauthorizedAccessException>(async () => await manager.DecodeUserDataAsync(await _protector.ProtectAsync(old, null)));
        Assert.IsType<TimeoutException>(expired.InnerException);
        await Assert.ThrowsAsync<UnauthorizedAccessException>(async () => await manager.DecodeUserDataAsync(await _protector.ProtectAsync("not json", null)));
    }

    [Fact]
    public async Task ValidRedirect_TakesOnlyTheDashboardServersSchemeHostAndPort()
    {
        using var manager = await ManagerAsync("https://kibana.example.test:5601/base/");

        Assert.True(manager.ValidRedirect("https://KIBANA.example.test:5601/app/home"));
        Assert.False(manager.ValidRedirect("https://kibana.example.test/app/home"));
        Assert.False(manager.ValidRedirect("http://kibana.example.test:5601/app/home"));
        await Task.CompletedTask;
    }

    [Fact]
    public async Task Integration_IsOnWithADashboardAddressAndTheFeature()
    {
        using (var manager = await ManagerAsync())
        {
            using var session = SignedIn();
            await SetFeatureAsync(true);
            Assert.True(await manager.KibanaIntegrationEnabledAsync());
            await SetFeatureAsync(false);
            Assert.False(await manager.KibanaIntegrationEnabledAsync());
        }

        await SetFeatureAsync(true);
        _appSettings.Remove("Logs.Kibana.Uri");
        using (var manager = await ManagerAsync())
        {
            Assert.False(await manager.KibanaIntegrationEnabledAsync());
        }
    }
}
