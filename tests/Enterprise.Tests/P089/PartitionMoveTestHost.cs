using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using DurableTask.Core;
using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.Extensibility;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using UiPath.Platform.Logging.Abstractions;
using UiPath.Platform.Partition.Move.MoveServiceClient;
using UiPath.Platform.Partition.Move.PartitionState;
using UiPath.Platform.Partition.Move.Sql;
using UiPath.Platform.Partition.Move.Sql.Entity;
using UiPath.Platform.Partition.Move.Sql.Interface;
using UiPath.Platform.Partition.Move.Workflow.Steps;
using UiPath.Platform.Partition.Move.Workflow.Utils;

namespace Enterprise.Tests.P089;

public class Customer
{
    public int Id { get; set; }
    public Guid PartitionId { get; set; }
    public string Name { get; set; }
}

public class VipCustomer : Customer
{
    public int Level { get; set; }
}

public class Order
{
    public Guid Id { get; set; }
    public int CustomerId { get; set; }
    public Customer Customer { get; set; }
    public string TenantKey { get; set; }
}

public class OrderLine
{
    public Guid OrderId { get; set; }
    public int LineNo { get; set; }
    public Order Order { get; set; }
    public Guid PartitionId { get; set; }
}

public class Tag
{
    public string Code { get; set; }
    public Guid PartitionId { get; set; }
}

public class AuditRow
{
    public string Text { get; set; }
}

/// <summary>
/// A service's own context: its tables and the move status table of the partition-move model.
/// </summary>
public class MoveTestDbContext : DbContext, IPartitionMoveDbContext
{
    public MoveTestDbContext(DbContextOptions<MoveTestDbContext> options) : base(options)
    {
    }

    public DbSet<PartitionMoveStatus> PartitionMoveStatus { get; set; }

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        modelBuilder.HasDefaultSchema("dbo");
        modelBuilder.Entity<Customer>().ToTable("Customers");
        modelBuilder.Entity<VipCustomer>();
        modelBuilder.Entity<Order>(b =>
        {
            b.ToTable("Orders");
            b.Property(o => o.TenantKey).HasColumnName("PartitionKey");
        });
        modelBuilder.Entity<OrderLine>(b =>
        {
            b.ToTable("OrderLines");
            b.HasKey(l => new { l.OrderId, l.LineNo });
        });
        modelBuilder.Entity<Tag>(b =>
        {
            b.ToTable("Tags");
            b.HasKey(t => t.Code);
        });
        modelBuilder.Entity<AuditRow>().HasNoKey().ToTable("AuditRows");
        modelBuilder.ConfigurePartitionMoveEntities();
    }
}

/// <summary>
/// The service's context provider: every connection string opens the same SQLite in-memory
/// database, and the strings asked for are kept.
/// </summary>
public sealed class SqliteContextProvider : IConnectionStringDatabaseContextProvider, IDisposable
{
    private readonly SqliteConnection _connection = new("DataSource=:memory:");

    public SqliteContextProvider()
    {
        _connection.Open();
        using var context = Create();
        context.Database.EnsureCreated();
    }

    public List<string> ConnectionStrings { get; } = new();

    public MoveTestDbContext Create()
        => new(new DbContextOptionsBuilder<MoveTestDbContext>().UseSqlite(_connection).Options);

    public DbContext GetDbContext(string connectionString)
    {
        ConnectionStrings.Add(connectionString);
        return Create();
    }

    public void Dispose() => _connection.Dispose();
}

/// <summary>
/// Keeps what the database replicator hands to its table copier (the copier itself needs SQL Server).
/// </summary>
public class RecordingTableReplicator : ITableReplicator
{
    public List<(Type KeyType, ReplicatorParameters Parameters)> Copies { get; } = new();

    public Task<int> CopyAsync<T>(ReplicatorParameters parameters, CancellationToken cancellationToken)
    {
        Copies.Add((typeof(T), parameters));
        return Task.FromResult(Copies.Count);
    }
}

public class RecordingTableCleaner : ITableCleaner
{
    public List<CleanerParameters> Cleans { get; } = new();

    public Task CleanAsync(CleanerParameters parameters, CancellationToken cancellationToken)
    {
        Cleans.Add(parameters);
        return Task.CompletedTask;
    }
}

public class RecordingWatermarkCleaner : IWatermarkCleaner
{
    public List<(string ConnectionString, Guid PartitionId)> Cleans { get; } = new();

    public Task CleanAsync(string connectionStringTarget, Guid partitionId, DbContext dbContext, CancellationToken cancellationToken)
    {
        Cleans.Add((connectionStringTarget, partitionId));
        return Task.CompletedTask;
    }
}

/// <summary>
/// The coordinating service's callback end: answers with the given status and keeps each request.
/// </summary>
public class CallbackHandler : HttpMessageHandler
{
    public HttpStatusCode Status { get; set; } = HttpStatusCode.OK;
    public List<(HttpMethod Method, Uri Uri, string Body)> Requests { get; } = new();

    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        Requests.Add((request.Method, request.RequestUri, await request.Content!.ReadAsStringAsync(cancellationToken)));
        return new HttpResponseMessage(Status) { RequestMessage = request, Content = new StringContent("callback refused") };
    }
}

/// <summary>
/// Records the steps an orchestration schedules; a step named in FailingStep fails.
/// </summary>
public class RecordingOrchestrationContext : OrchestrationContext
{
    public string FailingStep { get; set; }
    public List<(string Name, object Input)> Scheduled { get; } = new();

    public override Task<TResult> ScheduleTask<TResult>(string name, string version, params object[] parameters)
    {
        Scheduled.Add((name, parameters.Single()));
        return name == FailingStep
            ? Task.FromException<TResult>(new InvalidOperationException($"{name} failed"))
            : Task.FromResult((TResult)(object)"ok");
    }

    public override Task<T> CreateSubOrchestrationInstance<T>(string name, string version, string instanceId, object input) => throw new NotSupportedException();
    public override Task<T> CreateSubOrchestrationInstance<T>(string name, string version, string instanceId, object input, IDictionary<string, string> tags) => throw new NotSupportedException();
    public override Task<T> CreateSubOrchestrationInstance<T>(string name, string version, object input) => throw new NotSupportedException();
    public override Task<T> CreateTimer<T>(DateTime fireAt, T state) => throw new NotSupportedException();
    public override Task<T> CreateTimer<T>(DateTime fireAt, T state, CancellationToken cancelToken) => throw new NotSupportedException();
    public override void SendEvent(OrchestrationInstance orchestrationInstance, string eventName, object eventData) => throw new NotSupportedException();
    public override void ContinueAsNew(object input) => throw new NotSupportedException();
    public override void ContinueAsNew(string newVersion, object input) => throw new NotSupportedException();
}

/// <summary>
/// A worker's container as a service registers the move: the library, its options, the service's
/// context, state repository and callback client. The table copier, cleaner and watermark
/// cleaner talk T-SQL to SQL Server, so they are recorded instead.
/// </summary>
public sealed class PartitionMoveTestHost : IDisposable
{
    public const string EncryptionKey = "AAECAwQFBgcICQoLDA0ODxAREhMUFRYXGBkaGxwdHh8=";

    public PartitionMoveTestHost(Action<IServiceCollection> configure = null)
    {
        var services = new ServiceCollection();
        services.AddLogging();
        services.AddSingleton(typeof(IUiPathLogger<>), typeof(UiPathLogger<>));
        services.AddSingleton(new TelemetryClient(new TelemetryConfiguration { DisableTelemetry = true }));
        services.AddUiPathPartitionMoveLibrary();
        services.AddSingleton<ITableReplicator>(Replicator);
        services.AddSingleton<ITableCleaner>(Cleaner);
        services.AddSingleton<IWatermarkCleaner>(WatermarkCleaner);
        services.AddSingleton<IConnectionStringDatabaseContextProvider>(Contexts);
        services.AddScoped(_ => Contexts.Create());
        services.AddScoped<IPartitionStateRepository, PartitionStateRepository<MoveTestDbContext>>();
        services.AddSingleton<IMoveServiceClient>(sp => new MoveServiceClient(new HttpClient(Callbacks), sp.GetRequiredService<IUiPathLogger<MoveServiceClient>>()));
        foreach (var activityType in typeof(BaseArgs).Assembly.GetTypes().Where(t => typeof(TaskActivity).IsAssignableFrom(t) && !t.IsAbstract))
        {
            services.AddTransient(activityType);
        }
        configure?.Invoke(services);
        Services = services.BuildServiceProvider();
    }

    public RecordingTableReplicator Replicator { get; } = new();
    public RecordingTableCleaner Cleaner { get; } = new();
    public RecordingWatermarkCleaner WatermarkCleaner { get; } = new();
    public SqliteContextProvider Contexts { get; } = new();
    public CallbackHandler Callbacks { get; } = new();
    public ServiceProvider Services { get; }

    /// <summary>
    /// Creates the activity through the worker's object creator and runs it on the input as the
    /// worker hands it over (a JSON array of the parameters).
    /// </summary>
    public Task<string> RunActivityAsync<TActivity>(object input) where TActivity : TaskActivity
    {
        var activity = new ServiceProviderObjectCreator<TaskActivity>(typeof(TActivity), Services).Create();
        return activity.RunAsync(new TaskContext(new OrchestrationInstance { InstanceId = "move-1" }), JsonConvert.SerializeObject(new[] { input }));
    }

    public PartitionMoveStatus StatusOf(Guid partitionId)
    {
        using var context = Contexts.Create();
        return context.PartitionMoveStatus.AsNoTracking().SingleOrDefault(s => s.PartitionId == partitionId);
    }

    public void Dispose()
    {
        Services.Dispose();
        Contexts.Dispose();
    }
}
