using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Abp.Dependency;
using Castle.MicroKernel.Registration;
using Enterprise.Tests.P007;
using Enterprise.Tests.P358;
using UiPath.Orchestrator.Application.BackgroundJobs;
using UiPath.Orchestrator.Application.Dto.AdministrativeService;
using UiPath.Orchestrator.Application.Interfaces;
using UiPath.Orchestrator.Configuration;
using UiPath.Orchestrator.Core.Interfaces.Repositories;
using UiPath.Orchestrator.Core.Model.MultiTenancy;
using UiPath.Orchestrator.Storage;
using UiPath.Storage.Client;
using Xunit;

namespace Enterprise.Tests.P133;

public class TenantsCleanupJobTests
{
    private sealed class TenantRows : MemoryRepository<UiTenant, int>, IUiTenantRepository
    {
    }

    /// <summary>
    /// Records the deletes and removes the tenants' own rows, as the database does.
    /// </summary>
    private sealed class RecordingTenantTables : ITenantTablesRepository
    {
        private readonly TenantRows _tenants;

        public RecordingTenantTables(TenantRows tenants) => _tenants = tenants;

        public List<string> Deletes { get; } = new List<string>();

        public Task<int> HardDeleteTableEntriesForTenantsAsync(string tableName, IList<int> tenantIds)
        {
            Deletes.Add($"{tableName} [{string.Join(",", tenantIds)}]");
            return Task.FromResult(1);
        }

        public Task<int> HardDeleteTableEntriesForTenantsAsync(string tableName, string referenceTable, string referenceFkColumn, string referencePkColumn, IList<int> tenantIds)
        {
            Deletes.Add($"{tableName} via {referenceTable}.{referencePkColumn}={referenceFkColumn} [{string.Join(",", tenantIds)}]");
            return Task.FromResult(1);
        }

        public Task<int> HardDeleteTenantsByIdAsync(IList<int> tenantIds)
        {
            Deletes.Add($"Tenants [{string.Join(",", tenantIds)}]");
            return Task.FromResult(_tenants.Rows.RemoveAll(t => tenantIds.Contains(t.Id)));
        }
    }

    private static TableDto Table(string name, bool tenantId, params (string Fk, string PkTable)[] associations) => new TableDto
    {
        Schema = "dbo",
        Name = name,
        Columns = (tenantId ? new[] { "Id", "TenantId" } : new[] { "Id" }).Select(c => new ColumnDto { Name = c }).ToList(),
        Associations = associations.Select(a => new AssociationDto { FkColumn = a.Fk, PkTable = a.PkTable, PkColumn = "Id" }).ToList(),
    };

    [Fact]
    public async Task Tenants_deleted_past_the_grace_period_lose_their_storage_then_their_rows_dependents_first()
    {
        var tenants = new TenantRows();
        tenants.Rows.AddRange(new[]
        {
            new UiTenant { Id = 5, Key = "old", IsDeleted = true, DeletionTime = DateTime.Now.AddDays(-40) },
            new UiTenant { Id = 6, Key = "recent", IsDeleted = true, DeletionTime = DateTime.Now },
            new UiTenant { Id = 7, Key = "live" },
        });
        var tables = new RecordingTenantTables(tenants);
        var storage = new List<string>();
        var client = Proxy.Of<IStorageClient>(call =>
        {
            storage.Add(call.Method.Name + " " + (call.Arguments[0] as StorageBucket)?.Name + (call.Arguments[0] as CleanupFilesRequest)?.Location.Bucket.Name);
            return Task.CompletedTask;
        });
        var schema = new[]
        {
            Table("Tenants", false),
            Table("Jobs", true, ("ReleaseId", "[dbo].[Releases]"), ("TenantId", "[dbo].[Tenants]")),
            Table("JobArguments", false, ("JobId", "[dbo].[Jobs]")),
            Table("Releases", true),
        };
        using var host = new CoreTestHost(ioc => ioc.IocContainer.Register(
            Component.For<IUiTenantRepository>().Instance(tenants),
            Component.For<ITenantTablesRepository>().Instance(tables),
            Component.For<IManagementService>().Instance(Proxy.Of<IManagementService>(_ => schema)),
            Component.For<IStorageManager>().Instance(Proxy.Of<IStorageManager>(call =>
                call.Method.Name == nameof(IStorageManager.GetTenantClientAsync) ? Task.FromResult(client) : new StorageBucket { Name = (string)call.Arguments[0] })),
            Component.For<ISettingsProvider>().Instance(Proxy.Of<ISettingsProvider>(_ => null)).IsDefault(),
            Component.For<TenantsCleanupJob>().LifestyleTransient()));

        await host.Resolve<TenantsCleanupJob>().Execute(null);

        Assert.Equal(new[] { "CleanupLocationAsync old", "DeleteBucketAsync old" }, storage);
        Assert.Equal(new[]
        {
            "[dbo].[JobArguments] via [dbo].[Jobs].Id=JobId [5]",
            "[dbo].[Jobs] [5]",
            "[dbo].[Releases] [5]",
            "Tenants [5]",
        }, tables.Deletes);
        Assert.Equal(new[] { 6, 7 }, tenants.Rows.Select(t => t.Id));
    }
}
