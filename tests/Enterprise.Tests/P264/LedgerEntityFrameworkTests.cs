extern alias Ledger264;

using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Infrastructure;
using System.Data.SQLite;
using System.Linq;
using System.Threading.Tasks;
using Ledger264::UiPath.Platform.Ledger.Common;
using Ledger264::UiPath.Platform.Ledger.Provider;
using Enterprise.Tests.P212;
using UiPath.Platform.Ledger.Common;
using UiPath.Platform.Ledger.Interfaces;
using UiPath.Platform.Ledger.Model;
using Xunit;
using ILedgerDBContext = Ledger264::UiPath.Platform.Ledger.Interfaces.ILedgerDBContext;

namespace Enterprise.Tests.P264;

public class Robot : ILedgerEntity
{
    public long Id { get; set; }
    public string Name { get; set; }
    public string GetEntityId() => Id.ToString();
    public object GetCustomData() => new { Name };
    public string GetEntityName() => nameof(Robot);
}

/// <summary>
/// A program's EF6 context holding the ledger tables of the part's model builder.
/// </summary>
[DbConfigurationType(typeof(SqliteEf6Configuration))]
public class LedgerContext : DbContext, ILedgerDBContext
{
    static LedgerContext() => Database.SetInitializer<LedgerContext>(null);

    public LedgerContext(DbConnection connection) : base(connection, false)
    {
    }

    public DbSet<UiLedger> LedgerEntities { get; set; }
    public DbSet<Robot> Robots { get; set; }

    protected override void OnModelCreating(DbModelBuilder modelBuilder) => modelBuilder.AddLedgerModel();
}

public sealed class LedgerEntityFrameworkTests : IDisposable
{
    private readonly SQLiteConnection _connection = new("Data Source=:memory:");

    public LedgerEntityFrameworkTests()
    {
        _connection.Open();
        using var db = new LedgerContext(_connection);
        var sets = ((IObjectContextAdapter)db).ObjectContext.MetadataWorkspace
            .GetItems<EntityContainer>(DataSpace.SSpace).SelectMany(c => c.EntitySets);
        foreach (var set in sets)
        {
            var type = set.ElementType;
            var columns = type.Properties.Select(p => $"[{p.Name}] {p.TypeName}"
                + (type.KeyMembers.Contains(p) ? (p.IsStoreGeneratedIdentity ? " PRIMARY KEY AUTOINCREMENT" : " PRIMARY KEY") : "")
                + (p.Nullable ? "" : " NOT NULL"));
            db.Database.ExecuteSqlCommand($"CREATE TABLE [{set.Table}] ({string.Join(", ", columns)})");
        }
    }

    public void Dispose() => _connection.Dispose();

    [Fact]
    public async Task Provider_CommitsTheEntryOfATrackedChange_AndRefusesWhileDisabled()
    {
        using var db = new LedgerContext(_connection);
        var provider = new LedgerEFSqlProvider { ComponentId = "ledger", Enabled = true };
        provider.SetDBContext(db);

        var robot = db.Robots.Add(new Robot { Id = 7, Name = "r7" });
        var entry = db.ChangeTracker.Entries().Single();
        var ledger = entry.ToUiLedger(new LedgerEntryData { State = entry.State.ToLedgerState(), TenantId = 1 });

        Assert.Equal(2, await provider.CommitAsync(ledger));
        var saved = db.LedgerEntities.Single();
        Assert.Equal(("7", "robot.created", 1), (saved.EntityId, saved.EventName, saved.TenantId));

        provider.Enabled = false;
        provider.AddEntityToLedger(new UiLedger { EntityId = "8" });
        var refused = await Assert.ThrowsAsync<LedgerInvalidOperation>(() => provider.CommitAsync(new UiLedger()));
        Assert.Equal(LedgerInvalidOperationCode.ComponentDisabled, refused.StatusCode);
        Assert.Equal(1, db.LedgerEntities.Count());
    }

    [Fact]
    public void ChangeStates_MapToLedgerStates_AndOnlyLedgerEntitiesBecomeEntries()
    {
        Assert.Equal(LedgerState.Create, EntityState.Added.ToLedgerState());
        Assert.Equal(LedgerState.Update, EntityState.Modified.ToLedgerState());
        Assert.Equal(LedgerState.Delete, EntityState.Deleted.ToLedgerState());
        Assert.Equal(LedgerState.Unknown, EntityState.Detached.ToLedgerState());

        using var db = new LedgerContext(_connection);
        db.LedgerEntities.Add(new UiLedger());
        Assert.Throws<NotSupportedException>(() => db.ChangeTracker.Entries().Single().ToUiLedger(new LedgerEntryData()));
    }
}
