using System;
using System.Collections.Generic;
using System.Security.Claims;
using System.Threading;
using System.Threading.Tasks;
using Enterprise.Tests.P091;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Database;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Common.Security.DataProtection;
using UiPath.TestManagementHub.Notification.Abstractions.Commands;
using UiPath.TestManagementHub.Platform.Abstractions.DTOs.Identity;
using UiPath.TestManagementHub.Platform.Abstractions.Services;
using UiPath.TestManagementHub.SimpleServiceBus;
using UiPath.TestManagementHub.UserManagement;
using UiPath.TestManagementHub.UserManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.UserManagement.Abstractions.Events;
using UiPath.TestManagementHub.UserManagement.Persistence;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Service;
using UiPath.TestManagementHub.WebApiCommon.SqlServer;

namespace Enterprise.Tests.P213;

/// <summary>
/// The user management module as the web program joins it (its setup's registrations, mapping
/// profiles and DbContext), over SQLite in memory, with recording stand-ins for the platform services.
/// </summary>
internal sealed class UserManagementHost : IDisposable
{
    private const string FastGuid = "(dbo.FastGuidSeq(NEWID(), NEXT VALUE FOR _Sequence_Name_))";
    private const string SqliteGuid = "(upper(hex(randomblob(4)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(6))))";

    public static readonly Guid Tenant = Guid.NewGuid();
    public static readonly Guid Account = Guid.NewGuid();

    private readonly SqliteConnection _connection = new("DataSource=:memory:");

    public ServiceProvider Provider { get; }
    public Recorder Messages { get; } = new();
    public PlatformServices Platform { get; } = new();

    public UserManagementHost(params (string Key, string Value)[] settings)
    {
        _connection.Open();
        var values = new Dictionary<string, string>
        {
            ["IntegrationTestUsers:Users:0:Username"] = "tester",
            ["IntegrationTestUsers:Users:0:Password"] = "secret",
        };
        foreach (var (key, value) in settings)
        {
            values[key] = value;
        }
        var configuration = new ConfigurationBuilder().AddInMemoryCollection(values).Build();

        var services = TmhTestServices.Create(UserManagementServiceProviderSetup.AddMappingProfiles);
        UserManagementServiceProviderSetup.AddDbContext(services, new DbContextOptionsBuilder().UseSqlite(_connection).Options);
        services.AddUserManagement(configuration);
        services.AddConfig<PlatformConfiguration>(configuration)
            .AddConfig<UserConfiguration>(configuration)
            .AddConfig<IntegrationTestUsersConfiguration>(configuration)
            .AddSingleton<IOAuthService>(Platform)
            .AddSingleton<IIdentityService>(Platform)
            .AddSingleton<ILicensingService>(Platform)
            .AddSingleton<IDataProtectionService>(Platform)
            .AddSingleton<IApplicationRoutingService>(Platform)
            .AddTransient<ISqlCommandExecutor, SqlCommandExecutor<UserManagementDbContext>>();
        Provider = services.BuildServiceProvider();

        var db = Provider.GetRequiredService<UserManagementDbContext>();
        db.Database.ExecuteSqlRaw(db.Database.GenerateCreateScript().Replace(FastGuid, SqliteGuid));

        var bus = Provider.GetRequiredService<ISimpleServiceBus>();
        foreach (var handler in Provider.GetServices<ISubscriberRegistrar>())
        {
            handler.StartSubscribing();
        }
        bus.Subscribe<UserCreated>(Messages);
        bus.Subscribe<UserActivated>(Messages);
        bus.Subscribe<SendEmailCommand>(Messages);
    }

    public T Get<T>() => Provider.GetRequiredService<T>();

    /// <summary>
    /// The operation context of a request of the tenant (and of a signed-in user, when given).
    /// </summary>
    public IDisposable Request(UserContext user = null) =>
        Get<IOperationContextAccessor>().SetScoped(c => c.WithAccount(Account, "acme").WithTenant(Tenant, "acme").WithUserContext(user));

    public static ClaimsPrincipal Principal(Guid subject, string userName, string lastName = "Lovelace") =>
        new(new ClaimsIdentity(new[]
        {
            new Claim(ClaimTypes.NameIdentifier, subject.ToString()),
            new Claim("preferred_username", userName),
            new Claim(ClaimTypes.GivenName, "Ada"),
            new Claim(ClaimTypes.Surname, lastName),
            new Claim(ClaimTypes.Email, userName + "@example.com"),
            new Claim("iss", "https://identity.local"),
        }, "oidc"));

    public void Dispose()
    {
        Provider.Dispose();
        _connection.Dispose();
    }

    internal sealed class Recorder : IHandle<UserCreated>, IHandle<UserActivated>, ICommandHandler<SendEmailCommand>
    {
        public List<object> Received { get; } = new();

        public Task Handle(UserCreated message) => Record(message);
        public Task Handle(UserActivated message) => Record(message);
        public Task Handle(SendEmailCommand message) => Record(message);

        private Task Record(object message)
        {
            Received.Add(message);
            return Task.CompletedTask;
        }
    }

    /// <summary>
    /// The platform as the module sees it: password grants, administrators, licensed sessions,
    /// data protection ("p:" before the text) and the front end's address.
    /// </summary>
    internal sealed class PlatformServices : IOAuthService, IIdentityService, ILicensingService, IDataProtectionService, IApplicationRoutingService
    {
        public List<PasswordGrantRequest> Grants { get; } = new();
        public HashSet<Guid> Administrators { get; } = new();
        public List<Guid> EndedSessions { get; } = new();

        public Task<AccessTokenResponseDto> RefreshTokenAsync(Guid sessionId, CancellationToken cancellationToken = default) => throw new NotSupportedException();

        public Task<AccessTokenResponseDto> AuthenticateWithPasswordGrantAsync(PasswordGrantRequest request, CancellationToken cancellationToken = default)
        {
            Grants.Add(request);
            return Task.FromResult(request.Password == "secret" ? new AccessTokenResponseDto { AccessToken = "token-of-" + request.UserName, ExpiresIn = 3600 } : null);
        }

        public ValueTask<DirectoryUserDto> ResolveUserAsync(Guid accountId, Guid userId) => throw new NotSupportedException();
        public ValueTask<bool> IsInAdminstratorsAsync(Guid accountId, Guid userId) => ValueTask.FromResult(accountId == Account && Administrators.Contains(userId));

        public Task<bool> StartUserSessionAsync(Guid sessionId) => Task.FromResult(true);
        public Task EndUserSessionAsync(Guid sessionId)
        {
            EndedSessions.Add(sessionId);
            return Task.CompletedTask;
        }

        public Task<string> ProtectAsync(string plainText) => Task.FromResult(plainText == null ? null : "p:" + plainText);
        public Task<string> UnprotectAsync(string protectedString) => Task.FromResult(protectedString?.Substring(2));
        public Task<string> UnprotectLegacyAsync(string purpose, string protectedString, bool useLegacyEncryption) => throw new NotSupportedException();

        public string GetPathBase() => "";
        public string GetBackendAbsoluteUrl(string relativeUrl = null) => "https://tm.local/api" + relativeUrl;
        public string GetFrontendAbsoluteUrl(string relativeUrl = null) => "https://tm.local" + relativeUrl;
        public Uri GetValidRedirectUri(string url) => new(url);
    }
}
