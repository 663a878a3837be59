using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Enterprise.Tests.P091;
using Enterprise.Tests.P112;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using UiPath.Scheduler.Core.Transactions;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Security.DataProtection;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.Connectors.ConnectorContract;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Converters;
using UiPath.TestManagementHub.Connectors.ConnectorContract.DTOs;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Enums;
using UiPath.TestManagementHub.Connectors.ConnectorContract.ServiceInterfaces;
using UiPath.TestManagementHub.Jira.Connector;
using UiPath.TestManagementHub.Jira.Connector.Converters;
using UiPath.TestManagementHub.Jira.Connector.Domain;
using UiPath.TestManagementHub.Jira.Connector.Extensions;
using UiPath.TestManagementHub.Jira.Connector.Payloads.Commands;
using UiPath.TestManagementHub.Jira.Connector.Payloads.DTOs;
using UiPath.TestManagementHub.Jira.Connector.Payloads.Enums;
using UiPath.TestManagementHub.Jira.Connector.Persistence;
using UiPath.TestManagementHub.Jira.Connector.Services;
using UiPath.TestManagementHub.Jira.Connector.Services.Impl;
using UiPath.TestManagementHub.Jira.Connector.Validators;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Service;
using Xunit;

namespace Enterprise.Tests.P334;

public sealed class JiraConnectorTests : IAsyncDisposable
{
    private const string FastGuid = "(dbo.FastGuidSeq(NEWID(), NEXT VALUE FOR _Sequence_Name_))";
    private const string SqliteGuid = "(hex(randomblob(4)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(6)))";

    private readonly SqliteConnection _connection = new("DataSource=:memory:");
    private readonly ServiceProvider _provider;
    private readonly List<Guid> _defectConnections = new();
    private readonly Fake<IConnectorCapabilityService> _capabilities;
    private readonly Guid _tenantId = Guid.NewGuid();
    private readonly IDisposable _tenant;

    public JiraConnectorTests()
    {
        _connection.Open();
        var services = TmhTestServices.Create(mc => mc.AddMaps(typeof(JiraConnectorBase).Assembly));
        services.AddScoped(s => new JiraConnectorDbContext(s.GetRequiredService<IContextPropertiesProvider>(), new DbContextOptionsBuilder().UseSqlite(_connection).Options));
        services.AddScoped<IUnitOfWorkProvider, ContextUnitsOfWork>();
        services.AddSingleton<IDataProtectionService, ReversingProtection>();
        services.AddScoped<IJiraConnectionService, JiraConnectionService>();
        services.AddScoped<IJiraConnectionSecretService, JiraConnectionSecretService>();
        (var capabilities, _capabilities) = Fake<IConnectorCapabilityService>.Create((method, _) => method == "CheckConnectionCapabilityAsync"
            ? Task.FromResult(true)
            : Task.FromResult<IEnumerable<Guid>>(_defectConnections.ToList()));
        services.AddSingleton<IServiceProxy<IConnectorCapabilityService>>(new ServiceProxy<IConnectorCapabilityService>(capabilities));
        _provider = services.BuildServiceProvider();
        _tenant = _provider.GetRequiredService<IOperationContextAccessor>().SetScoped(c => c.WithTenant(_tenantId, "acme"));

        using var scope = _provider.CreateScope();
        var db = scope.ServiceProvider.GetRequiredService<JiraConnectorDbContext>();
        db.Database.ExecuteSqlRaw(db.Database.GenerateCreateScript().Replace(FastGuid, SqliteGuid));
    }

    private async Task<JiraConnectionEntity> AddConnectionAsync(EncryptionType encryption = EncryptionType.Key, string password = "terces")
    {
        using var scope = _provider.CreateScope();
        var db = scope.ServiceProvider.GetRequiredService<JiraConnectorDbContext>();
        var entity = new JiraConnectionEntity
        {
            Id = Guid.NewGuid(), ServerUrl = "http://127.0.0.1:1", WebUrl = "", Username = "ann", Password = password, ProjectKey = "SHOP", TmProjectId = Guid.NewGuid(),
            Token = Guid.NewGuid().ToString(), DefectType = "Bug", EncryptionType = encryption, TenantId = _tenantId, CloudApiToken = "", Type = "Jira",
        };
        db.Connections.Add(entity);
        await db.SaveChangesAsync();
        return entity;
    }

    private T Read<T>(Func<JiraConnectorDbContext, T> query)
    {
        using var scope = _provider.CreateScope();
        return query(scope.ServiceProvider.GetRequiredService<JiraConnectorDbContext>());
    }

    [Fact]
    public void A_jira_connector_syncs_requirements_and_defects_and_offers_its_fields_in_display_order()
    {
        var connector = new TestJiraConnector();

        Assert.Equal(new[] { "serverUrl", "username" }, connector.GetDefaultConfiguration().Select(f => f.Key));
        var capabilities = connector.GetDefaultCapabilities();
        Assert.Equal((true, true, false), (capabilities.SyncRequirements, capabilities.SyncDefects, capabilities.SyncTestCases));
    }

    [Fact]
    public async Task Defect_connections_of_a_project_are_those_the_capability_service_names()
    {
        var first = await AddConnectionAsync();
        await AddConnectionAsync();
        using var scope = _provider.CreateScope();
        var service = scope.ServiceProvider.GetRequiredService<IJiraConnectionService>();

        Assert.Empty(await service.GetDefectConnectionsByProjectIdAsync("Jira", first.TmProjectId));
        _defectConnections.Add(first.Id);
        var connections = (await service.GetDefectConnectionsByProjectIdAsync("Jira", first.TmProjectId)).ToList();

        Assert.Equal(new[] { first.Id }, connections.Select(c => c.Id));
        Assert.Equal((CapabilityType.Defect, first.TmProjectId, "Jira"), ((CapabilityType)_capabilities.Calls[^1].Args[0], (Guid)_capabilities.Calls[^1].Args[1], (string)_capabilities.Calls[^1].Args[2]));
    }

    [Fact]
    public async Task Requirement_capability_is_asked_for_the_connection_of_a_known_token_only()
    {
        var connection = await AddConnectionAsync();
        using var scope = _provider.CreateScope();
        var service = scope.ServiceProvider.GetRequiredService<IJiraConnectionService>();

        Assert.False(await service.CheckRequirementCapabilityByTokenAsync("unknown"));
        Assert.Empty(_capabilities.Calls);
        Assert.True(await service.CheckRequirementCapabilityByTokenAsync(connection.Token));
        Assert.Equal((connection.Id, CapabilityType.Requirement), ((Guid)_capabilities.Calls[0].Args[0], (CapabilityType)_capabilities.Calls[0].Args[1]));
    }

    [Fact]
    public async Task Legacy_passwords_are_listed_and_a_password_update_saves_the_new_scheme()
    {
        var legacy = await AddConnectionAsync(EncryptionType.Legacy, "old");
        await AddConnectionAsync();
        using var scope = _provider.CreateScope();
        var service = scope.ServiceProvider.GetRequiredService<IJiraConnectionService>();

        Assert.Equal(new[] { legacy.Id }, (await service.GetAllConfigurationsWithDefaultEncryptionAsync()).Select(c => c.Id));
        var updated = await service.UpdatePasswordAsync(new UpdatePassword { Id = legacy.Id, Password = "new", EncryptionType = EncryptionType.Key });

        Assert.Equal("new", updated.Password);
        Assert.Equal(("new", EncryptionType.Key), Read(db => db.Connections.Where(c => c.Id == legacy.Id).Select(c => new { c.Password, c.EncryptionType }).AsEnumerable().Select(c => (c.Password, c.EncryptionType)).Single()));
        Assert.Null(await service.UpdatePasswordAsync(new UpdatePassword { Id = Guid.NewGuid(), Password = "x", EncryptionType = EncryptionType.Key }));
    }

    [Fact]
    public async Task A_connection_secret_is_stored_protected_read_back_plain_and_updated_in_place()
    {
        var connection = await AddConnectionAsync();
        var user = Guid.NewGuid();
        using var scope = _provider.CreateScope();
        var service = scope.ServiceProvider.GetRequiredService<IJiraConnectionSecretService>();

        await Assert.ThrowsAsync<CustomNotFoundException>(() => service.GetAsync(connection.Id, user));
        var validTill = DateTime.UtcNow.AddHours(1);
        await service.CreateOrUpdateAsync(new CreateOrUpdateJiraConnectionSecret { ConnectionId = connection.Id, TMUserId = user, Secret = "abc", ValidTill = validTill });
        await service.CreateOrUpdateAsync(new CreateOrUpdateJiraConnectionSecret { ConnectionId = connection.Id, TMUserId = user, Secret = "xyz", ValidTill = validTill });

        var secret = await service.GetAsync(connection.Id, user);
        Assert.Equal("xyz", secret.Secret);
        Assert.Equal(new[] { "zyx" }, Read(db => db.ConnectionSecrets.Select(s => s.Secret).ToList()));
        Assert.True(secret.IsValid());
        Assert.False(new JiraConnectionSecretDto { ValidTill = DateTime.UtcNow.AddMinutes(4) }.IsValid());
    }

    [Fact]
    public async Task Migration_moves_legacy_passwords_to_the_key_scheme_and_skips_one_that_cannot_be_read()
    {
        var good = await AddConnectionAsync(EncryptionType.Legacy, "legacy:pw");
        var bad = await AddConnectionAsync(EncryptionType.Legacy, "garbage");
        using var scope = _provider.CreateScope();
        var migration = new MigrationBackgroundService(NullLogger<MigrationBackgroundService>.Instance,
            scope.ServiceProvider.GetRequiredService<IJiraConnectionService>(), scope.ServiceProvider.GetRequiredService<IDataProtectionService>());

        await migration.StartAsync(default);
        await migration.ExecuteTask;

        var rows = Read(db => db.Connections.ToList().ToDictionary(c => c.Id, c => (c.Password, c.EncryptionType)));
        Assert.Equal(("wp", EncryptionType.Key), rows[good.Id]);
        Assert.Equal(("garbage", EncryptionType.Legacy), rows[bad.Id]);
    }

    [Fact]
    public void Defect_description_is_written_in_wiki_markup_with_each_section_on_its_own_line()
    {
        var converter = new DescriptionToAtlassianTextFormattingConverter();
        var parse = typeof(DescriptionToAtlassianTextFormattingConverter).GetMethod("ParseDetailLinksParts", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);

        Assert.Equal("See [Orchestrator|http://o/1]" + Environment.NewLine, parse.Invoke(converter, new object[] { "See ", "Orchestrator", "http://o/1" }));
    }

    [Theory]
    [InlineData("Jira", "Password")]
    [InlineData("JiraCloudBasicAuth", "CloudApiToken")]
    [InlineData("JiraCloudOAuth", "WebUrl")]
    public void Each_jira_type_asks_for_its_own_credential(string type, string missing)
    {
        var configuration = new CreateOrUpdateJiraConfiguration
        {
            Type = type, ConnectionId = Guid.NewGuid(), ServerUrl = "http://127.0.0.1:1", Username = "ann", DefectType = "Bug", ProjectKey = "SHOP",
        };

        var errors = new JiraConfigurationValidator().Validate(configuration).Errors.Select(e => e.PropertyName);

        Assert.Equal(new[] { missing }, errors);
        Assert.Contains("Type", new JiraConfigurationValidator().Validate(new CreateOrUpdateJiraConfiguration { Type = "Other", ConnectionId = Guid.NewGuid(), DefectType = "Bug", ProjectKey = "SHOP" }).Errors.Select(e => e.PropertyName));
    }

    public async ValueTask DisposeAsync()
    {
        _tenant.Dispose();
        await _provider.DisposeAsync();
        _connection.Dispose();
    }

    private sealed class TestJiraConnector : JiraConnectorBase
    {
        public override string Name => "Jira";
        public override string Description => "";
        public override ConnectorType ConnectorType => ConnectorType.Jira;

        public override IReadOnlyDictionary<string, FormFieldDto> GetFormFields() => new Dictionary<string, FormFieldDto>
        {
            ["username"] = new FormFieldDto("username", "User", false, true, true, true, string.Empty).SetDisplayOrder(2),
            ["serverUrl"] = new FormFieldDto("serverUrl", "Server", true, true, true, true, string.Empty).SetDisplayOrder(0),
        };
    }

    private sealed class ContextUnitsOfWork(JiraConnectorDbContext context) : IUnitOfWorkProvider
    {
        public IUnitOfWork Current => null;
        public IUnitOfWork Create(IUnitOfWorkOptions options = null) => new NoOpUnitOfWork(context);
        public IUnitOfWork Create(UiPath.Scheduler.Core.Transactions.TransactionOption transactionOption) => Create();
    }

    /// <summary>
    /// Protects by reversing; a legacy value reads as what follows "legacy:", anything else fails.
    /// </summary>
    private sealed class ReversingProtection : IDataProtectionService
    {
        public Task<string> ProtectAsync(string plainText) => Task.FromResult(new string(plainText.Reverse().ToArray()));
        public Task<string> UnprotectAsync(string protectedString) => Task.FromResult(new string(protectedString.Reverse().ToArray()));
        public Task<string> UnprotectLegacyAsync(string purpose, string protectedString, bool useLegacyEncryption) =>
            protectedString.StartsWith("legacy:") ? Task.FromResult(protectedString[7..]) : throw new InvalidOperationException("unreadable");
    }
}
