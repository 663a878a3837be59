using System;
using System.Threading.Tasks;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using UiPath.ResourceCatalogService.CLI.Database;
using UiPath.ResourceCatalogService.DataAccess.EntityFramework;
using Xunit;

namespace Enterprise.Tests.P184;

/// <summary>
/// The migrator on the catalog's own context with SQLite in-memory options (the program's factory
/// names SQL Server). The catalog's migrations are not in the sources, so the migrations read here
/// are the two below, from the test assembly, with the history table the factory names.
/// </summary>
public sealed class DatabaseMigratorTests : IDisposable
{
    private readonly SqliteConnection _connection = new("DataSource=:memory:");

    public DatabaseMigratorTests() => _connection.Open();

    public void Dispose() => _connection.Dispose();

    private DatabaseMigrator NewMigrator()
    {
        var options = new DbContextOptionsBuilder<EntitiesDbContext>()
            .UseSqlite(_connection, builder =>
            {
                builder.MigrationsAssembly(typeof(DatabaseMigratorTests).Assembly.GetName().Name);
                builder.MigrationsHistoryTable("_MigrationHistory", "resx");
            })
            .ConfigureWarnings(w => w.Ignore(RelationalEventId.PendingModelChangesWarning))
            .Options;
        return new DatabaseMigrator(() => new EntitiesDbContext(options));
    }

    [Fact]
    public async Task Migrate_applies_the_migrations_up_to_the_named_one_and_reports_the_last()
    {
        var migrator = NewMigrator();
        Assert.Null(await migrator.LastAppliedMigrationAsync());

        Assert.Equal(DatabaseMigrationResult.Success, await migrator.MigrateAsync(ProbeMigration.Id));

        Assert.Equal(ProbeMigration.Id, await migrator.LastAppliedMigrationAsync());
        Assert.Empty(migrator.Errors);
    }

    [Fact]
    public async Task A_failed_migration_rolls_back_to_the_last_applied_one_or_fails_without_one()
    {
        var migrator = NewMigrator();
        Assert.Equal(DatabaseMigrationResult.RollbackFailed, await migrator.MigrateAsync(null));

        Assert.Contains("NoSuchTable", Assert.Single(migrator.Errors));
        Assert.Equal(ProbeMigration.Id, await migrator.LastAppliedMigrationAsync());

        var again = NewMigrator();
        Assert.Equal(DatabaseMigrationResult.RollbackSuccessful, await again.MigrateAsync(null));
        Assert.Equal(ProbeMigration.Id, await again.LastAppliedMigrationAsync());
    }
}

[DbContext(typeof(EntitiesDbContext))]
[Migration(Id)]
internal sealed class ProbeMigration : Migration
{
    public const string Id = "20240101000000_Probe";

    protected override void Up(MigrationBuilder migrationBuilder) =>
        migrationBuilder.CreateTable("Probe", c => new { Id = c.Column<int>() }, constraints: t => t.PrimaryKey("PK_Probe", x => x.Id));

    protected override void Down(MigrationBuilder migrationBuilder) => migrationBuilder.DropTable("Probe");
}

[DbContext(typeof(EntitiesDbContext))]
[Migration("20240102000000_Broken")]
internal sealed class BrokenMigration : Migration
{
    protected override void Up(MigrationBuilder migrationBuilder) => migrationBuilder.Sql("INSERT INTO NoSuchTable VALUES (1)");

    protected override void Down(MigrationBuilder migrationBuilder)
    {
    }
}
