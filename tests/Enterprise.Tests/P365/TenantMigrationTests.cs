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
using Microsoft.Extensions.Options;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.Transactions;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.Platform.Abstractions.Services;
using UiPath.TestManagementHub.TenantMigration;
using UiPath.TestManagementHub.TenantMigration.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.TenantMigration.Abstractions.Enums;
using UiPath.TestManagementHub.TenantMigration.Abstractions.RequestModels;
using UiPath.TestManagementHub.TenantMigration.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TenantMigration.BackgroundTasks;
using UiPath.TestManagementHub.TenantMigration.Persistence;
using UiPath.TestManagementHub.TenantMigration.Services;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Services;
using UiPath.TestManagementHub.WebApiCommon.Abstractions.DTOs;
using UiPath.TestManagementHub.WebApiCommon.Maintenance.Common;
using UiPath.TestManagementHub.WebApiCommon.Service;
using UiPath.TestManagementHub.WebApiCommon.Telemetry;
using Xunit;

namespace Enterprise.Tests.P365;

/// <summary>
/// The migration steps through the provider as the module registers it, on the program's own
/// context over SQLite in memory; the platform callback, the maintenance store, the database
/// version and the task queue are answered in memory.
/// </summary>
public sealed class TenantMigrationTests : IDisposable
{
    private readonly SqliteConnection _connection = new("DataSource=:memory:");
    private readonly ServiceProvider _root;
    private readonly IServiceProvider _provider;
    private readonly TestTenantInfoService _tenants = new();
    private readonly Fake<IBackgroundTaskService<TenantMigrationBackgroundTask>> _tasks;
    private readonly Fake<ITenantProvisioningService> _provisioning;
    private readonly Fake<IMaintenanceService> _maintenance;
    private readonly IGwsService _gwsService;
    private readonly Fake<IGwsService> _gws;
    private MaintenanceState _state = MaintenanceState.None;
    private long _dbVersion = 202307052005;
    private readonly Guid _tenantId = Guid.NewGuid();

    public TenantMigrationTests()
    {
        _connection.Open();
        var services = TmhTestServices.Create(TenantMigrationServiceProviderSetup.AddMappingProfiles);
        services.AddScoped(s => new TenantMigrationDbContext(s.GetRequiredService<IContextPropertiesProvider>(), new DbContextOptionsBuilder().UseSqlite(_connection).Options));
        services.AddScoped<IUnitOfWorkProvider>(s => new ContextUnitOfWorkProvider(s.GetRequiredService<TenantMigrationDbContext>()));
        services.AddTransient<ITenantMigrationProvider, TenantMigrationProvider>()
            .AddTransient<ITenantMigrationService, TenantMigrationService>()
            .AddTransient<ITenantMigrationValidator, TenantMigrationValidator>();
        services.AddSingleton<ITenantInfoService>(_tenants);
        services.AddSingleton(Fake<IDbVersionService>.Create((_, _) => Task.FromResult(_dbVersion)).Service);
        services.AddSingleton(Fake<ITmhBusinessTelemetry>.Create().Service);
        (var tasks, _tasks) = Fake<IBackgroundTaskService<TenantMigrationBackgroundTask>>.Create((_, _) => Task.FromResult<IBackgroundTaskInfo>(new TenantMigrationBackgroundTask()));
        services.AddSingleton(tasks);
        (var provisioning, _provisioning) = Fake<ITenantProvisioningService>.Create((_, args) =>
        {
            var cmd = (CreateTenant)args[0];
            return Task.FromResult(new TenantDto(cmd.Id, cmd.TenantName, cmd.AccountId, cmd.AccountName));
        });
        services.AddSingleton(provisioning);
        (var maintenance, _maintenance) = Fake<IMaintenanceService>.Create((_, args) => Task.FromResult(new MaintenanceDto { TenantId = (Guid)args.Last(), State = _state }));
        services.AddSingleton(maintenance);
        services.AddSingleton(Options.Create(new TenantMigrationConfiguration()));
        _root = services.BuildServiceProvider();
        _provider = _root.CreateScope().ServiceProvider;
        (_gwsService, _gws) = Fake<IGwsService>.Create((_, _) => Task.CompletedTask);

        using var command = _connection.CreateCommand();
        command.CommandText = _provider.GetRequiredService<TenantMigrationDbContext>().Database.GenerateCreateScript();
        command.ExecuteNonQuery();
    }

    private sealed class ContextUnitOfWorkProvider(TenantMigrationDbContext context) : IUnitOfWorkProvider
    {
        public IUnitOfWork Current => null;
        public IUnitOfWork Create(IUnitOfWorkOptions options = default) => new NoOpUnitOfWork(context);
        public IUnitOfWork Create(TransactionOption transactionOption) => new NoOpUnitOfWork(context);
    }

    public void Dispose()
    {
        _root.Dispose();
        _connection.Dispose();
    }

    private ITenantMigrationProvider Migration => For(_tenantId);

    /// <summary>
    /// The steps of one tenant run in that tenant's operation context, as the host sets it.
    /// </summary>
    private ITenantMigrationProvider For(Guid tenantId)
    {
        _provider.GetRequiredService<UiPath.TestManagementHub.WebApiCommon.IOperationContextAccessor>().OperationContext.WithTenant(tenantId, "tenant");
        return _provider.GetRequiredService<ITenantMigrationProvider>();
    }

    private TenantMigrationDataMoveRequest Move(string correlationId) => new() { MigrationCorrelationId = correlationId, CallbackUrl = "https://gws.local/callback" };

    [Fact]
    public async Task Pre_maintenance_on_the_source_records_the_move_and_a_second_move_of_the_tenant_is_refused()
    {
        _tenants.Tenants[_tenantId] = new TenantDto(_tenantId, "tenant", Guid.NewGuid(), "account");

        var first = await Migration.PreMaintenanceDataMoveAsync(_tenantId, TenantMigrationRole.Source, Move("m1"));
        var again = await Migration.PreMaintenanceDataMoveAsync(_tenantId, TenantMigrationRole.Source, Move("m1"));
        var other = await Migration.PreMaintenanceDataMoveAsync(_tenantId, TenantMigrationRole.Source, Move("m2"));
        var otherRole = await Migration.PreMaintenanceDataMoveAsync(_tenantId, TenantMigrationRole.Destination, Move("m1"));

        Assert.True(first.Success);
        Assert.Equal(first.DataVerificationChecksum, again.DataVerificationChecksum);
        Assert.False(string.IsNullOrEmpty(first.DataVerificationChecksum));
        var stored = Assert.Single(_provider.GetRequiredService<TenantMigrationDbContext>().TenantMigration.ToList());
        Assert.Equal((TenantMigrationRole.Source, TenantMigrationStatus.Running, "m1"), (stored.Role, stored.Status, stored.MigrationCorrelationId));
        Assert.Equal(ErrorCodes.TenantMigrations_TenantMigrationAlreadyInProgress, other.Reason);
        Assert.Equal(ErrorCodes.TenantMigrations_TenantMigrationAlreadyInProgressWithDifferentRole, otherRole.Reason);
    }

    [Fact]
    public async Task Pre_maintenance_is_refused_for_a_missing_source_and_for_a_tenant_in_maintenance()
    {
        var missing = await Migration.PreMaintenanceDataMoveAsync(_tenantId, TenantMigrationRole.Source, Move("m1"));
        _tenants.Tenants[_tenantId] = new TenantDto(_tenantId, "tenant", null, "account");
        _state = MaintenanceState.Draining;
        var inMaintenance = await Migration.PreMaintenanceDataMoveAsync(_tenantId, TenantMigrationRole.Source, Move("m1"));

        Assert.Equal(ErrorCodes.Validation_Tenant_NotFound, missing.Reason);
        Assert.Equal(ErrorCodes.TenantIsInMaintenance, inMaintenance.Reason);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public async Task The_destination_creates_the_tenant_from_the_source_properties_and_refuses_a_move_without_them(bool withAccount)
    {
        var account = withAccount ? Guid.NewGuid() : (Guid?)null;
        _tenants.Tenants[_tenantId] = new TenantDto(_tenantId, "tenant", account, "account");
        var properties = (await Migration.GetPeerPropertiesAsync(_tenantId, TenantMigrationRole.Source)).Properties;
        Assert.Empty((await Migration.GetPeerPropertiesAsync(_tenantId, TenantMigrationRole.Destination)).Properties);
        _tenants.Tenants.Clear();

        var target = Guid.NewGuid();
        var other = Guid.NewGuid();
        var refused = await For(other).PreMaintenanceDataMoveAsync(other, TenantMigrationRole.Destination, Move("m0"));
        var moved = await For(target).PreMaintenanceDataMoveAsync(target, TenantMigrationRole.Destination, new TenantMigrationDataMoveRequest { MigrationCorrelationId = "m1", PeerProperties = properties });

        Assert.False(refused.Success);
        Assert.Equal(ErrorCodes.Validation_TenantMigration_Invalid_PeerProperties, refused.Reason);
        Assert.True(moved.Success);
        var created = (CreateTenant)_provisioning.Calls.Single(c => c.Method == nameof(ITenantProvisioningService.CreateTenantAsync)).Args[0];
        Assert.Equal((target, "tenant", account, "account"), (created.Id, created.TenantName, created.AccountId, created.AccountName));
    }

    [Fact]
    public async Task The_compatibility_checksum_follows_the_database_version()
    {
        var request = new TenantMigrationRequest { MigrationCorrelationId = "m1" };
        var first = await Migration.GenerateCompatibilityReportAsync(_tenantId, TenantMigrationRole.Source, request);
        var same = await Migration.GenerateCompatibilityReportAsync(_tenantId, TenantMigrationRole.Destination, request);
        _dbVersion++;
        var newer = await Migration.GenerateCompatibilityReportAsync(_tenantId, TenantMigrationRole.Destination, request);

        Assert.True(first.Success);
        Assert.Equal(first.CompatibilityChecksum, same.CompatibilityChecksum);
        Assert.NotEqual(first.CompatibilityChecksum, newer.CompatibilityChecksum);
    }

    [Fact]
    public async Task Maintenance_mode_is_queued_for_the_active_move_and_refused_for_a_bad_callback_or_no_move()
    {
        _tenants.Tenants[_tenantId] = new TenantDto(_tenantId, "tenant", null, "account");
        var noMove = await Migration.SetTenantInMaintenanceModeAsync(_tenantId, TenantMigrationRole.Source, Move("m1"));
        await Migration.PreMaintenanceDataMoveAsync(_tenantId, TenantMigrationRole.Source, Move("m1"));
        var badUrl = await Migration.SetTenantInMaintenanceModeAsync(_tenantId, TenantMigrationRole.Source, new TenantMigrationRequest { MigrationCorrelationId = "m1", CallbackUrl = "not a url" });
        var queued = await Migration.SetTenantInMaintenanceModeAsync(_tenantId, TenantMigrationRole.Source, Move("m1"));

        Assert.Equal(ErrorCodes.TenantMigrations_NoActiveTenantMigration, noMove.Reason);
        Assert.Equal(ErrorCodes.TenantMigrations_CallbackUrlIsNotAValidUrl, badUrl.Reason);
        Assert.Equal(TenantMigrationRequestStatus.Scheduled, queued.Status);
        var args = (TenantMigrationMaintenanceBackgroundTaskArgs)Assert.Single(_tasks.Calls).Args[0];
        Assert.Equal((_tenantId, "m1", "https://gws.local/callback"), (args.TenantId, args.MigrationCorrelationId, args.CallbackUrl));
    }

    private TenantMigrationMaintenanceBackgroundTaskHandler Handler(int runningTasks) => new(
        NullLogger<TenantMigrationMaintenanceBackgroundTaskHandler>.Instance,
        Fake<IDatabaseTablesProvider>.Create((_, _) => runningTasks).Service,
        _provider.GetRequiredService<IMaintenanceService>(),
        _gwsService,
        Options.Create(new TenantMigrationConfiguration { WaitForRunningBgTasksMandatoryWaitTimeInSeconds = 0, TaskHandlerTimeoutInSeconds = 0, TaskHandlerTimeoutLeewayInSeconds = 0 }));

    [Fact]
    public async Task The_maintenance_task_enters_maintenance_once_tasks_drain_and_ends_it_when_they_do_not()
    {
        var args = new TenantMigrationMaintenanceBackgroundTaskArgs { TenantId = _tenantId, MigrationCorrelationId = "m1", CallbackUrl = "https://gws.local/callback" };

        Assert.Equal(BackgroundTaskResult.Ok, await Handler(0).ExecuteAsync(args, new TenantMigrationBackgroundTask()));
        Assert.Equal(new[] { MaintenanceState.Draining, MaintenanceState.Suspended },
            _maintenance.Calls.Where(c => c.Method == nameof(IMaintenanceService.StartAsync)).Select(c => (MaintenanceState)c.Args[0]));
        Assert.True(((TenantMigrationResponse)_gws.Calls.Single().Args[1]).Success);

        _maintenance.Calls.Clear();
        _gws.Calls.Clear();
        await Handler(2).ExecuteAsync(args, new TenantMigrationBackgroundTask());
        Assert.Contains(_maintenance.Calls, c => c.Method == nameof(IMaintenanceService.EndAsync));
        Assert.False(((TenantMigrationResponse)_gws.Calls.Single().Args[1]).Success);

        _state = MaintenanceState.Suspended;
        _maintenance.Calls.Clear();
        _gws.Calls.Clear();
        await Handler(2).ExecuteAsync(args, new TenantMigrationBackgroundTask());
        Assert.DoesNotContain(_maintenance.Calls, c => c.Method == nameof(IMaintenanceService.StartAsync));
        Assert.True(((TenantMigrationResponse)_gws.Calls.Single().Args[1]).Success);
    }
}
