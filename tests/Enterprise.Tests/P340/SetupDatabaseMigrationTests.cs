using System;
using System.Collections.Generic;
using System.Data.Entity.Migrations;
using System.Data.SQLite;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Reflection;
using Enterprise.Tests.P126;
using Microsoft.AspNetCore.Identity;
using UiPath.Orchestrator.Core.Model.Authentication;
using UiPath.Orchestrator.DataAccess.EntityFramework.EntityFramework;
using UiPath.Orchestrator.Configuration;
using UiPath.Orchestrator.DataAccess.Common.Helpers;
using UiPath.Orchestrator.Setup.DatabaseMigration;
using UiPath.Orchestrator.Setup.DatabaseMigration.Configuration;
using UiPath.Orchestrator.Setup.DatabaseMigration.Helpers;
using Xunit;

namespace Enterprise.Tests.P340;

[Collection(Enterprise.Tests.P372.FlavorSettingsCollection.Name)]
public sealed class SetupDatabaseMigrationTests : IDisposable
{
    private readonly string _webConfig = Path.Combine(Path.GetTempPath(), "p340-" + Guid.NewGuid() + ".config");

    public void Dispose() => File.Delete(_webConfig);

    [Fact]
    public void The_setup_settings_read_the_config_file_s_app_settings_and_keep_their_own_connection_strings()
    {
        File.WriteAllText(_webConfig, "<configuration><configSections><section name=\"secureAppSettings\" type=\"System.Configuration.AppSettingsSection, System.Configuration.ConfigurationManager\" /></configSections>"
            + "<appSettings><add key=\"Plain\" value=\"1\" /></appSettings><secureAppSettings><add key=\"Secret\" value=\"s\" /></secureAppSettings></configuration>");
        var settings = new SetupAppSettingsProvider(_webConfig);

        Assert.Equal(("1", "s"), (settings.GetAppSettingsValue("Plain"), settings.GetSecureAppSettingsValue("Secret")));
        Assert.Equal(new[] { new KeyValuePair<string, string>("Plain", "1") }, settings.GetAppSettings());

        settings.SetConnectionString("Default", "Server=db;Database=orch");
        settings.SetConnectionString("Insights", " ");
        Assert.Equal("Server=db;Database=orch", settings.GetConnectionString("default"));
        Assert.Null(settings.GetConnectionString("Insights"));
        settings.SetConnectionString("Default", null);
        Assert.Throws<NotSupportedException>(() => settings.GetConnectionString("Default"));
        Assert.Empty(new SetupAppSettingsProvider(null).GetAppSettings());
    }

    [Fact]
    public void The_default_migrator_runs_126_s_migrations_and_seeds_the_host_and_default_tenant_admins_with_the_given_passwords()
    {
        File.WriteAllText(_webConfig, "<configuration><connectionStrings><add name=\"Default\" connectionString=\"Server=configured\" /><add name=\"Insights\" connectionString=\"Server=insights\" /></connectionStrings></configuration>");

        using (var configured = new DatabaseMigratorFactoryWrapper(null, _webConfig))
        {
            var insights = configured.CreateAnalyticsDbMigrator();
            Assert.Equal("Server=insights", insights.ConnectionString);
            Assert.Throws<NotSupportedException>(() => insights.GetPendingMigrations());
        }

        using var wrapper = new DatabaseMigratorFactoryWrapper("Server=given", _webConfig);
        var migrator = wrapper.Create("Host-pass1", true, "Tenant-pass1", false);
        Assert.Equal("given", new SqlConnectionStringBuilder(migrator.ConnectionString).DataSource);
        Assert.Equal("Server=analytics", wrapper.CreateAnalyticsDbMigrator("Server=analytics").ConnectionString);

        // The seed that the update to the latest migration runs, on the orchestrator's tables.
        var database = $"FullUri=file:p340-{Guid.NewGuid():N}?mode=memory&cache=shared";
        using var keepAlive = new SQLiteConnection(database);
        keepAlive.Open();
        using var db = new SqliteOrchestratorContext(database);
        OrchestratorDataAccessTests.CreateTables(db);
        var seed = typeof(DbMigrationsConfiguration<UiPathDbContext>).GetMethod("Seed", BindingFlags.NonPublic | BindingFlags.Instance)!;
        seed.Invoke(migrator.MigrationConfiguration, new object[] { db });
        seed.Invoke(migrator.MigrationConfiguration, new object[] { db });

        var tenant = db.Tenants.Single();
        Assert.Equal("Default", tenant.TenancyName);
        var admins = db.Users.Where(u => u.UserName == "admin").ToList();
        Assert.Equal(new int?[] { null, tenant.Id }, admins.Select(u => u.TenantId).OrderBy(id => id));
        var hasher = new PasswordHasher<UiUser>();
        foreach (var (admin, password, oneTime) in new[] { (admins.Single(u => u.TenantId == null), "Host-pass1", true), (admins.Single(u => u.TenantId != null), "Tenant-pass1", false) })
        {
            Assert.NotEqual(PasswordVerificationResult.Failed, hasher.VerifyHashedPassword(admin, admin.Password, password));
            Assert.Equal(oneTime, admin.IsFirstLogin);
        }
        Assert.Single(db.OrganizationUnits.Where(o => o.TenantId == tenant.Id));
    }

    [Fact]
    public void A_migrator_raises_every_failure_of_an_update_or_rollback_at_once()
    {
        var migrator = new FailingMigrator(new FailingSqlMigrator(new[] { "first failed", "second failed" }));

        var update = Assert.Throws<Exception>(migrator.InstallOrUpdateDatabase);
        var rollback = Assert.Throws<Exception>(() => migrator.UpdateDatabaseToSpecificMigration("0"));

        Assert.Equal("first failed" + Environment.NewLine + "second failed", update.Message);
        Assert.Equal("rollback to 0 failed", rollback.Message);
        Assert.Empty(migrator.ValidateDatabase());
        new FailingMigrator(new FailingSqlMigrator(Array.Empty<string>())).InstallOrUpdateDatabase();
    }

    public sealed class EmptyMigrations : DbMigrationsConfiguration
    {
    }

    private sealed class FailingSqlMigrator : SqlDatabaseMigratorBase<EmptyMigrations>
    {
        private readonly IList<string> _errors;

        public FailingSqlMigrator(IList<string> errors)
            : base(null, "Server=unreachable;Database=orch")
        {
            _errors = errors;
        }

        public override IList<string> InstallOrUpdateDatabase() => _errors;

        public override IReadOnlyCollection<string> RollbackDatabases(string targetMigration) => new[] { $"rollback to {targetMigration} failed" };
    }

    private sealed class FailingMigrator : DatabaseMigratorBase<FailingSqlMigrator, EmptyMigrations>
    {
        public FailingMigrator(FailingSqlMigrator sqlMigrator) => SqlMigrator = sqlMigrator;

        protected override FailingSqlMigrator SqlMigrator { get; }
    }
}
