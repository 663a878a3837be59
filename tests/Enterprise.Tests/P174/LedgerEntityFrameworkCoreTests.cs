extern alias Ledger174;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ledger174::UiPath.Platform.Ledger;
using Ledger174::UiPath.Platform.Ledger.Common;
using Ledger174::UiPath.Platform.Ledger.Core.Common;
using Ledger174::UiPath.Platform.Ledger.EntityFrameworkCore;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using UiPath.Platform.Ledger.Config;
using UiPath.Platform.Ledger.Interfaces;
using Xunit;
using LedgerEFSqlProvider = Ledger174::UiPath.Platform.Ledger.Provider.LedgerEFSqlProvider;
using LedgerCleanerSql = Ledger174::UiPath.Platform.Ledger.Managers.LedgerCleanerSql;

namespace Enterprise.Tests.P174;

public class Robot : ILedgerEntity
{
    public long Id { get; set; }
    public string Name { get; set; }
    public string GetEntityId() => Id.ToString();
    public object GetCustomData() => new { Name };
    public string GetEntityName() => nameof(Robot);
}

/// <summary>
/// A program's context over the ledger context: its own table beside the ledger's.
/// </summary>
public class RobotsContext(DbContextOptions options, LedgerDBContextExtension extension, string providerId)
    : LedgerDBContext(options, extension, providerId)
{
    public DbSet<Robot> Robots { get; set; }
}

public sealed class LedgerEntityFrameworkCoreTests : IDisposable
{
    private readonly SqliteConnection _connection = new("Data Source=:memory:");

    public LedgerEntityFrameworkCoreTests() => _connection.Open();

    public void Dispose() => _connection.Dispose();

    private static LedgerConfiguration Config(bool enabled) => new()
    {
        Enabled = enabled,
        Providers = [new LedgerProviderConfig { ComponentId = "provider", Enabled = true, ConnectionString = "ledger" }],
        Subscribers = [new LedgerSubscriberConfig { ComponentId = "subscriber", Enabled = true, Topics = ["robot"] }],
        Cleaners = [new LedgerCleanerConfig { ComponentId = "cleaner", Enabled = true }],
    };

    private RobotsContext NewContext(LedgerFactory factory) =>
        new(new DbContextOptionsBuilder().UseSqlite(_connection).Options, new LedgerDBContextExtension(factory), "provider");

    [Fact]
    public async Task SaveChanges_WritesALedgerRowPerChangedEntity_InTheSameSave()
    {
        LedgerFactory.ConfigureLedgerTypes(new ServiceCollection().AddLogging());
        var factory = new LedgerFactory(Options.Create(Config(true)));
        using (var db = NewContext(factory))
        {
            db.Database.EnsureCreated();
            db.Robots.Add(new Robot { Id = 5, Name = "r5" });
            Assert.Equal(1, await db.SaveChangesAsync());
            db.Robots.Single().Name = "r5b";
            await db.SaveChangesAsync();
            db.Robots.Remove(db.Robots.Single());
            await db.SaveChangesAsync();
        }

        using var check = NewContext(factory);
        Assert.Equal(new[] { "robot.created", "robot.updated", "robot.deleted" },
            check.LedgerEntities.OrderBy(l => l.LedgerId).Select(l => l.EventName).ToArray());
        Assert.Empty(check.Robots);

        // A disabled ledger saves the entity alone.
        using var plain = NewContext(new LedgerFactory(Options.Create(Config(false))));
        plain.Robots.Add(new Robot { Id = 6 });
        await plain.SaveChangesAsync();
        Assert.Equal(3, plain.LedgerEntities.Count());
    }

    [Fact]
    public async Task SaveChanges_RollsTheEntityBack_WhenItsLedgerRowFails()
    {
        LedgerFactory.ConfigureLedgerTypes(new ServiceCollection().AddLogging());
        using var db = NewContext(new LedgerFactory(Options.Create(Config(true))));
        db.Database.EnsureCreated();
        // The database refuses the created row, so the second save inside the transaction fails.
        db.Database.ExecuteSqlRaw("CREATE TRIGGER RefuseLedger BEFORE INSERT ON Ledger BEGIN SELECT RAISE(ABORT, 'refused'); END");

        db.Robots.Add(new Robot { Id = 7, Name = "r7" });
        await Assert.ThrowsAsync<DbUpdateException>(() => db.SaveChangesAsync());

        Assert.Equal(0, await db.Robots.AsNoTracking().CountAsync());
    }

    [Fact]
    public void Factory_HandsOutConfiguredComponentsById()
    {
        LedgerFactory.ConfigureLedgerTypes(new ServiceCollection().AddLogging());
        var factory = new LedgerFactory(Options.Create(Config(true)));

        var provider = Assert.IsType<LedgerEFSqlProvider>(factory.GetNewLedgerProvider("provider"));
        Assert.Equal(("provider", "ledger", true), (provider.ComponentId, provider.ConnectionString, provider.Enabled));
        Assert.Equal("subscriber", factory.GetNewLedgerSubscriber("subscriber").ComponentId);
        Assert.IsType<LedgerCleanerSql>(factory.GetNewLedgerCleaner("cleaner"));
        Assert.Null(factory.GetNewLedgerProvider("other"));
        Assert.Null(new LedgerFactory(Options.Create(Config(false))).GetNewLedgerProvider("provider"));
    }

    [Fact]
    public void AddLedger_RegistersTheNamedSqlComponents_OnlyWhenEnabled()
    {
        void Configure(LedgerConfiguration c, bool enabled)
        {
            var config = Config(enabled);
            (c.Enabled, c.Providers, c.Subscribers, c.Cleaners) = (config.Enabled, config.Providers, config.Subscribers, config.Cleaners);
        }

        var services = new ServiceCollection().AddLedger(c => Configure(c, true),
            ledger => ledger.AddSqlProvider("provider").AddSqlSubscriber("subscriber").AddSqlCleaner("cleaner")).BuildServiceProvider();
        Assert.Equal("provider", services.GetRequiredService<ILedgerProvider>().ComponentId);
        Assert.Equal("robot", Assert.Single(((UiPath.Platform.Ledger.Subscribers.LedgerSubscriberSql)services.GetRequiredService<ILedgerSubscriber>()).Topics).TopicName);
        Assert.Equal("cleaner", services.GetRequiredService<ILedgerCleaner>().ComponentId);

        var missing = new ServiceCollection().AddLedger(c => Configure(c, true), ledger => ledger.AddSqlProvider("other")).BuildServiceProvider();
        Assert.Throws<ArgumentException>(() => missing.GetRequiredService<ILedgerProvider>());

        var off = new ServiceCollection().AddLedger(c => Configure(c, false), ledger => ledger.AddSqlProvider("provider")).BuildServiceProvider();
        Assert.Null(off.GetService<ILedgerProvider>());
    }

    [Fact]
    public void LedgerInitial_RollsBackOnSqlServer_FromItsOwnSchema()
    {
        // The SQL is only generated; no server is contacted.
        using var db = new DbContext(new DbContextOptionsBuilder().UseSqlServer("Server=127.0.0.1,1").Options);
        var sql = string.Join("\n", db.GetService<IMigrationsSqlGenerator>()
            .Generate(new Ledger174::UiPath.Platform.Ledger.Core.Migrations.LedgerInitial("tenant").DownOperations)
            .Select(c => c.CommandText));

        Assert.Contains("DROP INDEX [IX_Unique_NonClusteredIndex_EntityId] ON [tenant].[Ledger]", sql);
        Assert.Contains("DROP TABLE [tenant].[LedgerSubscribers]", sql);
    }
}
