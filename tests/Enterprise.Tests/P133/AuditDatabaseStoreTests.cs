extern alias Retention105;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Abp.Dependency;
using Castle.MicroKernel.Registration;
using Enterprise.Tests.P007;
using Enterprise.Tests.P358;
using Enterprise.Tests.P422;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using Retention105::UiPath.Orchestrator.Retention;
using Retention105::UiPath.Orchestrator.Retention.Releases;
using Retention105::UiPath.Orchestrator.Retention.Releases.Workers;
using UiPath.Orchestrator.Application.Audit;
using UiPath.Orchestrator.Application.Dto;
using UiPath.Orchestrator.Application.Interfaces;
using UiPath.Orchestrator.Application.OData;
using UiPath.Orchestrator.Application.Reports;
using UiPath.Orchestrator.Core.Audit;
using UiPath.Orchestrator.Core.Audit.Configuration;
using UiPath.Orchestrator.Core.Interfaces.Repositories;
using UiPath.Orchestrator.Core.Model.Audit;
using UiPath.Orchestrator.Core.Model.Authentication;
using UiPath.Orchestrator.Core.Model.MultiTenancy;
using UiPath.Orchestrator.Core.Options;
using UiPath.Orchestrator.Core.Services.MultiTenancy;
using UiPath.Orchestrator.DataContracts;
using UiPath.Orchestrator.Resources.Enums;
using UiPath.Orchestrator.Resources.Server;
using Xunit;

namespace Enterprise.Tests.P133;

public class AuditDatabaseStoreTests
{
    /// <summary>
    /// The application module over the packages host, with the audit rows in memory, their
    /// navigations loaded as the data layer's includes load them.
    /// </summary>
    private sealed class Setup : IDisposable
    {
        public readonly PackagesTestHost Host = new(typeof(ApplicationPackagesTestModule));
        public readonly MemoryRepository<UiAuditLog> Logs = new();
        public readonly LinkedEntities Entities;
        public readonly MaintenanceModeOptions Maintenance = new() { Enabled = false };
        public readonly UiTenant Tenant = new() { Id = 1, CreationTime = new DateTime(2024, 1, 1) };
        public readonly List<UiUser> Users = new() { new UiUser { Id = 7, UserName = "admin" } };

        public Setup()
        {
            Entities = new LinkedEntities(Logs);
            Host.Resolve<IIocManager>().IocContainer.Register(
                Component.For<IUiPathRepository<UiAuditLog>>().Instance(new LinkedLogs(Logs, Entities, Users)),
                Component.For<IUiPathRepository<UiAuditLogEntity>>().Instance(Entities),
                Component.For<IOptions<MaintenanceModeOptions>>().Instance(Options.Create(Maintenance)));
        }

        public AuditDatabaseStore Store
        {
            get
            {
                var store = Host.Resolve<AuditDatabaseStore>();
                store.Session = Proxy.Of<IUiSession>(call => call.Method.Name == "get_TenantId" ? Host.Session.TenantId : null);
                store.TenantManager = Proxy.Of<ITenantManager>(_ => Task.FromResult(Tenant));
                return store;
            }
        }

        public void Dispose() => Host.Dispose();
    }

    private sealed class LinkedLogs : MemoryRepository<UiAuditLog, long>, IUiPathRepository<UiAuditLog>
    {
        private readonly MemoryRepository<UiAuditLog> _rows;
        private readonly LinkedEntities _entities;
        private readonly List<UiUser> _users;

        public LinkedLogs(MemoryRepository<UiAuditLog> rows, LinkedEntities entities, List<UiUser> users) => (_rows, _entities, _users) = (rows, entities, users);

        public override IQueryable<UiAuditLog> GetAll()
        {
            foreach (var log in _rows.Rows)
            {
                log.User = _users.FirstOrDefault(u => u.Id == log.UserId);
                log.Entities = _entities.Rows.Where(e => e.AuditLogId == log.Id).ToList();
            }

            return _rows.Rows.AsQueryable();
        }

        public override UiAuditLog Insert(UiAuditLog entity) => _rows.Insert(entity);

        public override UiAuditLog Update(UiAuditLog entity)
        {
            _rows.Rows[_rows.Rows.FindIndex(row => row.Id == entity.Id)] = entity;
            return entity;
        }
    }

    private sealed class LinkedEntities : MemoryRepository<UiAuditLogEntity, long>, IUiPathRepository<UiAuditLogEntity>
    {
        private readonly MemoryRepository<UiAuditLog> _logs;

        public LinkedEntities(MemoryRepository<UiAuditLog> logs) => _logs = logs;

        public override IQueryable<UiAuditLogEntity> GetAll()
        {
            Rows.ForEach(entity => entity.AuditLog = _logs.Rows.FirstOrDefault(log => log.Id == entity.AuditLogId));
            return Rows.AsQueryable();
        }
    }

    private sealed class RowsWriter : IExportWriter<AuditLogDto>
    {
        public List<string> Lines { get; } = new();

        public void WriteHeader(Stream stream) => Lines.Add("header");

        public void WriteRows(Stream stream, IEnumerable<AuditLogDto> rows) => Lines.AddRange(rows.Select(r => r.DisplayName));
    }

    private static readonly IQueryOptions<AuditLogDto, long> AllRows = new QueryOptions<AuditLogDto, long>(null);

    private static AuditLogDto Log(AuditComponent component, AuditAction action, string parameters = "{}", params AuditLogEntityDto[] entities) => new()
    {
        Component = component, Action = action, UserName = "admin", DisplayName = "Invoices", Parameters = parameters, ServiceName = "Service", MethodName = "Method",
        Entities = entities.ToList(),
    };

    private static AuditLogEntityDto Entity(string name, AuditAction action, object customData) =>
        new() { EntityName = name, Action = action, CustomData = JsonConvert.SerializeObject(customData) };

    [Fact]
    public async Task An_auditor_s_commit_is_stored_and_listed_to_its_tenant_with_its_sentence_and_entities()
    {
        using var setup = new Setup();
        var store = setup.Store;

        var auditor = new Auditor(new AuditorInfo { TenantId = 1, UserId = 7, Component = AuditComponent.Asset, Action = AuditAction.Create, ExecutionTime = new DateTime(2024, 3, 1) }, new AuditorConfiguration(), store);
        auditor.InsertEntry(new AuditorEntry { EntityName = "UiAsset", EntityId = 5, DisplayName = "Invoices", Action = AuditAction.Create, Values = new Dictionary<string, dynamic> { ["Name"] = "Invoices" } });
        await setup.Host.Request(() => auditor.CommitAsync());

        // Another tenant's record, a global one from before the tenant existed, a global one
        // after it, and a maintenance record (hidden while maintenance mode is off).
        setup.Logs.Insert(new UiAuditLog { TenantId = 2, Component = AuditComponent.Asset, DisplayName = "Other", ExecutionTime = new DateTime(2024, 3, 1), Parameters = "{}" });
        setup.Logs.Insert(new UiAuditLog { IsGlobal = true, Component = AuditComponent.Tenant, DisplayName = "Old", ExecutionTime = new DateTime(2023, 1, 1), Parameters = "{}" });
        setup.Logs.Insert(new UiAuditLog { IsGlobal = true, Component = AuditComponent.Tenant, DisplayName = "New", ExecutionTime = new DateTime(2024, 2, 1), Parameters = "{}" });
        setup.Logs.Insert(new UiAuditLog { TenantId = 1, Component = AuditComponent.Maintenance, Action = AuditAction.StartMaintenance, DisplayName = "Maintenance", ExecutionTime = new DateTime(2024, 3, 1), Parameters = "{}" });

        var listed = await setup.Host.Request(() => store.FindAllAsync(AllRows));

        Assert.Equal(new[] { "Invoices", "New" }, listed.Data.Select(d => d.DisplayName));
        Assert.Equal(2, listed.TotalEntitiesNumber);
        Assert.Equal(string.Format(Resource.Audit_Assets, "admin", Resource.Audit_UserCreated, "Invoices"), listed.Data.First().OperationText);

        var entries = await setup.Host.Request(() => store.FindEntriesAsync(listed.Data.First().Id));
        var entry = Assert.Single(entries.Data);
        Assert.Equal(("UiAsset", 5L, "{\"Name\":\"Invoices\"}"), (entry.EntityName, entry.EntityId.Value, entry.CustomData));

        setup.Maintenance.Enabled = true;
        Assert.Equal(3, (await setup.Host.Request(() => store.FindAllAsync(AllRows))).TotalEntitiesNumber);
    }

    [Fact]
    public async Task An_auditor_made_by_the_factory_and_current_on_the_provider_keeps_a_retention_step_that_the_store_lists()
    {
        using var setup = new Setup();
        var provider = setup.Host.Resolve<CallContextAuditorProvider>();
        var auditor = setup.Host.Resolve<IAuditorFactory>().CreateAuditor(
            new AuditorInfo { TenantId = 1, UserId = 7, Component = AuditComponent.DataRetentionPolicy, Action = AuditAction.Delete, DisplayName = "Invoices" }, new AuditorConfiguration());
        provider.Current = auditor;

        // The retention worker's flow inherits the auditor and writes its step through it.
        await Task.Run(() => new ReleaseRetentionAuditor(setup.Host.Resolve<CallContextAuditorProvider>())
            .AuditDeletionAsync(new UiReleaseRetentionSetting { TenantId = 1, ReleaseId = 5, Action = RetentionAction.Delete, Period = 30 }));
        await setup.Host.Request(() => provider.Current.CommitAsync());
        provider.Current = null;

        Assert.IsType<Auditor>(auditor);
        Assert.Null(provider.Current);
        var listed = Assert.Single((await setup.Host.Request(() => setup.Store.FindAllAsync(AllRows))).Data);
        Assert.Equal((string.Format(Resource.Audit_DataRetentionPolicies, "admin", Resource.Audit_UserDeleted, "Invoices"), 5L), (listed.OperationText, listed.EntityId.Value));
        var entry = Assert.Single((await setup.Host.Request(() => setup.Store.FindEntriesAsync(listed.Id))).Data);
        var values = JsonConvert.DeserializeObject<Dictionary<string, object>>(entry.CustomData);
        Assert.Equal(("ReleaseRetention", "Delete", 30L), (entry.EntityName, values["Step"], values["Period"]));
    }

    [Fact]
    public async Task An_export_writes_every_listed_row_in_batches_after_its_header()
    {
        using var setup = new Setup();
        foreach (var name in new[] { "a", "b", "c" })
        {
            setup.Logs.Insert(new UiAuditLog { TenantId = 1, DisplayName = name, Parameters = "{}" });
        }

        var writer = new RowsWriter();
        await setup.Host.Request(() => setup.Store.Export(writer, AllRows, new MemoryStream(), default));

        Assert.Equal(new[] { "header", "a", "b", "c" }, writer.Lines);
    }

    [Fact]
    public async Task An_update_rewrites_the_info_row_and_entries_without_a_tenant_take_the_session_s()
    {
        using var setup = new Setup();
        var store = setup.Store;
        var info = new AuditorInfo { TenantId = 3, Component = AuditComponent.Queue, Action = AuditAction.Create, DisplayName = "Q" };

        var id = await setup.Host.Request(() => Task.FromResult(store.InsertInfo(info)));
        info.Id = id;
        info.DisplayName = "Q2";
        await setup.Host.Request(() => { store.UpdateInfo(info); return Task.CompletedTask; });
        await setup.Host.Request(() => store.InsertEntriesAsync(new[] { new AuditorEntry { EntityName = "UiQueue", Values = new Dictionary<string, dynamic>() } }, id));
        await setup.Host.Request(() => store.InsertEntriesAsync(Array.Empty<AuditorEntry>(), id));

        Assert.Equal(("Q2", 3), (Assert.Single(setup.Logs.Rows).DisplayName, setup.Logs.Rows[0].TenantId.Value));
        Assert.Equal((1, id), (Assert.Single(setup.Entities.Rows).TenantId.Value, setup.Entities.Rows[0].AuditLogId.Value));
    }

    [Fact]
    public void Sentences_name_counts_paths_and_feeds_from_the_record_s_parameters_and_entities()
    {
        Assert.Equal(string.Format(Resource.Audit_StopJobs, "admin", Resource.Audit_UserKilled, 3), AuditDatabaseStore.GetOperationText(Log(AuditComponent.Job, AuditAction.Stop, "{\"stopJobsParameters\":{\"jobIds\":[1,2,3],\"strategy\":2}}")));
        Assert.Equal(string.Format(Resource.Audit_StopJobs, "admin", Resource.Audit_UserStopped, 1), AuditDatabaseStore.GetOperationText(Log(AuditComponent.Job, AuditAction.Stop, "{\"jobId\":4,\"stopJobParameters\":{\"strategy\":1}}")));
        Assert.Equal(string.Format(Resource.Audit_BulkDeleteMachines, "admin", Resource.Audit_UserDeleted, 2), AuditDatabaseStore.GetOperationText(Log(AuditComponent.Machine, AuditAction.Delete, "{\"machinesDeleteBulk\":{\"machineIds\":[4,5]}}").WithMethod("DeleteBulk")));
        Assert.Equal(string.Format(Resource.Audit_Folders_Move, "admin", "Invoices", Resource.Audit_Folders_FirstLevel, "Finance/2024"), AuditDatabaseStore.GetOperationText(
            Log(AuditComponent.Folder, AuditAction.FolderMoved, "{}", Entity("UiOrganizationUnit", AuditAction.FolderMoved, new { PreviousPath = "Invoices", CurrentPath = "Finance/2024/Invoices" }))));
        Assert.Equal(string.Format(Resource.Audit_FolderDelete, "admin", AuditAction.Delete, "Invoices", Resource.Audit_FolderDeleteStillRunningJobs), AuditDatabaseStore.GetOperationText(
            Log(AuditComponent.Folder, AuditAction.Delete, "{}", Entity("UiOrganizationUnit", AuditAction.Delete, new { ErrorCode = ErrorCode.LingeringRuntimesFoundInFolder }))));
        Assert.Equal(string.Format(Resource.Audit_StartJobs_DynamicAllocation, "admin", 4, "Invoices"), AuditDatabaseStore.GetOperationText(
            Log(AuditComponent.Process, AuditAction.Start, "{\"startJobParameters\":{\"startInfo\":{\"Strategy\":\"ModernJobsCount\",\"JobsCount\":4}}}")));
        Assert.Equal(string.Format(Resource.Audit_Users, "admin", Resource.Audit_UserChangedStatus, "Invoices"), AuditDatabaseStore.GetOperationText(Log(AuditComponent.User, AuditAction.ChangeStatus, "not json")));
        Assert.Equal(string.Empty, AuditDatabaseStore.GetOperationText(Log(AuditComponent.Monitoring, AuditAction.Update)));
        Assert.Throws<ArgumentException>(() => AuditDatabaseStore.GetOperationText(Log(AuditComponent.Tenants, AuditAction.Update)));
    }

    [Fact]
    public void An_ordinary_tenant_update_is_worded_with_the_tenant_s_name()
    {
        Assert.Equal(string.Format(Resource.Audit_Tenant, "admin", Resource.Audit_UserUpdated, "Invoices"),
            AuditDatabaseStore.GetOperationText(Log(AuditComponent.Tenant, AuditAction.Update)));
    }

    [Theory]
    [InlineData("ProcessFolder", null, "admin uploaded the package Invoices to a folder feed.")]
    [InlineData("ProcessFolder", false, "admin uploaded the package Invoices to their personal workspace.")]
    [InlineData("LibraryFolder", true, "admin uploaded the package Invoices to an explored personal workspace.")]
    [InlineData("Library", null, "admin uploaded the package Invoices to the tenant feed.")]
    [InlineData("Unknown", null, "admin uploaded the package Invoices.")]
    public void A_package_upload_is_worded_by_the_feed_the_packages_manager_recorded(string feedPurpose, bool? isExplored, string expected)
    {
        var values = new Dictionary<string, object> { ["FeedPurpose"] = feedPurpose };
        if (isExplored != null)
        {
            values["IsExplored"] = isExplored;
        }

        Assert.Equal(expected, AuditDatabaseStore.GetOperationText(Log(AuditComponent.Package, AuditAction.Upload, "{}", Entity("PackageKey", AuditAction.Upload, values))));
    }

    [Fact]
    public void Directory_object_records_are_worded_from_their_entity_s_data()
    {
        var provisioned = Log(AuditComponent.DirectoryObjects, AuditAction.Create, "{}", Entity(nameof(UiUser), AuditAction.Create, new { UserName = "jdoe@corp", Groups = new[] { "Sales", "Ops" } }));
        Assert.Equal("The directory user jdoe@corp was added as a member of Sales, Ops.", AuditDatabaseStore.GetOperationText(provisioned));
        Assert.Equal(string.Empty, AuditDatabaseStore.GetOperationText(Log(AuditComponent.DirectoryObjects, AuditAction.Associate)));
    }
}

internal static class AuditLogDtoTestExtensions
{
    public static AuditLogDto WithMethod(this AuditLogDto log, string methodName)
    {
        log.MethodName = methodName;
        return log;
    }
}
