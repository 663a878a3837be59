using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using Enterprise.Tests.P091;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.Transactions;
using UiPath.Scheduler.EntityFrameworkCore.Transactions;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.Attachment;
using UiPath.TestManagementHub.Attachment.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.Attachment.Persistence;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.SimpleServiceBus;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.WebApiCommon;

namespace Enterprise.Tests.P444;

/// <summary>
/// The attachment services as the web program registers them (settings, storage, database
/// context, mapping), over SQLite in memory and a storage folder of its own. The test cases of
/// one project stand in for the test management part; queued background tasks are kept.
/// </summary>
internal sealed class AttachmentTestHost : IDisposable
{
    private readonly string _connectionString = $"Data Source=p444-{Guid.NewGuid()};Mode=Memory;Cache=Shared";
    private readonly SqliteConnection _connection;

    public AttachmentTestHost(IDictionary<string, string> settings = null)
    {
        _connection = new SqliteConnection(_connectionString);
        _connection.Open();
        StorageRoot = Directory.CreateTempSubdirectory("p444-").FullName;
        var values = new Dictionary<string, string>
        {
            ["Storage:Location"] = StorageRoot,
            ["Storage:Provider"] = "FileSystem",
            ["Storage:UploadSizeLimit"] = "10",
            ["Database:ConnectionStrings:TestManagementHub"] = "Server=unused",
            ["TaskCapture:AllowedUploadFileTypes:0"] = ".zip",
            ["TaskCapture:BaseFileName"] = "TaskCapture",
            ["TaskCapture:FileEnding"] = "zip",
            ["EntityCleanup:QueryBatchSize"] = "2",
        };
        foreach (var setting in settings ?? new Dictionary<string, string>())
        {
            values[setting.Key] = setting.Value;
        }
        var configuration = new ConfigurationBuilder().AddInMemoryCollection(values).Build();

        var services = TmhTestServices.Create(AttachmentServiceProviderSetup.AddMappingProfiles);
        services.AddAttachmentsConfig(configuration);
        services.AddAttachments(configuration);
        AttachmentServiceProviderSetup.AddDbContext(services, new DbContextOptionsBuilder().UseSqlite(_connectionString).Options);
        services.AddSingleton<IUnitOfWorkProvider>(s => new SqliteAppUnitOfWorkProvider(_connectionString, s.GetRequiredService<IContextPropertiesProvider>()));
        services.AddSingleton<IBackgroundTaskService<AttachmentBackgroundTask>>(Fake<IBackgroundTaskService<AttachmentBackgroundTask>>((method, args) =>
        {
            Queued.Add((method.GetGenericArguments()[0], args[0]));
            return Task.FromResult<IBackgroundTaskInfo>(new AttachmentBackgroundTask());
        }));
        services.AddSingleton(Fake<ITestCaseService>((method, args) =>
            method.Name == nameof(ITestCaseService.GetByIdAsync)
                ? Task.FromResult(new TestCaseDto { Id = (Guid)args[0], ProjectId = ProjectId })
                : throw new NotSupportedException(method.Name)));
        Services = services.BuildServiceProvider();
        Services.GetRequiredService<AttachmentDbContext>().Database.EnsureCreated();
        Accessor = Services.GetRequiredService<IOperationContextAccessor>();
        Bus = Services.GetRequiredService<ISimpleServiceBus>();
    }

    public string StorageRoot { get; }

    public Guid ProjectId { get; } = Guid.NewGuid();

    public IServiceProvider Services { get; }

    public IOperationContextAccessor Accessor { get; }

    public ISimpleServiceBus Bus { get; }

    public List<(Type Handler, object Args)> Queued { get; } = new();

    public T Get<T>() => Services.CreateScope().ServiceProvider.GetRequiredService<T>();

    /// <summary>
    /// Collects the events of one type that the services publish.
    /// </summary>
    public List<T> Collect<T>() where T : IEvent
    {
        var listener = new Listener<T>();
        Bus.Subscribe<T>(listener);
        return listener.Events;
    }

    public void Dispose()
    {
        _connection.Dispose();
        Directory.Delete(StorageRoot, true);
    }

    /// <summary>
    /// An interface answered by one function.
    /// </summary>
    public static T Fake<T>(Func<MethodInfo, object[], object> answer)
    {
        var proxy = DispatchProxy.Create<T, FakeProxy>();
        ((FakeProxy)(object)proxy).Answer = answer;
        return proxy;
    }

    public class FakeProxy : DispatchProxy
    {
        public Func<MethodInfo, object[], object> Answer { get; set; }

        protected override object Invoke(MethodInfo targetMethod, object[] args) => Answer(targetMethod, args);
    }

    /// <summary>
    /// The program's unit of work, over this SQLite database instead of SQL Server.
    /// </summary>
    internal sealed class SqliteAppUnitOfWorkProvider(string connectionString, IContextPropertiesProvider properties, bool lazyLoading = false)
        : EFUnitOfWorkProvider(() => new DbTransactionStrategy())
    {
        public override IUnitOfWork Create(IUnitOfWorkOptions options = null) =>
            new SqliteAppUnitOfWork(connectionString, properties, _transactionStrategyFactory(), options ?? DefaultOptions, lazyLoading);
    }

    private sealed class SqliteAppUnitOfWork : AppUnitOfWork
    {
        private readonly IContextPropertiesProvider _properties;
        private readonly bool _lazyLoading;

        public SqliteAppUnitOfWork(string connectionString, IContextPropertiesProvider properties, ITransactionStrategy strategy, IUnitOfWorkOptions options, bool lazyLoading)
            : base(connectionString, properties, strategy, options)
        {
            _properties = properties;
            _lazyLoading = lazyLoading;
            if (this.IsTransactionOwner())
            {
                UseConnectionData(new DbConnectionData(() => new SqliteConnection(connectionString)), connectionString);
            }
        }

        protected override TDbContext CreateNewDbContext<TDbContext>(DbConnectionData dbConnectionData)
        {
            var builder = new DbContextOptionsBuilder<TDbContext>().UseSqlite(dbConnectionData.Connection);
            return (TDbContext)Activator.CreateInstance(typeof(TDbContext), _properties,
                (_lazyLoading ? builder.UseLazyLoadingProxies() : builder).Options);
        }
    }

    private sealed class Listener<T> : IHandle<T> where T : IEvent
    {
        public List<T> Events { get; } = new();

        public Task Handle(T message)
        {
            Events.Add(message);
            return Task.CompletedTask;
        }
    }
}
