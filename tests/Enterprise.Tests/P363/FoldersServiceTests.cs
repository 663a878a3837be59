using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging.Abstractions;
using UiPath.ResourceCatalogService.Application;
using UiPath.ResourceCatalogService.Core;
using UiPath.ResourceCatalogService.DataAccess.EntityFramework;
using UiPath.ResourceCatalogService.DataAccess.EntityFramework.Repositories;
using Xunit;

namespace Enterprise.Tests.P363;

/// <summary>
/// The folder service over the catalog's own repositories and context, on SQLite in memory.
/// </summary>
public sealed class FoldersServiceTests : IDisposable
{
    private static readonly Guid Account = Guid.NewGuid();
    private static readonly Guid Tenant = Guid.NewGuid();
    private readonly SqliteConnection _connection = new("DataSource=:memory:");

    public FoldersServiceTests()
    {
        _connection.Open();
        using var db = NewContext();
        db.Database.EnsureCreated();
    }

    public void Dispose() => _connection.Dispose();

    private EntitiesDbContext NewContext() =>
        new(new DbContextOptionsBuilder<EntitiesDbContext>().UseSqlite(_connection).Options);

    private static FoldersService NewService(EntitiesDbContext db) =>
        new(new FolderRepository(db), new EntityRepository(db), new UnitOfWork(db), NullLogger<EntitiesService>.Instance);

    private static FolderModel NewFolder(string code, string name) => new()
    {
        Key = Guid.NewGuid(), Code = code, DisplayName = name, FullyQualifiedName = name,
        TenantKey = Tenant, AccountKey = Account, Timestamp = DateTime.UtcNow,
    };

    private async Task InsertAsync(params FolderModel[] folders)
    {
        await using var db = NewContext();
        foreach (var folder in folders)
        {
            await NewService(db).InsertAsync(folder);
        }
    }

    [Fact]
    public async Task Insert_stores_a_folder_once_and_get_reads_it_back()
    {
        var folder = NewFolder("A1", "Finance");
        await InsertAsync(folder);
        await InsertAsync(new FolderModel { Key = folder.Key, Code = "Z9", DisplayName = "Other", TenantKey = Tenant, AccountKey = Account });

        await using var db = NewContext();
        var read = await NewService(db).GetFolderAsync(folder.Key);
        Assert.Equal(("A1", "Finance", Tenant), (read.Code, read.DisplayName, read.TenantKey));
        Assert.Null(await NewService(db).GetFolderAsync(Guid.NewGuid()));
    }

    [Fact]
    public async Task Update_renames_and_moves_the_code_of_the_folder_and_its_children_only()
    {
        var parent = NewFolder("A1", "Finance");
        var child = NewFolder("A1.X", "Finance/Payroll");
        var sibling = NewFolder("A10", "Sales");
        await InsertAsync(parent, child, sibling);

        await using (var db = NewContext())
        {
            var moved = NewFolder("B2", "Accounting");
            moved.Key = parent.Key;
            await NewService(db).UpdateAsync(moved);
        }

        await using (var db = NewContext())
        {
            var codes = await db.Folders.ToDictionaryAsync(x => x.Key, x => (x.Code, x.DisplayName));
            Assert.Equal(("B2", "Accounting"), codes[parent.Key]);
            Assert.Equal(("B2.X", "Finance/Payroll"), codes[child.Key]);
            Assert.Equal(("A10", "Sales"), codes[sibling.Key]);
        }
    }

    [Fact]
    public async Task Update_of_an_unknown_folder_inserts_it()
    {
        var folder = NewFolder("C3", "New");
        await using (var db = NewContext())
        {
            await NewService(db).UpdateAsync(folder);
        }

        await using var check = NewContext();
        Assert.Equal("C3", (await check.Folders.SingleAsync()).Code);
    }

    [Fact]
    public async Task Delete_removes_the_folder_tree_with_its_entities_and_their_links()
    {
        var parent = NewFolder("A1", "Finance");
        var child = NewFolder("A1.X", "Finance/Payroll");
        var other = NewFolder("B1", "Sales");
        await InsertAsync(parent, child, other);

        await using (var db = NewContext())
        {
            var folders = await db.Folders.ToDictionaryAsync(x => x.Key);
            Entity NewEntity(string name) => new()
            {
                EntityKey = Guid.NewGuid(), EntityType = "Queue", Scope = EntityScope.Folder, TenantKey = Tenant,
                AccountKey = Account, DisplayName = name, Source = "Orchestrator",
            };
            var inChild = NewEntity("payroll");
            var inOther = NewEntity("leads");
            db.Entities.AddRange(inChild, inOther);
            await db.SaveChangesAsync();
            db.EntityFolders.AddRange(
                new EntityFolder { FolderId = folders[child.Key].Id, EntityId = inChild.Id, TenantKey = Tenant, AccountKey = Account },
                new EntityFolder { FolderId = folders[other.Key].Id, EntityId = inOther.Id, TenantKey = Tenant, AccountKey = Account });
            db.EntityDependencies.Add(new() { EntityId = inOther.Id, DependsOnId = inChild.Id });
            await db.SaveChangesAsync();
        }

        await using (var db = NewContext())
        {
            await NewService(db).DeleteAsync(new FolderModel { Key = parent.Key });
            await NewService(db).DeleteAsync(new FolderModel { Key = Guid.NewGuid() });
        }

        await using var check = NewContext();
        Assert.Equal(other.Key, (await check.Folders.SingleAsync()).Key);
        Assert.Equal("leads", (await check.Entities.SingleAsync()).DisplayName);
        Assert.Single(await check.EntityFolders.ToListAsync());
        Assert.Empty(await check.EntityDependencies.ToListAsync());
    }
}
