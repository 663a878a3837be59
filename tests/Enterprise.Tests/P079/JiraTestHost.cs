using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using AutoMapper;
using Enterprise.Tests.P036;
using Enterprise.Tests.P091;
using Enterprise.Tests.P112;
using Microsoft.AspNetCore.Http;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.Transactions;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Database;
using UiPath.TestManagementHub.Common.DTOs;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Common.Security.DataProtection;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Authorization;
using UiPath.TestManagementHub.Connectors.ConnectorContract.DTOs;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Plugin;
using UiPath.TestManagementHub.Connectors.ConnectorContract.ServiceInterfaces;
using UiPath.TestManagementHub.Jira.Connector.BackgroundTasks;
using UiPath.TestManagementHub.Jira.Connector.Domain;
using UiPath.TestManagementHub.Jira.Connector.Persistence;
using UiPath.TestManagementHub.SimpleServiceBus;
using UiPath.TestManagementHub.SimpleServiceBus.Messages;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Service;

namespace Enterprise.Tests.P079;

// Test helpers for the Jira connector plug-ins (parts 079, 099, 229): the plug-in's own initializer
// registers its services as the program's host (not in the build) would, on a SQLite database in
// memory; Jira and the OAuth server are one loopback server that every request of the plug-in's
// HTTP clients is sent to; the app's own services (capabilities, attachments, masking, task queue)
// are answered in memory.
internal sealed class JiraTestHost : IAsyncDisposable
{
    private const string FastGuid = "(dbo.FastGuidSeq(NEWID(), NEXT VALUE FOR _Sequence_Name_))";
    private const string SqliteGuid = "(hex(randomblob(4)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(6)))";

    private readonly SqliteConnection _connection = new("DataSource=:memory:");
    private readonly List<RawMessage> _messages = new();
    private readonly Builder _plugin;
    private LoopbackHttpServer _jira;

    public JiraTestHost(IPluginInitializer plugin)
    {
        _connection.Open();
        var services = TmhTestServices.Create();
        _plugin = new Builder(services, _connection);
        plugin.Initialize(_plugin);
        services.AddSingleton(new MapperConfiguration(mc => _plugin.Profiles.ForEach(p => mc.AddProfile(p))).CreateMapper());
        services.AddScoped<IUnitOfWorkProvider, ContextUnitsOfWork>();
        services.AddSingleton<IHttpClientFactory>(new Clients(this));
        services.AddSingleton<IDataProtectionService, ReversingProtection>();
        services.AddSingleton(Options.Create(new JiraCloudConfiguration { OAuthApp = new JiraCloudOAuthAppConfiguration { ClientId = "app", ClientSecret = "app-secret", RedirectUri = "https://tmh/callback" } }));
        services.AddSingleton<IServiceProxy<IConnectorCapabilityService>>(new ServiceProxy<IConnectorCapabilityService>(Fake<IConnectorCapabilityService>.Create((method, _) => method == "CheckConnectionCapabilityAsync"
            ? Task.FromResult(true)
            : Task.FromResult<IEnumerable<Guid>>(DefectConnections.ToList())).Service));
        services.AddSingleton<IServiceProxy<IDefectAttachmentFacade>>(new ServiceProxy<IDefectAttachmentFacade>(Fake<IDefectAttachmentFacade>.Create((_, _) =>
            Task.FromResult<IEnumerable<AttachmentContentDto>>(Attachments)).Service));
        (var tasks, Tasks) = Fake<IBackgroundTaskService<JiraBackgroundTask>>.Create((_, _) => Task.FromResult<IBackgroundTaskInfo>(null));
        services.AddSingleton(tasks);
        services.AddSingleton<IMaskingService, SecretMask>();
        services.AddSingleton(Fake<UiPath.TestManagementHub.Common.FeatureFlags.IFeatureFlagService>.Create().Service);

        Provider = services.BuildServiceProvider();
        Provider.GetRequiredService<ISimpleServiceBus>().SubscribeToRawMessages(new Monitor(_messages));

        using var scope = Provider.CreateScope();
        var db = scope.ServiceProvider.GetRequiredService<JiraConnectorDbContext>();
        db.Database.ExecuteSqlRaw(db.Database.GenerateCreateScript().Replace(FastGuid, SqliteGuid));
    }

    public ServiceProvider Provider { get; }
    public Fake<IBackgroundTaskService<JiraBackgroundTask>> Tasks { get; }
    public List<Guid> DefectConnections { get; } = new();
    public List<AttachmentContentDto> Attachments { get; } = new();
    public Guid TenantId { get; } = Guid.NewGuid();
    public Guid ProjectId { get; } = Guid.NewGuid();
    public string JiraUrl => _jira?.Url;
    public List<(string Request, string Authorization, string Body)> JiraRequests { get; } = new();

    /// <summary>
    /// The plug-in's registrations: event handlers per event and command handlers per domain.
    /// </summary>
    public List<(Type Event, Type Handler)> EventHandlers => _plugin.EventHandlers;
    public Dictionary<string, Type> CommandHandlers => _plugin.CommandHandlers;

    public IDisposable AsTenant(Guid? userId = null) => Provider.GetRequiredService<IOperationContextAccessor>()
        .SetScoped(c => c.WithTenant(TenantId, "acme").WithUserContext(userId == null ? null : new UserContext { UserId = userId.Value }));

    /// <summary>
    /// Serves every request with the answer for "METHOD /path?query".
    /// </summary>
    public async Task ServeJiraAsync(Func<string, (int Status, string Json)> answer)
    {
        _jira = await LoopbackHttpServer.StartAsync(async context =>
        {
            var body = await new System.IO.StreamReader(context.Request.Body).ReadToEndAsync();
            var request = $"{context.Request.Method} {context.Request.Path}{context.Request.QueryString}";
            lock (JiraRequests)
            {
                JiraRequests.Add((request, context.Request.Headers.Authorization, body));
            }
            var (status, json) = answer(request);
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            await context.Response.WriteAsync(json);
        });
    }

    /// <summary>
    /// Hands an app event to the plug-in's handlers of that event, as the host does.
    /// </summary>
    public async Task PublishAsync<TEvent>(TEvent message) where TEvent : EventBase
    {
        using var scope = Provider.CreateScope();
        foreach (var (_, handler) in EventHandlers.Where(h => h.Event == typeof(TEvent)))
        {
            await ((IConnectorEventHandler<TEvent>)scope.ServiceProvider.GetRequiredService(handler)).Handle(message);
        }
    }

    public async Task<JiraConnectionEntity> AddConnectionAsync(string type, string serverUrl, string webUrl = "", string password = "", string cloudApiToken = "")
    {
        using var scope = Provider.CreateScope();
        var db = scope.ServiceProvider.GetRequiredService<JiraConnectorDbContext>();
        var entity = new JiraConnectionEntity
        {
            Id = Guid.NewGuid(), ServerUrl = serverUrl, WebUrl = webUrl, Username = "ann", Password = password, CloudApiToken = cloudApiToken, ProjectKey = "SHOP",
            TmProjectId = ProjectId, Token = Guid.NewGuid().ToString(), DefectType = "Bug", EncryptionType = UiPath.TestManagementHub.Jira.Connector.Payloads.Enums.EncryptionType.Key,
            TenantId = TenantId, Type = type,
        };
        db.Connections.Add(entity);
        await db.SaveChangesAsync();
        return entity;
    }

    public T Read<T>(Func<JiraConnectorDbContext, T> query)
    {
        using var scope = Provider.CreateScope();
        return query(scope.ServiceProvider.GetRequiredService<JiraConnectorDbContext>());
    }

    /// <summary>
    /// The messages of type T sent or published on the service bus, in order.
    /// </summary>
    public List<T> Messages<T>() => _messages.Where(m => m.MessageType == typeof(T).ToString())
        .Select(m => JsonConvert.DeserializeObject<T>(m.SerializedMessage)).ToList();

    public async ValueTask DisposeAsync()
    {
        if (_jira != null)
        {
            await _jira.DisposeAsync();
        }
        await Provider.DisposeAsync();
        _connection.Dispose();
    }

    /// <summary>
    /// Records what the plug-in registers; its database is the test's SQLite connection, one
    /// context per scope that the units of work save.
    /// </summary>
    internal sealed class Builder(IServiceCollection services, SqliteConnection connection) : IPluginBuilder
    {
        public IServiceCollection Services => services;
        public List<Type> Profiles { get; } = new();
        public List<(Type Event, Type Handler)> EventHandlers { get; } = new();
        public Dictionary<string, Type> CommandHandlers { get; } = new();

        public IPluginBuilder AddEventHandler<TEvent, THandler>() where TEvent : EventBase where THandler : class, IConnectorEventHandler<TEvent>
        {
            EventHandlers.Add((typeof(TEvent), typeof(THandler)));
            services.AddScoped<THandler>();
            return this;
        }

        public IPluginBuilder AddCommandHandler<TCommand, THandler>(string domain) where TCommand : DomainCommandBase where THandler : class, IConnectorCommandHandler<TCommand>
        {
            CommandHandlers.Add(domain, typeof(THandler));
            services.AddScoped<THandler>();
            return this;
        }

        public IPluginBuilder AddControllers(Assembly assembly) => this;

        public IPluginBuilder AddTokenAuthorization<TTokenCheckService>(string validTokenPolicy) where TTokenCheckService : ITokenCheckService => this;

        public IPluginBuilder AddDbContext<TDbContext>(Func<IContextPropertiesProvider, DbContextOptions, TDbContext> dbContextInstanceFactory) where TDbContext : DbContextBase
        {
            var options = new DbContextOptionsBuilder().UseSqlite(connection).Options;
            services.AddScoped(s => dbContextInstanceFactory(s.GetRequiredService<IContextPropertiesProvider>(), options));
            return this;
        }

        public IPluginBuilder AddHostedService<T>() where T : BackgroundService
        {
            services.AddTransient<T>();
            return this;
        }

        public IPluginBuilder AddMapperProfile<TProfile>() where TProfile : Profile
        {
            Profiles.Add(typeof(TProfile));
            return this;
        }

        public IPluginBuilder AddBackgroundTasks<TTask>(string tableName, string schemaName) where TTask : class, IBackgroundTaskInfo, new() => this;

        public void AddTaskHandler<T>() where T : class, IBackgroundTaskHandler => services.AddScoped<T>();
    }

    private sealed class ContextUnitsOfWork(JiraConnectorDbContext context) : IUnitOfWorkProvider
    {
        public IUnitOfWork Current => null;
        public IUnitOfWork Create(IUnitOfWorkOptions options = null) => new NoOpUnitOfWork(context);
        public IUnitOfWork Create(TransactionOption transactionOption) => Create();
    }

    /// <summary>
    /// Every request goes to the loopback server, whatever host it names.
    /// </summary>
    private sealed class Clients(JiraTestHost host) : IHttpClientFactory
    {
        public HttpClient CreateClient(string name) => new(new ToLoopback(host));
    }

    private sealed class ToLoopback(JiraTestHost host) : DelegatingHandler(new HttpClientHandler())
    {
        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            request.RequestUri = new Uri(new Uri(host.JiraUrl), request.RequestUri!.PathAndQuery);
            return base.SendAsync(request, cancellationToken);
        }
    }

    /// <summary>
    /// Protects by reversing; a legacy value reads as what follows "legacy:".
    /// </summary>
    private sealed class ReversingProtection : IDataProtectionService
    {
        public Task<string> ProtectAsync(string plainText) => Task.FromResult(new string(plainText.Reverse().ToArray()));
        public Task<string> UnprotectAsync(string protectedString) => Task.FromResult(new string(protectedString.Reverse().ToArray()));
        public Task<string> UnprotectLegacyAsync(string purpose, string protectedString, bool useLegacyEncryption) =>
            useLegacyEncryption ? Task.FromResult(protectedString.Replace("legacy:", "")) : UnprotectAsync(protectedString);
    }

    /// <summary>
    /// Shows stored secrets as the mask that the configuration form sends back unchanged.
    /// </summary>
    private sealed class SecretMask : IMaskingService
    {
        public UiPath.TestManagementHub.TestManagement.Abstractions.DTOs.SettingDto Mask(UiPath.TestManagementHub.TestManagement.Abstractions.DTOs.SettingDto setting) => setting;

        public IEnumerable<FormFieldDto> Mask(IEnumerable<FormFieldDto> formFields) =>
            formFields.Select(f => f.FormFieldValueType == UiPath.TestManagementHub.Connectors.ConnectorContract.DTOs.FormFieldValueType.Password ? f.SetValue("***") : f).ToList();
    }

    internal sealed class Monitor(List<RawMessage> messages) : IHandle<RawMessage>
    {
        public Task Handle(RawMessage message)
        {
            messages.Add(message);
            return Task.CompletedTask;
        }
    }
}
