using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Enterprise.Tests.P091;
using Enterprise.Tests.P112;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.Transactions;
using UiPath.TestManagementHub.Attachment.Abstractions.Services;
using UiPath.TestManagementHub.Common.DTOs;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.SimpleServiceBus;
using UiPath.TestManagementHub.TenantDecommission;
using UiPath.TestManagementHub.TenantDecommission.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.TenantDecommission.Abstractions.Commands;
using UiPath.TestManagementHub.TenantDecommission.Abstractions.Enums;
using UiPath.TestManagementHub.TenantDecommission.Abstractions.Interfaces;
using UiPath.TestManagementHub.TenantDecommission.BackgroundTasks;
using UiPath.TestManagementHub.TenantDecommission.Persistence;
using UiPath.TestManagementHub.TestManagement.Abstractions.Enums;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;
using UiPath.TestManagementHub.TestManagement.Persistence;
using UiPath.TestManagementHub.WebApiCommon.Abstractions.DTOs;
using UiPath.TestManagementHub.WebApiCommon.Service;
using Xunit;

namespace Enterprise.Tests.P073;

/// <summary>
/// The decommission module as the web program registers it (AddTenantDecommissionServices and its
/// mapping profile) on its own context over SQLite in memory. The tenant's T-SQL deletes go to a
/// recording SQL helper (they need SQL Server); the table catalog, the attachment store and the
/// task queue are answered in memory.
/// </summary>
public sealed class TenantDecommissionTests : IDisposable
{
    private readonly SqliteConnection _connection = new("DataSource=:memory:");
    private readonly ServiceProvider _services;
    private readonly Fake<IBackgroundTaskService<TenantDecommissionBackgroundTask>> _tasks;
    private readonly Fake<ISqlHelper<int>> _sql;
    private readonly Fake<IAttachmentService> _attachments;
    private readonly List<TenantDecommissionFinished> _finished = new();
    private readonly TestTenantInfoService _tenants = new();
    private readonly Guid _tenantId = Guid.NewGuid();

    public TenantDecommissionTests()
    {
        _connection.Open();
        var configuration = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string>
        {
            ["Database:ConnectionStrings:TestManagementHub"] = "Server=unused",
        }).Build();
        var services = TmhTestServices.Create(TenantDecommissionServiceProviderSetup.AddMappingProfiles);
        services.AddTenantDecommissionServices(configuration);
        services.AddScoped(s => new TenantDecommissionDbContext(s.GetRequiredService<IContextPropertiesProvider>(), new DbContextOptionsBuilder().UseSqlite(_connection).Options));
        services.AddScoped(s => new TestManagementDbContext(s.GetRequiredService<IContextPropertiesProvider>(), new DbContextOptionsBuilder().UseSqlite(_connection).Options));
        services.AddScoped<IUnitOfWorkProvider>(s => new ContextUnitOfWorkProvider(s.GetRequiredService<TenantDecommissionDbContext>()));
        services.AddSingleton<ITenantInfoService>(_tenants);
        (var tasks, _tasks) = Fake<IBackgroundTaskService<TenantDecommissionBackgroundTask>>.Create((_, _) => Task.FromResult<IBackgroundTaskInfo>(new TenantDecommissionBackgroundTask()));
        services.AddSingleton(tasks);
        (var sql, _sql) = Fake<ISqlHelper<int>>.Create((method, _) => method == nameof(ISqlHelper<int>.ExecuteScalarAsync) ? Task.FromResult(3) : Task.FromResult(1));
        services.AddSingleton(sql);
        (var attachments, _attachments) = Fake<IAttachmentService>.Create((_, _) => Task.CompletedTask);
        services.AddSingleton(attachments);
        services.AddSingleton(Fake<IDatabaseTablesProvider>.Create((_, _) => new List<TableInfoDto>
        {
            Table("tmcore", "Projects", tenantAware: true),
            Table("tm", "TestCases", tenantAware: true, "Projects"),
            Table("tm", "Settings", tenantAware: false),
            Table("tenantdecom", "TenantDecommissionJobs", tenantAware: true),
        }).Service);
        _services = services.BuildServiceProvider();

        using (var command = _connection.CreateCommand())
        {
            command.CommandText = _services.GetRequiredService<TenantDecommissionDbContext>().Database.GenerateCreateScript()
                .Replace("(dbo.FastGuidSeq(NEWID(), NEXT VALUE FOR _Sequence_Name_))",
                    "upper(hex(randomblob(4)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(6)))");
            command.ExecuteNonQuery();
        }

        foreach (var subscriber in _services.GetServices<ISubscriberRegistrar>())
        {
            subscriber.StartSubscribing();
        }
        _services.GetRequiredService<ISimpleServiceBus>().Subscribe<TenantDecommissionFinished>(new Recorder(_finished));
    }

    private static TableInfoDto Table(string schema, string name, bool tenantAware, params string[] dependsOn) => new()
    {
        Schema = schema,
        Name = name,
        AssociatedTables = dependsOn.Select(d => new TableInfoDto { Schema = "tmcore", Name = d }).ToList(),
        Columns = new List<ColumnDto> { new() { Name = "Id", IsPrivateKey = true } }
            .Concat(tenantAware ? new[] { new ColumnDto { Name = "TenantId" } } : Array.Empty<ColumnDto>()).ToList(),
    };

    private sealed class Recorder(List<TenantDecommissionFinished> messages) : ISubscriber<TenantDecommissionFinished>
    {
        public Task Handle(TenantDecommissionFinished message)
        {
            messages.Add(message);
            return Task.CompletedTask;
        }
    }

    private sealed class ContextUnitOfWorkProvider(TenantDecommissionDbContext context) : IUnitOfWorkProvider
    {
        public IUnitOfWork Current => null;
        public IUnitOfWork Create(IUnitOfWorkOptions options = default) => new NoOpUnitOfWork(context);
        public IUnitOfWork Create(TransactionOption transactionOption) => new NoOpUnitOfWork(context);
    }

    public void Dispose()
    {
        _services.Dispose();
        _connection.Dispose();
    }

    private TenantDecommissionDbContext Database => _services.CreateScope().ServiceProvider.GetRequiredService<TenantDecommissionDbContext>();

    private Task Start(TenantDecommissionOperationType type, TenantDecommissionOperationStatus status = default) =>
        _services.GetRequiredService<ISimpleServiceBus>().Publish<TenantDecommissionStarted>(new TenantDecommissionStarted
        {
            TenantId = _tenantId,
            OrganizationId = Guid.NewGuid(),
            OperationId = Guid.NewGuid(),
            CallbackUrl = "https://platform.local/callback",
            OperationType = type,
            OperationStatus = status,
        });

    private Task<BackgroundTaskResult> Run(TenantDecommissionBackgroundTaskArgs args) =>
        ActivatorUtilities.CreateInstance<TenantDecommissionBackgroundTaskHandler>(_services).ExecuteAsync(args, new TenantDecommissionBackgroundTask());

    [Fact]
    public async Task A_delete_data_request_stores_a_queued_job_and_queues_its_task_other_requests_are_ignored()
    {
        await Start(TenantDecommissionOperationType.PlatformTenantDecommission);
        await Start(TenantDecommissionOperationType.DeleteTenantData, TenantDecommissionOperationStatus.Completed);
        Assert.Empty(_tasks.Calls);

        await Start(TenantDecommissionOperationType.DeleteTenantData);

        var job = Assert.Single(Database.TenantDecommissionJobs.ToList());
        Assert.Equal((_tenantId, TenantDecommissionJobStatus.Queued), (job.TenantId, job.Status));
        var args = (TenantDecommissionBackgroundTaskArgs)Assert.Single(_tasks.Calls).Args[0];
        Assert.Equal(job.Id, args.TenantDecommissionJob.Id);
    }

    [Fact]
    public async Task The_task_deletes_the_tenant_rows_then_its_folder_then_its_entry_and_reports_completion()
    {
        _tenants.Tenants[_tenantId] = new TenantDto(_tenantId, "tenant", Guid.NewGuid(), "account");
        await Start(TenantDecommissionOperationType.DeleteTenantData);
        var args = (TenantDecommissionBackgroundTaskArgs)_tasks.Calls.Single().Args[0];

        Assert.Equal(BackgroundTaskResult.Ok, await Run(args));

        var statements = _sql.Calls.Select(c => (string)c.Args[1]).ToList();
        Assert.Equal(3, statements.Count);
        Assert.Contains($"FROM [tm].[TestCases] WHERE TenantId IS NOT NULL AND TenantId = '{_tenantId}'", statements[0]);
        Assert.Contains("FROM [tmcore].[Projects]", statements[1]);
        Assert.Equal($"DELETE FROM [tmcore].[Tenants] Where [Id] = '{_tenantId}';", statements[2]);
        Assert.Equal(_tenantId, (Guid)_attachments.Calls.Single().Args[0]);

        var job = Database.TenantDecommissionJobs.Single();
        Assert.Equal((TenantDecommissionJobStatus.Completed, ""), (job.Status, job.ErrorDetails));
        Assert.NotNull(job.ExecutionFinished);
        Assert.Equal(new[] { "[tm].[TestCases]", "[tmcore].[Projects]", "TenantStorageFolder", "TenantEntryInTMCore.Tenants" },
            Database.TenantDecommissionLog.OrderBy(l => l.ExecutionStarted).Select(l => l.ObjectName));
        var finished = Assert.Single(_finished);
        Assert.Equal((TenantDecommissionOperationStatus.Completed, TenantDecommissionOperationType.PlatformTenantDecommission, _tenantId),
            (finished.OperationStatus, finished.OperationType, finished.TenantId));
    }

    [Fact]
    public async Task A_job_past_its_retries_fails_without_deleting_and_reports_the_error()
    {
        await Start(TenantDecommissionOperationType.DeleteTenantData);
        var args = (TenantDecommissionBackgroundTaskArgs)_tasks.Calls.Single().Args[0];
        args.TenantDecommissionJob.RetryCount = _services.GetRequiredService<IOptions<TenantDecommissionConfiguration>>().Value.MaxRetryCount;

        await Run(args);

        Assert.Empty(_sql.Calls);
        var job = Database.TenantDecommissionJobs.Single();
        Assert.Equal(TenantDecommissionJobStatus.Failed, job.Status);
        Assert.Contains("Retry count exceeded", job.ErrorDetails);
        Assert.Equal(TenantDecommissionOperationStatus.Error, Assert.Single(_finished).OperationStatus);
    }

    [Fact]
    public async Task A_job_update_never_moves_its_status_or_retry_count_back_nor_clears_its_start()
    {
        var jobs = _services.GetRequiredService<ITenantDecommissionJobService>();
        var job = await jobs.CreateJobAsync(new CreateTenantDecommissionJob { TenantId = _tenantId });
        var started = new DateTime(2024, 1, 2, 3, 4, 5, DateTimeKind.Utc);
        await jobs.UpdateJobAsync(new UpdateTenantDecommissionJob { Id = job.Id, Status = TenantDecommissionJobStatus.Processing, ExecutionStarted = started, RetryCount = 2 });

        var updated = await jobs.UpdateJobAsync(new UpdateTenantDecommissionJob { Id = job.Id, Status = TenantDecommissionJobStatus.Queued, RetryCount = 1 });

        Assert.Equal((TenantDecommissionJobStatus.Processing, 2, started), (updated.Status, updated.RetryCount, updated.ExecutionStarted));
    }
}
