using System;
using System.Collections.Generic;
using System.Data;
using System.IO.Abstractions.TestingHelpers;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using AutoMapper;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Options;
using Newtonsoft.Json.Linq;
using UiPath.TestManager.Provisioner.Cli;
using UiPath.TestManager.Provisioner.Cli.DTOs;
using UiPath.TestManager.Provisioner.Cli.Migrations;
using UiPath.TestManager.Provisioner.Cli.Parameters;
using UiPath.TestManager.Provisioner.Cli.Services;
using UiPath.TestManager.Provisioner.Cli.Services.Interfaces;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Security.DataProtection;
using Xunit;
using CliExtensions = UiPath.TestManager.Provisioner.Cli.Extensions.ServiceCollectionExtensions;

namespace Enterprise.Tests.P217;

public class ProvisionerServicesTests
{
    private const string AppSettingsPath = "/tm/appsettings.json";

    private readonly MockFileSystem _fileSystem = new();
    private readonly AppSettingsService _appSettingsService;

    public ProvisionerServicesTests()
    {
        _appSettingsService = new AppSettingsService(_fileSystem);
        _fileSystem.AddFile(AppSettingsPath, new MockFileData("""
            {
              "Basic": { "FrontendUrl": "https://tm.test" },
              "Database": { "ConnectionStrings": { "testmanagementhub": "Server=db;Database=tm" } },
              "UiPath.TestManagementHub.IdentityServer": { "Authority": "https://old-id.test", "Tenants": [ "2f1c1f2e-8a3b-4c8d-9f00-5b1d6c7e8a90" ] },
              "Storage": { "BucketName": "attachments" }
            }
            """));
    }

    private TestManagerMigrationRunner MigrationRunner() => new(_fileSystem,
        new DefaultDataProtector(NullLogger<DefaultDataProtector>.Instance, new ConfigFileKeyProvider(Options.Create(new SecurityConfiguration()))),
        new TaskCaptureService());

    private static IdentityServerApi IdentityServerApi()
    {
        var services = new ServiceCollection().AddHttpClient();
        CliExtensions.AddAutoMapper(services);
        var provider = services.BuildServiceProvider();
        return new IdentityServerApi(provider.GetRequiredService<IHttpClientFactory>(), provider.GetRequiredService<IMapper>());
    }

    [Fact]
    public async Task UpdateRunsEachSettingsMigrationOnce()
    {
        var update = new UpdateService(_fileSystem, _appSettingsService, MigrationRunner(), null);

        await update.UpdateToLatest(AppSettingsPath, new ConnectionStringParameters { TrustServerCertificate = true });

        var settings = _appSettingsService.ReadAppSettingsFromFile<AppSettings>(AppSettingsPath);
        Assert.Equal("TaskCapture", Assert.Single(settings.ThirdPartyApplications).ApplicationName);
        Assert.Equal(ApplicationSettings.StoragePath, settings.Storage.Location);
        Assert.True(_fileSystem.Directory.Exists(ApplicationSettings.StoragePath));
        Assert.Equal("attachments", settings.Storage.BucketName);
        Assert.False(string.IsNullOrEmpty(settings.Security.DataEncryptionKey));
        Assert.True(settings.TelemetrySettings.BusinessTelemetryEnabled);
        Assert.NotNull(settings.XraySettings);
        var connection = new Microsoft.Data.SqlClient.SqlConnectionStringBuilder(settings.Database.ConnectionStrings.TestManagementHub);
        Assert.True(connection.TrustServerCertificate);
        Assert.Equal(Microsoft.Data.SqlClient.SqlConnectionEncryptOption.Optional, connection.Encrypt);

        var written = _fileSystem.File.ReadAllText(AppSettingsPath);
        await update.UpdateToLatest(AppSettingsPath, new ConnectionStringParameters());
        Assert.Equal(written, _fileSystem.File.ReadAllText(AppSettingsPath));
        await Assert.ThrowsAsync<ErrorCodeException>(() => update.UpdateToLatest("/tm/missing.json", new ConnectionStringParameters()));
    }

    [Fact]
    public async Task InstallRegistersTheIdentityClientsAndPointsTheSettingsAtTheServers()
    {
        using var identityServer = new FakeIdentityServer();
        var install = new InstallService(new InitialConfigurationMigration(IdentityServerApi(), _fileSystem), _fileSystem, MigrationRunner(), _appSettingsService);
        var configuration = new ConfigurationData
        {
            IdentityUrl = identityServer.Url, IdentityInstallationToken = "install-token",
            OrchestratorUrl = "https://orchestrator.test", TestManagerUrl = "https://tm.test/"
        };

        await install.Install(configuration, AppSettingsPath);

        var settings = _appSettingsService.ReadAppSettingsFromFile<AppSettings>(AppSettingsPath);
        Assert.Equal(identityServer.Url, settings.IdentityServer.Authority);
        Assert.Equal("https://orchestrator.test", settings.Orchestrator.Url);
        Assert.Equal(AuthenticationMethod.Active, settings.Orchestrator.AuthenticationMethod);
        Assert.Equal("https://tm.test/", settings.Basic.FrontendUrl);
        Assert.NotNull(settings.Security.DataEncryptionKey);
        Assert.True(identityServer.ApiResources.ContainsKey("TestManager"));
        Assert.True((bool)identityServer.Clients["tmhapiclient"]["RequirePkce"]!);
        Assert.Contains("TM.TestExecutions", identityServer.Clients["2127CA87-FA6C-4200-85D2-8567FF536C8E"]["AllowedScopes"]!.Values<string>());
        Assert.All(identityServer.Authorizations, header => Assert.Equal("Bearer install-token", header));

        configuration.OrchestratorUrl = "not a url";
        var before = _fileSystem.File.ReadAllText(AppSettingsPath);
        var error = await Assert.ThrowsAsync<ErrorCodeException>(() => install.Install(configuration, AppSettingsPath));
        Assert.Equal(ErrorCodes.ARG_ERR_ORCHESTRATOR_URL_NOT_VALID, error.ErrorCode);
        Assert.Equal(before, _fileSystem.File.ReadAllText(AppSettingsPath));
    }

    [Fact]
    public async Task InteractiveClientUpdateKeepsEarlierUrlsAndThirdPartyClientsGetOnlyKnownScopes()
    {
        using var identityServer = new FakeIdentityServer();
        var api = IdentityServerApi();

        var (clientId, secret) = await api.RegisterOrUpdateInteractiveClientAsync(identityServer.Url, "token", "https://tm-a.test", "first");
        await api.RegisterOrUpdateInteractiveClientAsync(identityServer.Url, "token", "https://tm-b.test", "second");

        var client = identityServer.Clients[clientId];
        Assert.Equal(new[] { "https://tm-a.test/api/signin-oidc", "https://tm-b.test/api/signin-oidc" }, client["RedirectUris"]!.Values<string>());
        Assert.Equal(new[] { "second" }, client["ClientSecrets"]!.Values<string>());
        Assert.Equal("first", secret);

        var (thirdPartyId, name, thirdPartySecret) = await api.RegisterThirdPartyS2SClientAsync(identityServer.Url, "token",
            new List<string> { "TM.Projects.Read", "NotAScope" }, requestedClientId: "reporting");
        Assert.Equal(("reporting", "reporting"), (thirdPartyId, name));
        Assert.Equal(32, thirdPartySecret.Length);
        Assert.Equal(new[] { "TM.Projects.Read", UiPath.TestManagementHub.Common.OAuthScopes.TenantAuthorizationFullAccessScope },
            identityServer.Clients["reporting"]["AllowedScopes"]!.Values<string>());
        var again = await Assert.ThrowsAsync<ErrorCodeException>(() =>
            api.RegisterThirdPartyS2SClientAsync(identityServer.Url, "token", new List<string> { "TM.Projects" }, requestedClientId: "reporting"));
        Assert.Equal(ErrorCodes.IDENTITY_ERROR_CLIENT_ALREADY_EXIST, again.ErrorCode);
    }

    [Fact]
    public async Task FullTextSearchFallsBackToBuiltInSearchWhereTheServerLacksIt()
    {
        var database = new RecordingDatabaseService();
        var feature = new SqlFullTextSearchFeatureService(_fileSystem, _appSettingsService, database, new FileService(_fileSystem));
        _fileSystem.AddDirectory("/features");
        var parameters = new SqlFullTextSearchFeatureCommandParameters { ConnectionString = "Server=db", FeatureSettingsPath = "/features/search.json" };

        Assert.Equal(0, await feature.TryEnableWithFallbackAsync(parameters));

        Assert.Equal("Built_in", (string)JObject.Parse(_fileSystem.File.ReadAllText("/features/search.json"))["AppSettings"]!["SearchProvider"]);
        Assert.Empty(database.Enabled);

        database.HasFullTextSearch = true;
        Assert.Equal(0, await feature.TryEnableWithFallbackAsync(new SqlFullTextSearchFeatureCommandParameters { AppSettingsPath = AppSettingsPath }));
        Assert.Equal(new[] { "Server=db;Database=tm;Encrypt=False" }, database.Enabled, StringComparer.OrdinalIgnoreCase);
        Assert.Equal(SearchProvider.Sql, _appSettingsService.GetSearchProvider(AppSettingsPath));

        var error = await Assert.ThrowsAsync<ErrorCodeException>(() => feature.TryEnableWithFallbackAsync(new SqlFullTextSearchFeatureCommandParameters { ConnectionString = "Server=db" }));
        Assert.Equal(ErrorCodes.ARG_ERR_APP_SETTINGS_AND_FEATURE_SETTINGS_PATH_NOT_FOUND, error.ErrorCode);
    }

    [Fact]
    public void FeatureSettingsFileNameAloneIsTakenFromTheCurrentFolder()
    {
        _fileSystem.Directory.SetCurrentDirectory("/tm");

        new SqlFullTextSearchFeatureCommandParameters { ConnectionString = "Server=db", FeatureSettingsPath = "search.json" }.Validate(_fileSystem);
    }

    [Fact]
    public void StorageMoveRewritesOnlyLocationsOutsideTheDestination()
    {
        var rows = new DataTable();
        rows.Columns.Add("Id");
        rows.Columns.Add("Location");
        rows.Rows.Add("a'1", """{"bucket":{"name":"old-bucket"},"contentPrefix":{"levels":["tenant","it's"]},"key":"k1"}""");
        rows.Rows.Add("b2", """{"bucket":{"name":"NEW-bucket"},"contentPrefix":{"levels":["UiPathTestManager","old-bucket"]},"key":"k2"}""");

        var queries = new DatabaseService(null, _fileSystem).GenerateQueries(rows, "new-bucket", "tmatt", "Attachments");

        var query = Assert.Single(queries);
        Assert.Contains("UPDATE [tmatt].[Attachments]", query);
        Assert.Contains("WHERE [Id] = 'a''1'", query);
        Assert.Contains("\"levels\":[\"UiPathTestManager\",\"old-bucket\",\"tenant\",\"it''s\"]", query);
        Assert.Contains("\"bucket\":{\"name\":\"new-bucket\"}", query);
    }

    [Fact]
    public void SettingsLookupsReportMissingValuesWithTheirCodes()
    {
        Assert.Equal("/tm/appsettings.protected.json", _appSettingsService.GetAppSettingsProtectedPath(AppSettingsPath));
        Assert.Equal(Guid.Parse("2f1c1f2e-8a3b-4c8d-9f00-5b1d6c7e8a90"), _appSettingsService.GetTenantId(AppSettingsPath));
        Assert.Null(_appSettingsService.GetTenantId(null));
        Assert.Equal("attachments", _appSettingsService.GetStorageBucketFromAppSettings(AppSettingsPath));

        _fileSystem.AddFile("/tm/empty.json", new MockFileData("{}"));
        Assert.Equal(ErrorCodes.ARG_ERR_APP_SETTINGS_CONN_STRING_NOT_FOUND,
            Assert.Throws<ErrorCodeException>(() => _appSettingsService.GetConnectionString("/tm/empty.json")).ErrorCode);
        Assert.Equal(ErrorCodes.ARG_ERR_APP_SETTINGS_BUCKET_NOT_FOUND,
            Assert.Throws<ErrorCodeException>(() => _appSettingsService.GetStorageBucketFromAppSettings("/tm/empty.json")).ErrorCode);
        _fileSystem.AddFile("/tm/broken.json", new MockFileData("{ not json"));
        Assert.Equal(ErrorCodes.ARG_ERR_APP_SETTINGS_PATH_NOT_READABLE,
            Assert.Throws<ErrorCodeException>(() => _appSettingsService.ReadAppSettingsFromFile<AppSettings>("/tm/broken.json")).ErrorCode);
    }

    [Fact]
    public void EveryErrorCodeHasItsText() =>
        Assert.All(Enum.GetValues<ErrorCodes>(), code => Assert.NotEqual(code.ToString(), new ErrorCodeException(code).Message));

    private sealed class RecordingDatabaseService : IDatabaseService
    {
        public bool HasFullTextSearch { get; set; }

        public List<string> Enabled { get; } = new();

        public void EnableFullTextSearch(string connectionString) => Enabled.Add(connectionString);

        public void DisableFullTextSearch(string connectionString) => throw new NotSupportedException();

        public Task<bool> HasSupportForFullTextSearchAsync(string connectionString) => Task.FromResult(HasFullTextSearch);

        public void Update(string connectionString, Guid? tenantId, long? version) => throw new NotSupportedException();

        public void Rollback(string connectionString, long version) => throw new NotSupportedException();

        public long GetLastMigration(string connectionString) => throw new NotSupportedException();

        public void UpdateStorageLocation(string connectionString, string bucket, bool forceApply) => throw new NotSupportedException();
    }
}
