using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EFCore.BulkExtensions;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging.Abstractions;
using UiPath.ResourceCatalogService.Core;
using UiPath.ResourceCatalogService.Core.Models.Tenant;
using UiPath.ResourceCatalogService.DataAccess.EntityFramework;
using UiPath.ResourceCatalogService.Tools.Core;
using UiPath.ResourceCatalogService.Tools.Core.DataImporters.Orchestrator;
using Xunit;

namespace Enterprise.Tests.P227;

/// <summary>
/// The importers against the catalog's own context on SQLite in memory. Reading the source
/// databases needs SQL Server, so these runs have no source: the catalog is brought in line with
/// an empty one.
/// </summary>
public sealed class OrchestratorImportersTests : IDisposable
{
    private static readonly Guid Account = Guid.NewGuid();
    private static readonly Guid TenantKey = Guid.NewGuid();
    private readonly SqliteConnection _connection = new("DataSource=:memory:");
    private readonly List<string> _noSources = new();

    public OrchestratorImportersTests()
    {
        _connection.Open();
        using var db = NewContext();
        db.Database.EnsureCreated();
    }

    public void Dispose() => _connection.Dispose();

    private EntitiesDbContext NewContext() =>
        new(new DbContextOptionsBuilder<EntitiesDbContext>().UseSqlite(_connection).Options);

    private static Entity NewEntity(string type, EntityScope scope) => new()
    {
        EntityKey = Guid.NewGuid(), EntityType = type, Scope = scope, TenantKey = TenantKey, AccountKey = Account,
        Timestamp = DateTime.UtcNow, DisplayName = type, Source = "Orchestrator",
    };

    private static Folder NewFolder() => new()
    {
        Key = Guid.NewGuid(), Code = "a", DisplayName = "Shared", FullyQualifiedName = "Shared", Type = FolderType.Standard,
        Timestamp = DateTime.UtcNow, TenantKey = TenantKey, AccountKey = Account,
    };

    [Fact]
    public async Task Tenants_absent_from_every_source_are_removed_from_the_catalog()
    {
        await using (var db = NewContext())
        {
            db.Tenants.AddRange(
                new Tenant { Key = TenantKey, AccountKey = Account, State = TenantState.Active },
                new Tenant { Key = Guid.NewGuid(), AccountKey = Account, State = TenantState.Deleted });
            await db.SaveChangesAsync();
        }

        await using (var db = NewContext())
        {
            var result = await new TenantsImporter(_noSources, new BulkConfig(), 1).ImportAsync(db);
            Assert.Empty(result.ValidTenants);
            Assert.Empty(result.DuplicatedTenants);
        }

        await using var check = NewContext();
        Assert.Empty(check.Tenants);
    }

    [Fact]
    public async Task Folders_gone_from_the_sources_are_removed_with_their_links_and_their_entities_stay()
    {
        await using (var db = NewContext())
        {
            var folder = NewFolder();
            var asset = NewEntity("Asset", EntityScope.Folder);
            db.AddRange(folder, asset);
            await db.SaveChangesAsync();
            db.EntityFolders.Add(new EntityFolder
            {
                FolderId = folder.Id, EntityId = asset.Id, FolderKey = folder.Key, EntityKey = asset.EntityKey, TenantKey = TenantKey, AccountKey = Account,
            });
            await db.SaveChangesAsync();
        }

        await using (var db = NewContext())
        {
            await new FoldersImporter(_noSources, new BulkConfig(), 10).ImportAsync(db, new HashSet<Guid>());
        }

        await using var check = NewContext();
        Assert.Empty(check.Folders);
        Assert.Empty(check.EntityFolders);
        Assert.Equal("Asset", check.Entities.Single().EntityType);
    }

    [Fact]
    public async Task Folders_of_a_duplicated_tenant_stay_in_the_catalog()
    {
        await using (var db = NewContext())
        {
            db.Folders.Add(NewFolder());
            await db.SaveChangesAsync();
        }

        await using (var db = NewContext())
        {
            await new FoldersImporter(_noSources, new BulkConfig(), 10).ImportAsync(db, new HashSet<Guid> { TenantKey });
        }

        await using var check = NewContext();
        Assert.Single(check.Folders);
    }

    [Fact]
    public async Task Tenant_entities_gone_from_the_sources_are_removed_whatever_the_case_of_their_type()
    {
        await using (var db = NewContext())
        {
            db.Entities.AddRange(
                NewEntity("Machine", EntityScope.Tenant),
                NewEntity("package", EntityScope.Tenant),
                NewEntity("Library", EntityScope.Tenant),
                NewEntity("Package", EntityScope.Folder),
                NewEntity("Asset", EntityScope.Tenant));
            await db.SaveChangesAsync();
        }

        await using (var db = NewContext())
        {
            await new TenantEntitiesImporter(_noSources, new BulkConfig { BatchSize = 1 }, 1).ImportAsync(db, new HashSet<Guid>());
        }

        await using var check = NewContext();
        var left = check.Entities.OrderBy(x => x.EntityType).Select(x => new { x.EntityType, x.Scope }).ToList();
        Assert.Equal(new[] { new { EntityType = "Asset", Scope = EntityScope.Tenant }, new { EntityType = "Package", Scope = EntityScope.Folder } }, left);
    }

    [Fact]
    public void Importer_settings_set_the_encrypt_option_on_every_connection_string_and_keep_the_default_batches()
    {
        var config = new OrchestratorDataImporterConfig(
            new List<string> { "Server=source1;Database=orch", "Server=source2;Database=orch;Encrypt=True" },
            "Server=catalog;Database=rcs",
            cleanupEntities: true);

        Assert.Contains("Encrypt=False", config.OrchestratorConnectionStrings[0]);
        Assert.Contains("Encrypt=True", config.OrchestratorConnectionStrings[1]);
        Assert.Contains("Encrypt=False", config.ResourceCatalogConnectionString);
        Assert.True(config.CleanupEntities);
        Assert.Equal(10000, config.BatchSize);
        Assert.Equal(2000, config.BulkConfig.BatchSize);
        Assert.Equal(0, config.BulkConfig.BulkCopyTimeout);
    }

    [Fact]
    public async Task Batches_run_in_order_with_a_shorter_last_one_and_a_failing_batch_stops_the_rest()
    {
        var items = Enumerable.Range(1, 250).ToList();
        var seen = new List<int[]>();

        await items.ExecuteInBatchesAsync(100, batch => { seen.Add(batch); return Task.CompletedTask; }, "test", NullLogger.Instance, "P227:");

        Assert.Equal(new[] { 100, 100, 50 }, seen.Select(x => x.Length));
        Assert.Equal(items, seen.SelectMany(x => x));

        var calls = 0;
        await Assert.ThrowsAsync<InvalidOperationException>(() => items.ExecuteInBatchesAsync(100,
            _ => { calls++; throw new InvalidOperationException(); }, "test", NullLogger.Instance, "P227:"));
        Assert.Equal(1, calls);
    }
}
