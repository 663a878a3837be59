using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Infrastructure;
using System.Data.SQLite;
using System.Linq;
using System.Threading.Tasks;
using Abp.Dependency;
using Abp.EntityFramework;
using Abp.MultiTenancy;
using Abp.Organizations;
using Abp.Runtime.Session;
using Castle.MicroKernel.Registration;
using UiPath.Orchestrator.Analytics.EntityFramework.EntityFramework;
using UiPath.Orchestrator.Analytics.EntityFramework.Migrations;
using UiPath.Orchestrator.Application.Interfaces;
using UiPath.Orchestrator.Configuration;
using UiPath.Orchestrator.Core.Audit;
using UiPath.Orchestrator.Core.Audit.Configuration;
using UiPath.Orchestrator.Core.Exceptions;
using UiPath.Orchestrator.Core.Model;
using UiPath.Orchestrator.Core.Model.Templates;
using UiPath.Orchestrator.DataAccess.Common;
using UiPath.Orchestrator.DataAccess.EntityFramework.EntityFramework;
using UiPath.Orchestrator.DataAccess.EntityFramework.EntityFramework.Helpers;
using UiPath.Orchestrator.DataAccess.EntityFramework.Migrations.Factory;
using UiPath.Orchestrator.DataAccess.EntityFramework.Migrations.SeedData;
using UiPath.Orchestrator.Packages;
using Xunit;

namespace Enterprise.Tests.P126;

/// <summary>
/// Connection strings and settings as the host's configuration gives them.
/// </summary>
public sealed class SettingsProvider : ISettingsProvider
{
    public Dictionary<string, string> ConnectionStrings { get; } = new();
    public Dictionary<string, string> AppSettings { get; } = new();
    public string GetAppSettingsValue(string key) => AppSettings.TryGetValue(key, out var v) ? v : null;
    public string GetSecureAppSettingsValue(string key) => GetAppSettingsValue(key);
    public string GetConnectionString(string name) => ConnectionStrings.TryGetValue(name, out var v) ? v : null;
    public IEnumerable<KeyValuePair<string, string>> GetAppSettings() => AppSettings;
}

/// <summary>
/// A signed-in user's session with its selected folders.
/// </summary>
public sealed class FolderSession : IUiSession
{
    public long? UserId { get; set; }
    public int? TenantId { get; set; }
    public MultiTenancySides MultiTenancySide => TenantId.HasValue ? MultiTenancySides.Tenant : MultiTenancySides.Host;
    public long? ImpersonatorUserId => null;
    public int? ImpersonatorTenantId => null;
    public IDisposable Use(int? tenantId, long? userId) => throw new NotSupportedException();
    public long? OrganizationUnitId => OrganizationUnitIds.Count == 1 ? OrganizationUnitIds.First() : null;
    public IReadOnlyCollection<long> OrganizationUnitIds { get; set; } = Array.Empty<long>();
    public string RobotKey => null;
    public string UserKey => null;
    public string AccountName => null;
    public string AccountId => null;
    public string TenantName => null;
    public string TenantKey => null;
    public IDisposable UseOrganizationUnit(long organizationUnitId) => throw new NotSupportedException();
    public UiExecutionContext GetExecutionContext() => null;
}

/// <summary>
/// A row of a folder-scoped table.
/// </summary>
public class FolderNote : IMayHaveOrganizationUnit
{
    public long Id { get; set; }
    public string Text { get; set; }
    public long? OrganizationUnitId { get; set; }
}

/// <summary>
/// A program's context over a folder-scoped table, joined to the folder filters of part 035 as
/// the orchestrator's own context joins them.
/// </summary>
public class FolderNotesContext : AbpDbContext
{
    static FolderNotesContext() => Database.SetInitializer<FolderNotesContext>(null);

    public FolderNotesContext(string connectionString) : base(connectionString) { }

    public DbSet<FolderNote> Notes { get; set; }

    public override void Initialize()
    {
        base.Initialize();
        this.InitializeOrganizationUnitFilters();
    }

    public override int SaveChanges()
    {
        this.ApplyOrganizationUnit();
        return base.SaveChanges();
    }

    protected override void OnModelCreating(DbModelBuilder modelBuilder)
    {
        base.OnModelCreating(modelBuilder);
        modelBuilder.CreateOrganizationUnitFilters();
    }
}

/// <summary>
/// The orchestrator's context over SQLite: SQLite has no row-version column type, so the queue
/// items' row version (a SQL Server rowversion) is left out of the model.
/// </summary>
public class SqliteOrchestratorContext : UiPathDbContext
{
    static SqliteOrchestratorContext() => Database.SetInitializer<SqliteOrchestratorContext>(null);

    public SqliteOrchestratorContext(string nameOrConnectionString) : base(nameOrConnectionString) { }

    protected override void OnModelCreating(DbModelBuilder modelBuilder)
    {
        base.OnModelCreating(modelBuilder);
        modelBuilder.Entity<UiPath.Orchestrator.Core.Model.Queues.UiQueueItemView>().Ignore(q => q.RowVersion);
    }
}

public sealed class OrchestratorDataAccessTests : IDisposable
{
    // A named in-memory database that lives while this connection is open; each context opens
    // its own connection to it.
    private readonly string _connectionString = $"FullUri=file:p126-{Guid.NewGuid():N}?mode=memory&cache=shared";
    private readonly SQLiteConnection _keepAlive;
    private readonly SettingsProvider _settings = new();

    public OrchestratorDataAccessTests()
    {
        _keepAlive = new SQLiteConnection(_connectionString);
        _keepAlive.Open();
        _settings.ConnectionStrings["Default"] = _connectionString;
        _settings.ConnectionStrings["Insights"] = _connectionString;
    }

    public void Dispose() => _keepAlive.Dispose();

    /// <summary>
    /// The SQLite provider writes no DDL: the tables come from the context's store model.
    /// </summary>
    internal static void CreateTables(DbContext db)
    {
        var sets = ((IObjectContextAdapter)db).ObjectContext.MetadataWorkspace
            .GetItems<EntityContainer>(DataSpace.SSpace).SelectMany(c => c.EntitySets);
        foreach (var set in sets)
        {
            var type = set.ElementType;
            // SQLite's identity column is an "integer primary key".
            var columns = type.Properties.Select(p => type.KeyMembers.Count == 1 && type.KeyMembers.Contains(p)
                ? $"[{p.Name}] {(p.IsStoreGeneratedIdentity ? "integer PRIMARY KEY AUTOINCREMENT" : p.TypeName + " PRIMARY KEY")}"
                : $"[{p.Name}] {p.TypeName}");
            db.Database.ExecuteSqlCommand($"CREATE TABLE IF NOT EXISTS [{set.Table}] ({string.Join(", ", columns)})");
        }

        // The permissions table, which no entity maps (the roles' rows are read by RolePermissionsCache).
        db.Database.ExecuteSqlCommand("CREATE TABLE IF NOT EXISTS [Permissions] ([Id] integer PRIMARY KEY AUTOINCREMENT, [TenantId] int, [Name] nvarchar, [IsGranted] bit, [CreationTime] datetime, [RoleId] int, [UserId] bigint, [Discriminator] nvarchar)");
    }

    private T CreateThroughFactory<T, TContext>() where T : DbContextFactory<TContext>, new() where TContext : DbContext
    {
        var iocManager = new IocManager();
        iocManager.IocContainer.Register(Component.For<ISettingsProvider>().Instance(_settings));
        DbContextFactory<TContext>.LocalIocManager = iocManager;
        return new T();
    }

    [Fact]
    public void Context_factory_binds_the_default_connection_and_a_message_template_is_read_back_for_its_tenant_only()
    {
        var factory = CreateThroughFactory<UiPathDbContextFactory, UiPathDbContext>();

        using (var created = factory.Create())
        {
            Assert.IsType<UiPathDbContext>(created);
            Assert.Equal(_connectionString, created.Database.Connection.ConnectionString);
        }

        using (var db = new SqliteOrchestratorContext(_connectionString))
        {
            CreateTables(db);
            db.AbpSession = new FolderSession { TenantId = 1, UserId = 5 };
            db.Initialize();
            db.MessageTemplates.Add(new UiMessageTemplate { Name = "Templates.LoginLayout", Value = "<p/>" });
            db.SaveChanges();
            db.AbpSession = new FolderSession { TenantId = 2, UserId = 6 };
            db.Initialize();
            db.MessageTemplates.Add(new UiMessageTemplate { Name = "Templates.LoginLayout", Value = "<div/>" });
            db.SaveChanges();
        }

        using (var db = new SqliteOrchestratorContext(_connectionString))
        {
            db.AbpSession = new FolderSession { TenantId = 2, UserId = 6 };
            db.Initialize();
            var template = db.MessageTemplates.AsNoTracking().Single(t => t.Name == "Templates.LoginLayout");
            Assert.Equal("<div/>", template.Value);
            Assert.Equal(2, template.TenantId);
        }
    }

    [Fact]
    public async System.Threading.Tasks.Task Repository_reads_without_tracking_finds_ids_and_reports_a_missing_entity()
    {
        using (var db = new SqliteOrchestratorContext(_connectionString))
        {
            CreateTables(db);
            db.AbpSession = new FolderSession { TenantId = 1, UserId = 5 };
            db.Initialize();
            db.MessageTemplates.Add(new UiMessageTemplate { Name = "a", Value = "1" });
            db.MessageTemplates.Add(new UiMessageTemplate { Name = "b", Value = "2" });
            db.SaveChanges();
        }

        using (var db = new SqliteOrchestratorContext(_connectionString))
        {
            db.AbpSession = new FolderSession { TenantId = 1, UserId = 5 };
            db.Initialize();
            var repository = new UiPath.Orchestrator.DataAccess.EntityFramework.EntityFramework.Repositories.UiPathRepository<UiMessageTemplate>(
                new SimpleDbContextProvider<UiPathDbContext>(db));

            var ids = await repository.FindIdsAsync(t => t.Name == "b", null, true);
            var found = await repository.GetAsync(Assert.Single(ids), null, true);

            Assert.Equal("2", found.Value);
            Assert.Empty(db.ChangeTracker.Entries());
            await Assert.ThrowsAsync<NotFoundException>(() => repository.GetAsync(999, null, true));
        }
    }

    [Fact]
    public void Seed_creates_the_host_admin_and_service_account_once_and_the_default_tenant_admin_with_its_roles()
    {
        var arguments = new UiPath.Orchestrator.DataAccess.EntityFramework.Migrations.SeedData.InitialSeedArguments
        {
            HostAdminPassword = "Host-pass1",
            IsHostPassOneTime = true,
            DefaultTenantAdminPassword = "Tenant-pass1",
        };

        using (var db = new SqliteOrchestratorContext(_connectionString))
        {
            CreateTables(db);
            new UiPath.Orchestrator.DataAccess.EntityFramework.Migrations.SeedData.HostRoleAndUserCreator(db, arguments).Create();
            new UiPath.Orchestrator.DataAccess.EntityFramework.Migrations.SeedData.HostRoleAndUserCreator(db, arguments).Create();
            // As the tenant seed does: its lookups must see the tenant's rows.
            EntityFramework.DynamicFilters.DynamicFilterExtensions.DisableAllFilters(db);
            var adminId = new UiPath.Orchestrator.DataAccess.EntityFramework.Migrations.SeedData.TenantRoleAndUserBuilder(db, arguments, _settings, 1, "Default", modernRoles: false).Create();

            var hostUsers = db.Users.Where(u => u.TenantId == null).ToList();
            Assert.Equal(new[] { "ServiceAccount_08da82db-70b7-4", "admin" }, hostUsers.Select(u => u.UserName).OrderBy(n => n, StringComparer.Ordinal));
            var hostAdmin = hostUsers.Single(u => u.UserName == "admin");
            Assert.True(hostAdmin.IsFirstLogin);
            Assert.Equal("ADMIN", hostAdmin.NormalizedUserName);
            Assert.NotEqual(Microsoft.AspNetCore.Identity.PasswordVerificationResult.Failed,
                new Microsoft.AspNetCore.Identity.PasswordHasher<UiPath.Orchestrator.Core.Model.Authentication.UiUser>().VerifyHashedPassword(hostAdmin, hostAdmin.Password, "Host-pass1"));
            Assert.Single(db.Roles.Where(r => r.TenantId == null && r.Name == "Administrator" && r.IsStatic));

            var tenantAdmin = db.Users.Single(u => u.Id == adminId);
            Assert.Equal(1, tenantAdmin.TenantId);
            Assert.Equal(new Guid("c9f640a1-033d-4485-b8c5-3202d0b038bf"), tenantAdmin.Key);
            var tenantRoles = db.Roles.Where(r => r.TenantId == 1).Select(r => r.Name).OrderBy(n => n).ToList();
            Assert.Equal(new[] { "Administrator", "Robot" }, tenantRoles);
            var adminRoleId = db.Roles.Single(r => r.TenantId == 1 && r.Name == "Administrator").Id;
            Assert.Equal(new[] { adminRoleId }, db.UserRoles.Where(ur => ur.UserId == adminId).Select(ur => ur.RoleId).ToList());
            Assert.NotEmpty(db.NotificationSubscriptions.Where(n => n.UserId == adminId).ToList());
        }
    }

    [Fact]
    public void Tenant_seed_gives_the_default_tenant_its_admin_modern_roles_default_folder_feeds_and_machine_template_once()
    {
        var arguments = new InitialSeedArguments { DefaultTenantAdminPassword = "Tenant-pass1" };
        var tenant = new UiPath.Orchestrator.Core.Model.MultiTenancy.UiTenant { Id = 1, TenancyName = "default" };

        using var db = new SqliteOrchestratorContext(_connectionString);
        CreateTables(db);
        new InitialTenantDbBuilder(db, arguments, tenant, _settings).Create();
        new InitialTenantDbBuilder(db, arguments, tenant, _settings).Create();

        var adminId = db.Users.Single(u => u.TenantId == 1 && u.UserName == "admin").Id;
        var roles = db.Roles.Where(r => r.TenantId == 1).ToList();
        Assert.Equal(new[] { "Administrator", "Allow to be Automation User", "Allow to be Folder Administrator", "Automation User", "Folder Administrator", "Orchestrator Administrator", "Tenant Administrator" },
            roles.Select(r => r.Name).OrderBy(n => n, StringComparer.Ordinal));
        Assert.True(roles.Single(r => r.Name == "Folder Administrator").IsStatic);
        var folder = db.OrganizationUnits.Single(o => o.TenantId == 1);
        Assert.Equal(("Default", "Default"), (folder.DisplayName, folder.FullyQualifiedName));
        var membership = db.UserOrganizationUnits.Single();
        Assert.Equal((adminId, folder.Id, roles.Single(r => r.Name == "Folder Administrator").Id), (membership.UserId, membership.OrganizationUnitId, membership.RoleId.Value));

        var feeds = db.PackageFeeds.Where(f => f.TenantId == 1).OrderBy(f => f.Name).ToList();
        Assert.Equal(new[] { "Libraries", "Processes" }, feeds.Select(f => f.Name));
        var settings = db.Settings.Where(s => s.TenantId == 1).ToDictionary(s => s.Name, s => s.Value);
        Assert.Equal(feeds.Single(f => f.Purpose == UiPath.Orchestrator.Packages.Feeds.FeedType.Processes).ApiKey, settings["NuGet.Packages.ApiKey"]);
        Assert.Equal(feeds.Single(f => f.Purpose == UiPath.Orchestrator.Packages.Feeds.FeedType.Library).ApiKey, settings["NuGet.Activities.ApiKey"]);
        Assert.Equal("false", settings[SeedHelper.ClassicFoldersSettingName]);
        var template = db.Machines.Single(m => m.TenantId == 1);
        Assert.Equal(UiPath.Orchestrator.DataContracts.MachineType.Template, template.Type);
        Assert.True(Guid.TryParse(template.LicenseKey, out _));
    }

    [Fact]
    public void Tenant_seed_keeps_a_tenants_classic_folders_reads_external_feed_settings_and_leaves_other_tenants_alone()
    {
        _settings.AppSettings["Deployment.Libraries.Internal"] = "False";
        _settings.AppSettings["Deployment.Libraries.Url"] = "https://feeds.example.test/libraries";
        _settings.AppSettings["Deployment.Processes.AuthenticationType"] = "windowsauthentication";
        var arguments = new InitialSeedArguments { DefaultTenantAdminPassword = "Tenant-pass1" };

        using var db = new SqliteOrchestratorContext(_connectionString);
        CreateTables(db);
        db.Settings.Add(new Abp.Configuration.Setting(1, null, SeedHelper.ClassicFoldersSettingName, "true"));
        db.SaveChanges();
        new InitialTenantDbBuilder(db, arguments, new UiPath.Orchestrator.Core.Model.MultiTenancy.UiTenant { Id = 1, TenancyName = "Default" }, _settings).Create();
        new InitialTenantDbBuilder(db, arguments, new UiPath.Orchestrator.Core.Model.MultiTenancy.UiTenant { Id = 2, TenancyName = "Other" }, _settings).Create();

        Assert.Equal(new[] { "Administrator", "Robot" }, db.Roles.Where(r => r.TenantId == 1).Select(r => r.Name).OrderBy(n => n).ToList());
        Assert.Null(db.UserOrganizationUnits.Single().RoleId);
        var processes = db.PackageFeeds.Single(f => f.Name == "Processes");
        Assert.Equal((FeedAuthenticationType.WindowsAuthentication, false, false), (processes.AuthenticationType, processes.IsPublic, processes.IsExternal));
        var libraries = db.PackageFeeds.Single(f => f.Name == "Libraries");
        Assert.Equal((true, "https://feeds.example.test/libraries", null), (libraries.IsExternal, libraries.ExternalUrl, libraries.ApiKey));
        Assert.False(db.Settings.Any(s => s.Name == "NuGet.Activities.ApiKey"));
        Assert.Equal("true", db.Settings.Single(s => s.TenantId == 1 && s.Name == SeedHelper.ClassicFoldersSettingName).Value);
        Assert.False(db.Users.Any(u => u.TenantId == 2) || db.OrganizationUnits.Any(o => o.TenantId == 2) || db.Machines.Any(m => m.TenantId == 2));
    }

    [Fact]
    public void Folder_filters_show_the_users_folders_and_stamp_added_rows()
    {
        using (var db = new FolderNotesContext(_connectionString))
        {
            CreateTables(db);
            db.AbpSession = new FolderSession { UserId = 1, OrganizationUnitIds = new long[] { 10 } };
            db.Initialize();
            db.Notes.Add(new FolderNote { Text = "mine" });
            db.Notes.Add(new FolderNote { Text = "other", OrganizationUnitId = 20 });
            db.SaveChanges();
        }

        using (var db = new FolderNotesContext(_connectionString))
        {
            db.AbpSession = new FolderSession { UserId = 1, OrganizationUnitIds = new long[] { 10 } };
            db.Initialize();
            var note = Assert.Single(db.Notes.AsNoTracking().ToList());
            Assert.Equal(("mine", 10L), (note.Text, note.OrganizationUnitId.Value));
        }

        // With no signed-in user both filters are off, and every row is seen.
        using (var db = new FolderNotesContext(_connectionString))
        {
            db.AbpSession = new FolderSession();
            db.Initialize();
            Assert.Equal(2, db.Notes.AsNoTracking().Count());
        }
    }

    [Fact]
    public void Unfoldered_rows_are_seen_only_by_users_without_folders_and_two_folders_refuse_a_new_row()
    {
        using (var db = new FolderNotesContext(_connectionString))
        {
            CreateTables(db);
            db.AbpSession = new FolderSession { UserId = 1 };
            db.Initialize();
            db.Notes.Add(new FolderNote { Text = "no folder" });
            db.SaveChanges();
            Assert.Null(db.Notes.AsNoTracking().Single().OrganizationUnitId);
        }

        using (var db = new FolderNotesContext(_connectionString))
        {
            db.AbpSession = new FolderSession { UserId = 1, OrganizationUnitIds = new long[] { 10, 20 } };
            db.Initialize();
            Assert.Empty(db.Notes.AsNoTracking().ToList());
            db.Notes.Add(new FolderNote { Text = "where?" });
            Assert.Throws<BadRequestException>(() => db.SaveChanges());
        }
    }

    [Fact]
    public void An_unchanged_primary_entity_is_kept_as_the_audits_context_entry()
    {
        using var db = new FolderNotesContext(_connectionString);
        db.Notes.Attach(new FolderNote { Id = 7, Text = "mine", OrganizationUnitId = 10 });
        var component = new AuditorComponentConfigurator();
        component.SetPrimaryEntity<FolderNote>(n => n.Id, n => n.Text);

        var entries = AuditorDbContextParser.GetAuditorUnchangedEntries(AuditorDbContextParser.GetAuditorDbEntityEntries(db),
            component, new AuditorConfiguration(), new AuditorInfo());

        var entry = Assert.Single(entries);
        Assert.Equal((UiPath.Orchestrator.DataContracts.AuditAction.None, 7L, true, "mine"), (entry.Action, entry.EntityId.Value, entry.IsPrimary, entry.DisplayName));
        Assert.Equal(10L, (long)entry.Values["OrganizationUnitId"]);
    }

    [Fact]
    public void Analytics_factory_creates_its_context_over_the_insights_connection()
    {
        var factory = CreateThroughFactory<UiPathAnalyticsDbContextFactory, UiPathAnalyticsDbContext>();
        _settings.ConnectionStrings["Default"] = "unused";

        using var db = factory.Create();

        Assert.Equal(_connectionString, db.Database.Connection.ConnectionString);
        Assert.False(ApplicationContext.DataMaskingEnabled("Default"));
        CreateTables(db);
        db.IngestionMarkers.Add(new UiPath.Orchestrator.Analytics.Core.Model.UiIngestionMarker { TenantId = 3, Value = 7 });
        db.SaveChanges();
        Assert.Equal(7, db.IngestionMarkers.AsNoTracking().Single().Value);
    }
}

public sealed class EventsLedgerTests
{
    private sealed class JobCreated : UiPath.Orchestrator.DataContracts.LedgerBaseEvent
    {
        public string Job { get; set; }
    }

    [Fact]
    public async Task A_published_event_is_written_to_the_ledger_with_its_unit_of_work()
    {
        using var host = new P358.CoreTestHost();

        await host.Resolve<IEventsLedgerProvider>().AddEventToLedgerAsync(new JobCreated { Type = "job.created", EventId = "e1", TenantId = 3, Job = "j1" });

        var row = Assert.Single(host.InUnitOfWork(() => host.Resolve<IDbContextProvider<UiPathDbContext>>().GetDbContext().Ledger.ToList()));
        Assert.Equal(("e1", "job.created", 3), (row.EntityId, row.EventName, row.TenantId));
        Assert.Contains("\"j1\"", row.CustomData);
    }
}
