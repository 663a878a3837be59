using System.Data.Common;
using System.Data.Entity;
using Abp.Events.Bus.Entities;
using Abp.Notifications;
using Abp.Zero.EntityFramework;
using UiPath.Orchestrator.Configuration;
using UiPath.Orchestrator.Core.Model.Authentication;
using UiPath.Orchestrator.Core.Model.Authorization.Folders;
using UiPath.Orchestrator.Core.Model.Authorization.Roles;
using UiPath.Orchestrator.Core.Model.Folders;
using UiPath.Orchestrator.Core.Model.Machine;
using UiPath.Orchestrator.Core.Model.MultiTenancy;
using UiPath.Orchestrator.Core.Model.Queues;
using UiPath.Orchestrator.Core.Model.Templates;
using UiPath.Orchestrator.DataAccess.Common;
using UiPath.Orchestrator.DataAccess.Common.Abstractions;
using UiPath.Orchestrator.Packages.Feeds;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.EntityFramework
{
    /// <summary>
    /// The orchestrator's database. Its schema comes from the migrations, so the context creates
    /// no database; queries are scoped to the session's folders (organization units) and added
    /// entities get the current folder.
    /// </summary>
    public class UiPathDbContext : AbpZeroDbContext<UiTenant, UiRole, UiUser>, IBulkOperationContext
    {
        static UiPathDbContext() => Database.SetInitializer<UiPathDbContext>(null);

        public UiPathDbContext(string nameOrConnectionString)
            : base(nameOrConnectionString)
        {
        }

        public UiPathDbContext(DbConnection existingConnection, bool contextOwnsConnection)
            : base(existingConnection, contextOwnsConnection)
        {
        }

        public ISettingsProvider SettingsProvider { get; private set; }

        public virtual DbSet<UiMessageTemplate> MessageTemplates { get; set; }

        public virtual DbSet<NotificationSubscriptionInfo> NotificationSubscriptions { get; set; }

        public virtual DbSet<UiQueueItemView> QueueItemsView { get; set; }

        public virtual DbSet<UiOrganizationUnit> OrganizationUnits { get; set; }

        public virtual DbSet<UiUserOrganizationUnitRole> UserOrganizationUnits { get; set; }

        public virtual DbSet<UiMachine> Machines { get; set; }

        public virtual DbSet<UiPackageFeed> PackageFeeds { get; set; }

        public virtual DbSet<UiOrganizationUnitPackageFeed> OrganizationUnitPackageFeeds { get; set; }

        public virtual DbSet<UiPath.Orchestrator.Packages.Storage.UiPackageDefinition> PackageDefinitions { get; set; }

        public virtual DbSet<UiPath.Orchestrator.Core.Model.Tags.UiTag> Tags { get; set; }

        public virtual DbSet<UiPath.Orchestrator.Core.Model.UiProcessSchedule> ProcessSchedules { get; set; }

        public virtual DbSet<UiPath.Orchestrator.Core.Model.Jobs.UiJob> Jobs { get; set; }

        /// <summary>
        /// The events ledger (its table named by the ledger's row type).
        /// </summary>
        public virtual DbSet<UiPath.Platform.Ledger.Model.UiLedger> Ledger { get; set; }

        public static UiPathDbContext Create(string connectionString, ISettingsProvider settingsProvider)
            => new UiPathDbContext(connectionString) { SettingsProvider = settingsProvider };

        /// <summary>
        /// Raises the change events of rows written by bulk statements, which the change tracker
        /// never saw.
        /// </summary>
        public void TriggerEntityChangeEvents(EntityChangeReport changeReport) => EntityChangeEventHelper.TriggerEvents(changeReport);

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

        public override System.Threading.Tasks.Task<int> SaveChangesAsync(System.Threading.CancellationToken cancellationToken)
        {
            this.ApplyOrganizationUnit();
            return base.SaveChangesAsync(cancellationToken);
        }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            base.OnModelCreating(modelBuilder);
            modelBuilder.CreateOrganizationUnitFilters();

            // The tables as the migrations name them.
            modelBuilder.Entity<UiTenant>().ToTable("Tenants");
            modelBuilder.Entity<UiRole>().ToTable("Roles");
            modelBuilder.Entity<UiUser>().ToTable("Users");
            modelBuilder.Entity<UiMessageTemplate>().ToTable("MessageTemplates");
            modelBuilder.Entity<NotificationSubscriptionInfo>().ToTable("NotificationSubscriptions");
            modelBuilder.Entity<NotificationInfo>().ToTable("Notifications");
            modelBuilder.Entity<TenantNotificationInfo>().ToTable("TenantNotifications");
            modelBuilder.Entity<UserNotificationInfo>().ToTable("UserNotifications");
            modelBuilder.Entity<UiPath.Orchestrator.Core.Model.Sessions.UiSession>().ToTable("Sessions");
            modelBuilder.Entity<UiQueueItemView>().ToTable("QueueItems");
            modelBuilder.Entity<UiOrganizationUnit>().ToTable("OrganizationUnits");
            modelBuilder.Entity<UiUserOrganizationUnitRole>().ToTable("UserOrganizationUnits");
            modelBuilder.Entity<UiMachine>().ToTable("Machines");
            modelBuilder.Entity<UiPackageFeed>().ToTable("PackageFeeds");
            modelBuilder.Entity<UiOrganizationUnitPackageFeed>().ToTable("OrganizationUnitPackageFeeds");
            modelBuilder.Entity<UiPath.Orchestrator.Packages.Storage.UiPackageDefinition>().ToTable("PackageDefinitions");
            modelBuilder.Entity<UiPath.Orchestrator.Core.Model.Tags.UiTag>().ToTable("Tags");
            modelBuilder.Entity<UiPath.Orchestrator.Core.Model.Jobs.UiJob>().ToTable("Jobs");
            modelBuilder.Entity<UiPath.Orchestrator.Core.Model.UiRelease>().ToTable("Releases");
            modelBuilder.Entity<UiPath.Orchestrator.Core.Model.UiEnvironment>().ToTable("Environments")
                .HasMany(e => e.Robots).WithMany().Map(m => m.ToTable("RobotsXEnvironments").MapLeftKey("EnvironmentId").MapRightKey("RobotId"));
            modelBuilder.Entity<UiPath.Orchestrator.Core.Model.Robot.UiRobot>().ToTable("Robots")
                .HasOptional(r => r.Machine).WithMany().Map(m => m.MapKey("MachineId"));
            modelBuilder.Entity<UiPath.Orchestrator.Core.Model.UiProcessSchedule>().ToTable("ProcessSchedules")
                .HasMany(s => s.ExecutorRobots).WithMany().Map(m => m.ToTable("ProcessSchedulesXRobots").MapLeftKey("ProcessScheduleId").MapRightKey("RobotId"));
        }
    }
}
