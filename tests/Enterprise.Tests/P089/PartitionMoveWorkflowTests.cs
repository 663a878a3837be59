using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using DurableTask.Core;
using DurableTask.Core.Exceptions;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Newtonsoft.Json.Linq;
using UiPath.Platform.Partition.Move.MoveServiceClient;
using UiPath.Platform.Partition.Move.PartitionState;
using UiPath.Platform.Partition.Move.Workflow.Steps;
using UiPath.Platform.Partition.Move.Workflow.Steps.DataCompatibility;
using UiPath.Platform.Partition.Move.Workflow.Steps.DataMove;
using UiPath.Platform.Partition.Move.Workflow.Steps.Delete;
using UiPath.Platform.Partition.Move.Workflow.Steps.FailFast;
using UiPath.Platform.Partition.Move.Workflow.Steps.Maintenance;
using UiPath.Platform.Partition.Move.Workflow.Steps.PreMaintenance;
using UiPath.Platform.Partition.Move.Workflow.Steps.PropertiesRetrieval;
using UiPath.Platform.Partition.Move.Workflow.Steps.Rollback;
using UiPath.Platform.Partition.Move.Workflow.Utils;
using Xunit;

namespace Enterprise.Tests.P089;

public class PartitionMoveWorkflowTests
{
    private static readonly Guid Partition = Guid.Parse("0f8fad5b-d9cb-469f-a165-70867728950e");
    private static readonly Uri CallBack = new("http://127.0.0.1/moves/7/callback");

    private static T Args<T>(T args) where T : BaseArgs
    {
        args.CallBackUrl = CallBack;
        args.PartitionId = Partition;
        args.MigrationCorrelationId = "move-7";
        return args;
    }

    private static Dictionary<string, string> PeerProperties(string encryptionKey)
        => new PartitionMovePropertiesService(Options.Create(new PartitionMovePropertiesConfiguration
        {
            EncryptionKey = encryptionKey,
            DatabaseConnectionString = "Server=peer;Database=Source",
        })).GetPartitionMoveProperties().Properties.ToDictionary(p => p.Key, p => p.Value);

    [Fact]
    public void Properties_carry_the_connection_string_encrypted_under_the_shared_key()
    {
        var properties = PeerProperties(PartitionMoveTestHost.EncryptionKey);

        var encrypted = properties[PartitionMovePropertyKeys.DatabaseConnectionString];
        Assert.NotEqual("Server=peer;Database=Source", encrypted);
        Assert.Equal("Server=peer;Database=Source", EncryptionManager.DecryptString(encrypted, PartitionMoveTestHost.EncryptionKey));
        Assert.NotEqual(encrypted, EncryptionManager.EncryptString("Server=peer;Database=Source", PartitionMoveTestHost.EncryptionKey));
        Assert.Equal("", EncryptionManager.EncryptString("", PartitionMoveTestHost.EncryptionKey));
        Assert.Null(EncryptionManager.DecryptString(null, PartitionMoveTestHost.EncryptionKey));
    }

    [Fact]
    public void Compatibility_checksum_depends_on_the_set_not_its_order()
    {
        var checksum = PartitionMoveCompatibilityChecker.GetCompatibilityChecksum(new[] { "20240101_Init", "20240301_Jobs" });

        Assert.Matches("^[0-9a-f]{64}$", checksum);
        Assert.Equal(checksum, PartitionMoveCompatibilityChecker.GetCompatibilityChecksum(new[] { "20240301_Jobs", "20240101_Init" }));
        Assert.NotEqual(checksum, PartitionMoveCompatibilityChecker.GetCompatibilityChecksum(new[] { "20240101_Init" }));
    }

    [Fact]
    public async Task Callback_posts_json_and_a_refused_one_throws_with_status_and_body()
    {
        using var host = new PartitionMoveTestHost();
        var client = host.Services.GetRequiredService<IMoveServiceClient>();

        await client.CallBackAsync(CallBack, new { Status = "completed" });
        host.Callbacks.Status = HttpStatusCode.Conflict;
        var error = await Assert.ThrowsAsync<BadServiceResponseException>(() => client.CallBackAsync(CallBack));

        Assert.Equal((HttpMethod.Post, CallBack, "{\"Status\":\"completed\"}"), host.Callbacks.Requests[0]);
        Assert.Equal("null", host.Callbacks.Requests[1].Body);
        Assert.Equal($"MoveService request failed method=POST uri={CallBack} responseCode=Conflict content=callback refused", error.Message);
    }

    [Fact]
    public async Task State_repository_marks_reads_and_cleans_a_partition_state()
    {
        using var host = new PartitionMoveTestHost();
        using var scope = host.Services.CreateScope();
        var repository = scope.ServiceProvider.GetRequiredService<IPartitionStateRepository>();

        Assert.Null(await repository.GetStateAsync(Partition));
        await repository.MarkStateAsync(Partition, PartitionState.Maintenance);
        await repository.MarkStateAsync(Partition, PartitionState.Moved);

        Assert.Equal(PartitionState.Moved, await repository.GetStateAsync(Partition));
        Assert.NotNull(host.StatusOf(Partition).UpdatedAt);
        Assert.Empty(await repository.GetAppliedMigrationsAsync());
        await repository.CleanStateAsync(Partition);
        await repository.CleanStateAsync(Partition);
        Assert.Null(host.StatusOf(Partition));
    }

    [Fact]
    public async Task Pre_maintenance_copies_the_included_tables_from_the_peer_into_this_database()
    {
        using var host = new PartitionMoveTestHost(s => s.Configure<PreMaintenanceOnDestinationConfiguration>(c =>
        {
            c.PropertiesApiEncryptionKey = PartitionMoveTestHost.EncryptionKey;
            c.DatabaseConnectionString = "Server=here;Database=Destination";
            c.BatchSize = 250;
            c.IncludedTables = new HashSet<string> { "[dbo].[Tags]" };
            c.PartitionIdColumns = new Dictionary<string, string> { ["[dbo].[Tags]"] = "PartitionId" };
        }));

        var result = await host.RunActivityAsync<PreMaintenanceOnDestinationActivity>(Args(new PreMaintenanceOnDestinationArgs { PeerProperties = PeerProperties(PartitionMoveTestHost.EncryptionKey) }));

        Assert.Equal("\"ok\"", result);
        Assert.Equal(new[] { "Server=peer;Database=Source" }, host.Contexts.ConnectionStrings);
        var copy = Assert.Single(host.Replicator.Copies).Parameters;
        Assert.Equal(("[dbo].[Tags]", "Server=peer;Database=Source", "Server=here;Database=Destination", 250, "move-7", "PartitionId"),
            (copy.Table.FullTableName, copy.ConnectionStringSource, copy.ConnectionStringTarget, copy.MaxRowsPerBatch, copy.OperationId, copy.PartitionIdColumn));
        Assert.Empty(host.WatermarkCleaner.Cleans);
    }

    [Fact]
    public async Task Data_move_copies_every_table_but_the_excluded_and_clears_the_watermarks()
    {
        using var host = new PartitionMoveTestHost(s => s.Configure<DataMoveOnDestinationConfiguration>(c =>
        {
            c.PropertiesApiEncryptionKey = PartitionMoveTestHost.EncryptionKey;
            c.DatabaseConnectionString = "Server=here;Database=Destination";
            c.BatchSize = 1000;
            c.ExcludedTables = new HashSet<string> { "[dbo].[PartitionMoveStatus]" };
            c.PartitionIdColumns = new Dictionary<string, string>();
        }));

        await host.RunActivityAsync<DataMoveOnDestinationActivity>(Args(new DataMoveOnDestinationArgs { PeerProperties = PeerProperties(PartitionMoveTestHost.EncryptionKey) }));

        Assert.Equal(4, host.Replicator.Copies.Count);
        Assert.DoesNotContain(host.Replicator.Copies, c => c.Parameters.Table.Name == "PartitionMoveStatus");
        Assert.All(host.Replicator.Copies, c => Assert.Equal("Server=peer;Database=Source", c.Parameters.ConnectionStringSource));
        Assert.Equal(("Server=here;Database=Destination", Partition), Assert.Single(host.WatermarkCleaner.Cleans));
    }

    [Fact]
    public async Task Peer_properties_without_a_connection_string_fail_the_copy_before_any_database_is_opened()
    {
        using var host = new PartitionMoveTestHost(s => s.Configure<DataMoveOnDestinationConfiguration>(c =>
        {
            c.PropertiesApiEncryptionKey = PartitionMoveTestHost.EncryptionKey;
            c.PartitionIdColumns = new Dictionary<string, string>();
        }));

        var error = await Assert.ThrowsAsync<TaskFailureException>(() => host.RunActivityAsync<DataMoveOnDestinationActivity>(Args(new DataMoveOnDestinationArgs { PeerProperties = new Dictionary<string, string>() })));

        Assert.IsType<KeyNotFoundException>(error.InnerException);
        Assert.Empty(host.Contexts.ConnectionStrings);
        Assert.Empty(host.Replicator.Copies);
    }

    [Fact]
    public async Task Delete_on_source_and_rollback_on_destination_clean_this_database()
    {
        var columns = new Dictionary<string, string> { ["[dbo].[Orders]"] = "PartitionKey" };
        using var host = new PartitionMoveTestHost(s =>
        {
            s.Configure<DeleteOnSourceConfiguration>(c => { c.DatabaseConnectionString = "Server=here;Database=Source"; c.PartitionIdColumns = columns; });
            s.Configure<RollbackOnDestinationConfiguration>(c =>
            {
                c.DatabaseConnectionString = "Server=here;Database=Destination";
                c.ExcludedTables = new HashSet<string> { "[dbo].[Tags]" };
                c.PartitionIdColumns = columns;
            });
        });

        await host.RunActivityAsync<DeleteOnSourceActivity>(Args(new BaseArgs()));
        var deleted = host.Cleaner.Cleans.ToList();
        host.Cleaner.Cleans.Clear();
        await host.RunActivityAsync<RollbackOnDestinationActivity>(Args(new BaseArgs()));

        Assert.Equal(5, deleted.Count);
        Assert.All(deleted, c => Assert.Equal(("Server=here;Database=Source", "move-7", Partition), (c.ConnectionStringSource, c.OperationId, c.PartitionId)));
        Assert.Equal("PartitionKey", deleted.Single(c => c.Table.Name == "Orders").PartitionIdColumn);
        Assert.Equal(4, host.Cleaner.Cleans.Count);
        Assert.All(host.Cleaner.Cleans, c => Assert.Equal("Server=here;Database=Destination", c.ConnectionStringSource));
        Assert.Equal(new[] { "Server=here;Database=Source", "Server=here;Database=Destination" }, host.Contexts.ConnectionStrings);
    }

    [Fact]
    public async Task State_steps_mark_maintenance_and_deleted_and_rollback_clears_the_state()
    {
        using var host = new PartitionMoveTestHost();

        await host.RunActivityAsync<MaintenanceOnSourceActivity>(Args(new BaseArgs()));
        await host.RunActivityAsync<MaintenanceOnSourceMarkStateActivity>(Args(new BaseArgs()));
        Assert.Equal(PartitionState.Maintenance, host.StatusOf(Partition).PartitionState);
        await host.RunActivityAsync<DeleteOnSourceMarkStateActivity>(Args(new BaseArgs()));
        Assert.Equal(PartitionState.Deleted, host.StatusOf(Partition).PartitionState);
        await host.RunActivityAsync<RollbackOnDestinationCleanStateActivity>(Args(new BaseArgs()));
        Assert.Null(host.StatusOf(Partition));
    }

    private class StrictStateRepository : PartitionStateRepository<MoveTestDbContext>
    {
        public StrictStateRepository(MoveTestDbContext dbContext) : base(dbContext)
        {
        }

        public override Task ValidatePartitionDataAsync(Guid partitionId, CancellationToken ct = default)
            => throw new InvalidOperationException($"partition {partitionId} has orphaned rows");
    }

    [Fact]
    public async Task Maintenance_fails_when_the_service_finds_the_partition_data_inconsistent()
    {
        using var host = new PartitionMoveTestHost(s => s.AddScoped<IPartitionStateRepository, StrictStateRepository>());

        var error = await Assert.ThrowsAsync<TaskFailureException>(() => host.RunActivityAsync<MaintenanceOnSourceActivity>(Args(new BaseArgs())));

        Assert.Equal($"partition {Partition} has orphaned rows", error.Message);
    }

    [Fact]
    public async Task Callback_steps_report_their_outcome_to_the_coordinator()
    {
        using var host = new PartitionMoveTestHost();

        await host.RunActivityAsync<PreMaintenanceOnDestinationCallbackActivity>(Args(new PreMaintenanceOnDestinationArgs()));
        await host.RunActivityAsync<DataMoveOnDestinationCallbackActivity>(Args(new DataMoveOnDestinationArgs()));
        await host.RunActivityAsync<MaintenanceOnSourceCallbackActivity>(Args(new BaseArgs()));
        await host.RunActivityAsync<DeleteOnSourceCallbackActivity>(Args(new BaseArgs()));
        await host.RunActivityAsync<RollbackOnDestinationCallbackActivity>(Args(new BaseArgs()));
        await host.RunActivityAsync<FailFastCallbackActivity>(Args(new BaseArgs()));
        await host.RunActivityAsync<FailFastCallbackWithReasonActivity>(Args(new FailFastCallbackArgs { Reason = "copy failed" }));

        Assert.All(host.Callbacks.Requests, r => Assert.Equal(CallBack, r.Uri));
        var bodies = host.Callbacks.Requests.Select(r => JObject.Parse(r.Body)).ToList();
        Assert.Equal(new[] { true, true, true, true, true, false, false }, bodies.Select(b => (bool)b["Success"]));
        Assert.All(bodies, b => Assert.Equal("completed", (string)b["Status"]));
        Assert.Equal("ok-sql-acid", (string)bodies[1]["DataVerificationCheckSum"]);
        Assert.Equal("copy failed", (string)bodies[6]["Reason"]);
    }

    [Fact]
    public async Task A_refused_callback_fails_its_step()
    {
        using var host = new PartitionMoveTestHost();
        host.Callbacks.Status = HttpStatusCode.InternalServerError;

        var error = await Assert.ThrowsAsync<TaskFailureException>(() => host.RunActivityAsync<DeleteOnSourceCallbackActivity>(Args(new BaseArgs())));

        Assert.StartsWith("MoveService request failed method=POST", error.Message);
    }

    public static TheoryData<TaskOrchestration, BaseArgs, string[]> Phases => new()
    {
        { new PreMaintenanceOnDestinationOrchestration(), new PreMaintenanceOnDestinationArgs(), new[] { "PreMaintenanceOnDestinationActivity", "PreMaintenanceOnDestinationCallbackActivity" } },
        { new MaintenanceOnSourceOrchestration(), new BaseArgs(), new[] { "MaintenanceOnSourceActivity", "MaintenanceOnSourceMarkStateActivity", "MaintenanceOnSourceCallbackActivity" } },
        { new DataMoveOnDestinationOrchestration(), new DataMoveOnDestinationArgs(), new[] { "DataMoveOnDestinationActivity", "DataMoveOnDestinationServiceSpecificActivity", "DataMoveOnDestinationCallbackActivity" } },
        { new DeleteOnSourceOrchestration(), new BaseArgs(), new[] { "DeleteOnSourceActivity", "DeleteOnSourceServiceSpecificActivity", "DeleteOnSourceMarkStateActivity", "DeleteOnSourceCallbackActivity" } },
        { new RollbackOnDestinationOrchestration(), new BaseArgs(), new[] { "RollbackOnDestinationActivity", "RollbackOnDestinationCleanStateActivity", "RollbackOnDestinationServiceSpecificActivity", "RollbackOnDestinationCallbackActivity" } },
    };

    private static Task<string> Run(TaskOrchestration orchestration, OrchestrationContext context, BaseArgs input)
        => orchestration switch
        {
            PreMaintenanceOnDestinationOrchestration o => o.RunTask(context, (PreMaintenanceOnDestinationArgs)input),
            DataMoveOnDestinationOrchestration o => o.RunTask(context, (DataMoveOnDestinationArgs)input),
            TaskOrchestration<string, BaseArgs> o => o.RunTask(context, input),
            TaskOrchestration<string, BaseArgs, string, string> o => o.RunTask(context, input),
            _ => throw new ArgumentException(orchestration.GetType().Name),
        };

    [Theory]
    [MemberData(nameof(Phases))]
    public async Task Each_phase_runs_its_steps_in_order_and_a_failed_step_reports_its_reason(TaskOrchestration orchestration, BaseArgs input, string[] steps)
    {
        Args(input);
        var context = new RecordingOrchestrationContext();

        Assert.Equal("ok", await Run(orchestration, context, input));
        Assert.Equal(steps, context.Scheduled.Select(s => s.Name));
        Assert.All(context.Scheduled, s => Assert.Same(input, s.Input));
        Assert.All(steps, s => Assert.Equal(s, typeof(Activities).GetField(s)!.GetValue(null)));

        var failing = new RecordingOrchestrationContext { FailingStep = steps[0] };
        await Assert.ThrowsAsync<InvalidOperationException>(() => Run(orchestration, failing, input));
        Assert.Equal(new[] { steps[0], "FailFastCallbackWithReasonActivity" }, failing.Scheduled.Select(s => s.Name));
        var reason = Assert.IsType<FailFastCallbackArgs>(failing.Scheduled[1].Input);
        Assert.Equal((CallBack, Partition, "move-7", $"{steps[0]} failed"), (reason.CallBackUrl, reason.PartitionId, reason.MigrationCorrelationId, reason.Reason));
    }
}
