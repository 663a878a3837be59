extern alias Retention105;

using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using Abp.Events.Bus.Entities;
using Enterprise.Tests.P007;
using Newtonsoft.Json.Linq;
using UiPath.Orchestrator.Application.Reports;
using Retention105::UiPath.Orchestrator.Retention;
using Retention105::UiPath.Orchestrator.Retention.Abstractions;
using Retention105::UiPath.Orchestrator.Retention.Orchestrator.Retention.Core.Releases.Models;
using Retention105::UiPath.Orchestrator.Retention.Queues;
using Retention105::UiPath.Orchestrator.Retention.Queues.Features;
using Retention105::UiPath.Orchestrator.Retention.Queues.Workers;
using Retention105::UiPath.Orchestrator.Retention.Releases;
using Retention105::UiPath.Orchestrator.Retention.Releases.Workers;
using UiPath.Orchestrator.Core.Alerts;
using UiPath.Orchestrator.Core.BackgroundTasks;
using UiPath.Orchestrator.Core.Exceptions;
using UiPath.Orchestrator.Core.Model;
using UiPath.Orchestrator.Core.Model.Blobs;
using UiPath.Orchestrator.Core.Model.Queues;
using UiPath.Orchestrator.DataContracts;
using UiPath.Orchestrator.DataContracts.Queues;
using UiPath.Orchestrator.Resources.Server;
using UiPath.Storage.Client;
using Xunit;

namespace Enterprise.Tests.P105;

public sealed class RetentionTests : IDisposable
{
    private readonly RetentionTestHost _host = new();

    public void Dispose() => _host.Dispose();

    private static IUiBackgroundTaskRuntimeInfoBase Task(int? tenantId) =>
        Proxy.Of<IUiBackgroundTaskRuntimeInfoBase>(call => call.Method.Name == "get_TenantId" ? tenantId : null);

    private static RetentionPolicyTaskArgs Args(params long[] ids) => new() { ResourceIds = ids };

    private UiQueueDefinition AddQueue(string name, bool unique = false, bool encrypted = false)
    {
        var queue = new UiQueueDefinition { Name = name, Key = Guid.NewGuid(), EnforceUniqueReference = unique, Encrypted = encrypted, OrganizationUnitId = 7, CreationTime = DateTime.UtcNow };
        _host.Context.QueueDefinitions.Add(queue);
        _host.Context.SaveChanges();
        return queue;
    }

    private UiBucket AddBucket()
    {
        var bucket = new UiBucket { TenantId = 1, Identifier = Guid.NewGuid(), Name = "archive", CreationTime = DateTime.UtcNow };
        _host.Context.Buckets.Add(bucket);
        _host.Context.SaveChanges();
        _host.Storage.CreateBucketAsync(new StorageBucket(bucket.Identifier.ToString("N")));
        return bucket;
    }

    private void StageDeleted(UiQueueDefinition queue, int count)
    {
        for (var i = 0; i < count; i++)
        {
            _host.Context.DeletableQueueItems.Add(new UiDeletableQueueItem
            {
                Timestamp = DateTime.UtcNow, TenantId = 1, QueueDefinitionId = queue.Id, QueueItemId = 100 + i, QueueItemKey = Guid.NewGuid(),
                Reference = "ref, " + i, Status = ProcessingStatus.Successful, StartProcessing = new DateTime(2024, 1, 5, 10, 30, 0),
            });
        }

        _host.Context.SaveChanges();
    }

    private void StageArchivable(UiQueueDefinition queue, int count)
    {
        for (var i = 0; i < count; i++)
        {
            _host.Context.ArchivableQueueItems.Add(new UiArchivableQueueItem
            {
                TenantId = 1, QueueDefinitionId = queue.Id, QueueItemId = 200 + i, QueueItemKey = Guid.NewGuid(), Reference = "a" + i,
                Status = ProcessingStatus.Failed, SpecificData = "secret" + i,
            });
        }

        _host.Context.SaveChanges();
    }

    private static Dictionary<string, string> ReadZip(byte[] content)
    {
        using var archive = new ZipArchive(new MemoryStream(content));
        return archive.Entries.ToDictionary(e => e.FullName, e => new StreamReader(e.Open()).ReadToEnd());
    }

    private List<(string Key, Dictionary<string, string> Entries)> Written(string prefix) => _host.Storage.Items
        .Where(i => i.Key.StartsWith(prefix, StringComparison.Ordinal))
        .Select(i => (i.Key, ReadZip(i.Value)))
        .ToList();

    [Fact]
    public async Task Queue_deletion_writes_the_deleted_items_record_into_tenant_storage_batch_by_batch_then_clears_the_staged_rows()
    {
        var queue = AddQueue("Invoices", unique: true);
        StageDeleted(queue, 3);
        _host.Options<Retention105::UiPath.Orchestrator.Retention.Queues.RetentionDeletionOptions>().WriteBatchSize = 2;
        var handler = _host.Resolve<QueueDeleteRetentionPolicyTaskHandler>();

        var result = await RetentionTestHost.InTaskAsync(() => handler.ExecuteAsync(Args(queue.Id), Task(1)));

        Assert.Same(UiPath.Scheduler.Core.BackgroundTasks.BackgroundTaskResult.Ok, result);
        Assert.Empty(_host.Context.DeletableQueueItems.ToList());
        var files = Written($"tenant1:Deleted/Queues/Queue-{queue.Key}/");
        Assert.Equal(2, files.Count);
        var rows = files.SelectMany(f => f.Entries["data.csv"].Split("\r\n", StringSplitOptions.RemoveEmptyEntries).Skip(1)).ToList();
        Assert.Equal(3, rows.Count);
        Assert.Contains(rows, r => r.StartsWith("100,") && r.Contains("\"ref, 0\",Successful") && r.Contains("2024-01-05 10:30:00"));
        var header = files[0].Entries["data.csv"].Split("\r\n")[0];
        Assert.StartsWith(string.Join(",", Resource.QueueItemId, Resource.QueueItemKey, Resource.Reference, Resource.Status, Resource.Created, Resource.Started, Resource.Ended), header);
        var metadata = JObject.Parse(files[0].Entries["metadata.json"]);
        Assert.Equal("Invoices", (string)metadata["queue-name"]);
        Assert.Equal(30, (int)metadata["retention-period"]);
        Assert.Contains(_host.Audit.Entries, e => (string)e.Values["Step"] == "Delete" && e.EntityId == queue.Id);
        Assert.Equal(2, _host.Audit.Entries.Count(e => (string)e.Values["Step"] == "Cleanup"));
    }

    [Fact]
    public async Task Queue_deletion_writes_no_record_for_queues_without_unique_references_and_stops_when_the_lease_is_lost()
    {
        var first = AddQueue("Plain");
        var second = AddQueue("Other");
        StageDeleted(first, 3);
        StageDeleted(second, 1);
        _host.Options<Retention105::UiPath.Orchestrator.Retention.Queues.RetentionDeletionOptions>().WriteBatchSize = 2;
        var handler = _host.Resolve<QueueDeleteRetentionPolicyTaskHandler>();

        await RetentionTestHost.InTaskAsync(() => handler.ExecuteAsync(Args(first.Id, second.Id), Task(1)), leases: 0);

        Assert.Empty(_host.Storage.Items);
        var left = _host.Context.DeletableQueueItems.ToList();
        Assert.Equal(new[] { first.Id, second.Id }, left.Select(x => x.QueueDefinitionId).OrderBy(x => x));
    }

    [Fact]
    public async Task Retention_tasks_need_a_tenant()
    {
        var handler = _host.Resolve<QueueDeleteRetentionPolicyTaskHandler>();

        await Assert.ThrowsAsync<InvalidOperationException>(() => handler.ExecuteAsync(Args(1), Task(null)));
    }

    [Fact]
    public async Task Queue_archiving_uploads_unprotected_items_into_the_settings_bucket_and_deletes_them()
    {
        var queue = AddQueue("Secure", encrypted: true);
        var bucket = AddBucket();
        _host.Context.QueueRetentionSettings.Add(new UiQueueRetentionSetting { TenantId = 1, QueueDefinitionId = queue.Id, Action = RetentionAction.Archive, Period = 10, BucketId = bucket.Id, CreationTime = DateTime.UtcNow });
        _host.Context.SaveChanges();
        StageArchivable(queue, 2);
        _host.Features.Enabled["Queues.RetentionWorkers.Enabled"] = true;
        var handler = _host.Resolve<QueueArchiveRetentionPolicyTaskHandler>();

        await RetentionTestHost.InTaskAsync(() => handler.ExecuteAsync(Args(queue.Id), Task(1)));

        var file = Assert.Single(Written($"{bucket.Identifier:N}:Archive/Queues/Queue-{queue.Key}/"));
        Assert.Contains("plain:secret0", file.Entries["data.csv"]);
        Assert.Empty(_host.Context.ArchivableQueueItems.ToList());
        Assert.Contains(_host.Audit.Entries, e => (string)e.Values["Step"] == "Archive" && ((string)e.Values["Path"]).StartsWith("Archive/Queues/"));
    }

    [Fact]
    public async Task Queue_archiving_into_a_removed_bucket_drops_the_setting_alerts_the_tenant_and_goes_on_with_the_next_queue()
    {
        var gone = AddQueue("Gone");
        var next = AddQueue("Next");
        _host.Context.QueueRetentionSettings.Add(new UiQueueRetentionSetting { TenantId = 1, QueueDefinitionId = gone.Id, Action = RetentionAction.Archive, BucketId = 999, CreationTime = DateTime.UtcNow });
        _host.Context.SaveChanges();
        StageArchivable(gone, 1);
        StageArchivable(next, 1);
        _host.Features.Enabled["Queues.RetentionWorkers.Enabled"] = true;
        var handler = _host.Resolve<QueueArchiveRetentionPolicyTaskHandler>();

        await RetentionTestHost.InTaskAsync(() => handler.ExecuteAsync(Args(gone.Id, next.Id), Task(1)));

        Assert.Empty(_host.Context.QueueRetentionSettings.ToList());
        var alert = Assert.Single(_host.Notifications.Published);
        Assert.Equal(NotificationNames.QueueRetentionFailed, alert.Name);
        var data = Assert.IsType<QueueRetentionAlert>(alert.Data);
        Assert.Equal(("Gone", "Shared/Finance", RetentionAction.Archive), (data.QueueDefinitionName, data.FolderFullyQualifiedName, data.RetentionAction));
        Assert.Contains("no longer exists", data.Message);
        // The first queue's item stays; the next queue (no setting: delete without archive) is cleared.
        Assert.Equal(gone.Id, Assert.Single(_host.Context.ArchivableQueueItems.ToList()).QueueDefinitionId);
    }

    [Fact]
    public async Task Queue_archiving_does_nothing_while_the_feature_is_off()
    {
        var queue = AddQueue("Off");
        StageArchivable(queue, 1);
        var handler = _host.Resolve<QueueArchiveRetentionPolicyTaskHandler>();

        var result = await handler.ExecuteAsync(Args(queue.Id), Task(1));

        Assert.Same(UiPath.Scheduler.Core.BackgroundTasks.BackgroundTaskResult.Ok, result);
        Assert.Single(_host.Context.ArchivableQueueItems.ToList());
    }

    [Fact]
    public async Task Process_archiving_in_phase_two_archives_completed_jobs_into_the_bucket_and_deletes_their_media()
    {
        var release = new UiRelease { Key = Guid.NewGuid(), Name = "Payroll", CreationTime = DateTime.UtcNow };
        _host.Context.Releases.Add(release);
        var bucket = AddBucket();
        _host.Context.ReleaseRetentionSettings.Add(new UiReleaseRetentionSetting { TenantId = 1, Release = release, Action = RetentionAction.Archive, Period = 5, BucketId = bucket.Id, CreationTime = DateTime.UtcNow });
        var media = new StorageLocation { Bucket = new StorageBucket("tenant1"), Key = "media.mp4" };
        await _host.Storage.WriteObjectAsync(media, new MemoryStream(new byte[] { 1 }));
        _host.Context.SaveChanges();
        _host.Context.ArchivableJobs.Add(new UiArchivableJob { TenantId = 1, ReleaseId = release.Id, JobId = 5, JobKey = Guid.NewGuid(), State = JobState.Successful, History = "Target State: Successful", RetentionStatus = RetentionStatus.Completed, ExecutionMediaStorageLocation = Newtonsoft.Json.JsonConvert.SerializeObject(media) });
        _host.Context.ArchivableJobs.Add(new UiArchivableJob { TenantId = 1, ReleaseId = release.Id, JobId = 6, JobKey = Guid.NewGuid(), State = JobState.Faulted, RetentionStatus = RetentionStatus.Pending });
        _host.Context.SaveChanges();
        _host.Features.Values["Features.JobsDataArchivingPhase"] = 2;
        var handler = _host.Resolve<ReleaseArchiveRetentionPolicyTaskHandler>();

        await RetentionTestHost.InTaskAsync(() => handler.ExecuteAsync(Args(release.Id), Task(1)));

        var file = Assert.Single(Written($"{bucket.Identifier:N}:Archive/Releases/Release-{release.Key}/"));
        Assert.Contains("Target State: Successful", file.Entries["data.csv"]);
        Assert.Equal("Payroll", (string)JObject.Parse(file.Entries["metadata.json"])["process-name"]);
        Assert.False(await _host.Storage.ObjectExistsAsync(media));
        Assert.Equal(6, Assert.Single(_host.Context.ArchivableJobs.ToList()).JobId);
    }

    [Fact]
    public async Task Process_deletion_records_the_deleted_jobs_in_tenant_storage()
    {
        var release = new UiRelease { Key = Guid.NewGuid(), Name = "Billing", CreationTime = DateTime.UtcNow };
        _host.Context.Releases.Add(release);
        _host.Context.SaveChanges();
        _host.Context.DeletableJobs.Add(new UiDeletableJob { TenantId = 1, ReleaseId = release.Id, JobId = 9, JobKey = Guid.NewGuid(), State = JobState.Stopped, RetentionStatus = RetentionStatus.Completed, EndTime = new DateTime(2024, 2, 1, 8, 0, 0) });
        _host.Context.SaveChanges();
        var handler = _host.Resolve<ReleaseDeleteRetentionPolicyTaskHandler>();

        await RetentionTestHost.InTaskAsync(() => handler.ExecuteAsync(Args(release.Id), Task(1)));

        var file = Assert.Single(Written($"tenant1:Deleted/Releases/Release-{release.Key}/"));
        Assert.Contains("9,", file.Entries["data.csv"]);
        Assert.Contains("2024-02-01 08:00:00", file.Entries["data.csv"]);
        Assert.Equal(120, (int)JObject.Parse(file.Entries["metadata.json"])["retention-period"]);
        Assert.Empty(_host.Context.DeletableJobs.ToList());
    }

    [Fact]
    public async Task Deleting_a_queue_or_a_bucket_removes_the_retention_settings_that_point_at_it()
    {
        var queue = AddQueue("Q");
        var bucket = AddBucket();
        var release = new UiRelease { Key = Guid.NewGuid(), Name = "R", CreationTime = DateTime.UtcNow };
        _host.Context.Releases.Add(release);
        _host.Context.QueueRetentionSettings.Add(new UiQueueRetentionSetting { TenantId = 1, QueueDefinitionId = queue.Id, CreationTime = DateTime.UtcNow });
        _host.Context.ReleaseRetentionSettings.Add(new UiReleaseRetentionSetting { TenantId = 1, Release = release, BucketId = bucket.Id, CreationTime = DateTime.UtcNow });
        _host.Context.SaveChanges();

        await _host.Resolve<QueueArchivingEventHandler>().HandleEventAsync(new EntityDeletingEventData<UiQueueDefinition>(queue));
        await _host.Resolve<ReleaseRetentionSettingsDeleteEventHandlers>().HandleEventAsync(new EntityDeletingEventData<UiBucket>(bucket));
        _host.Context.SaveChanges();

        Assert.Empty(_host.Context.QueueRetentionSettings.ToList());
        Assert.Empty(_host.Context.ReleaseRetentionSettings.ToList());
    }

    [Fact]
    public async Task Processing_enqueues_one_task_per_tenant_with_the_feature_on_for_its_staged_resources()
    {
        var queue = AddQueue("Staged");
        StageDeleted(queue, 2);
        _host.Context.DeletableQueueItems.Add(new UiDeletableQueueItem { TenantId = 2, QueueDefinitionId = 77, Timestamp = DateTime.UtcNow });
        _host.Context.SaveChanges();
        _host.Features.Enabled["Queues.RetentionWorkers.Enabled"] = true;
        var deleter = _host.Resolve<QueueItemDeleter>();

        await deleter.ProcessAsync(default);

        Assert.Equal(2, _host.Enqueued.Count);
        var first = _host.Enqueued.Single(e => (int)e.Options.TenantId.Value == 1);
        Assert.Equal(typeof(QueueDeleteRetentionPolicyTaskHandler), first.Handler);
        Assert.Equal(new[] { queue.Id }, ((RetentionPolicyTaskArgs)first.Args).ResourceIds);
        Assert.Equal(UiPath.Scheduler.Core.BackgroundTasks.BackgroundTaskPriority.VeryLow, first.Options.Priority);
    }

    [Fact]
    public async Task Process_retention_stays_off_before_phase_two_and_its_requests_before_phase_one()
    {
        _host.Context.DeletableJobs.Add(new UiDeletableJob { TenantId = 1, ReleaseId = 3, RetentionStatus = RetentionStatus.Completed });
        _host.Context.SaveChanges();
        _host.Features.Values["Features.JobsDataArchivingPhase"] = 1;

        await _host.Resolve<JobDeleter>().ProcessAsync(default);

        Assert.Empty(_host.Enqueued);
        await ReleaseFeatureExtensions.EnsureReleaseRetentionFeatureActiveAsync(_host.Features);
        _host.Features.Values["Features.JobsDataArchivingPhase"] = 0;
        await Assert.ThrowsAsync<BadRequestException>(() => ReleaseFeatureExtensions.EnsureReleaseRetentionFeatureActiveAsync(_host.Features));
        await Assert.ThrowsAsync<NotFoundException>(() => QueueFeatureExtensions.EnsureRetentionFeatureActiveAsync(_host.Features));
        _host.Features.Enabled["Features.QueuesDataArchivingPhase2.Enabled"] = true;
        await QueueFeatureExtensions.EnsureRetentionFeatureActiveAsync(_host.Features);
    }

    [Fact]
    public async Task A_queues_retention_setting_is_set_read_and_unset_within_the_policys_range()
    {
        var mapper = new AutoMapper.MapperConfiguration(cfg => cfg.AddProfile<QueueRetentionMapping>()).CreateMapper();
        var service = new QueueRetentionService(_host.Context, _host.Features, mapper, Abp.Runtime.Session.NullAbpSession.Instance, _host.Resolve<Microsoft.Extensions.Options.IOptionsMonitor<QueueRetentionPolicyOptions>>());
        var queue = AddQueue("Orders");

        await Assert.ThrowsAsync<NotFoundException>(() => service.GetAsync(queue.Id));
        _host.Features.Enabled["Features.QueuesDataArchiving.Enabled"] = true;
        await service.SetAsync(queue.Id, new QueueRetentionSettingDto { Action = RetentionAction.Archive, Period = 90, BucketId = 4 });
        _host.Context.SaveChanges();
        await Assert.ThrowsAsync<BadRequestException>(() => service.SetAsync(queue.Id, new QueueRetentionSettingDto { Period = 181 }));

        var stored = await service.GetAsync(queue.Id);
        Assert.Equal((queue.Id, RetentionAction.Archive, (int?)90, (long?)4), (stored.QueueDefinitionId, stored.Action, stored.Period, stored.BucketId));
        await service.UnsetAsync(queue.Id);
        _host.Context.SaveChanges();
        var fallback = await service.GetAsync(queue.Id);
        Assert.Equal((RetentionAction.Delete, (int?)30), (fallback.Action, fallback.Period));
    }
}
