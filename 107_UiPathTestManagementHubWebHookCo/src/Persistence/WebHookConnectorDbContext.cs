/*
 * Entity Framework Core context that maps webhook connections and background tasks to the
 * tmwebhook schema. It reuses the table layout that the migrations create.
 */
using Microsoft.EntityFrameworkCore;
using UiPath.TestManagementHub.Common.Database;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Connectors.ConnectorContract.BaseServices;
using UiPath.TestManagementHub.WebHook.Connector.BackgroundTasks;
using UiPath.TestManagementHub.WebHook.Connector.Domain;
using UiPath.Scheduler.EntityFrameworkCore.Extensions;

namespace UiPath.TestManagementHub.WebHook.Connector.Persistence
{
    public class WebHookConnectorDbContext : DbContextBase, IConnectorDbContext<WebHookConnectionEntity>
    {
        public WebHookConnectorDbContext(IContextPropertiesProvider contextPropertiesProvider, DbContextOptions options) : base(contextPropertiesProvider, options)
        { }

        public DbSet<WebHookConnectionEntity> Connections { get; set; }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            // The base configuration runs first, so the settings below override anything it sets.
            base.OnModelCreating(modelBuilder);
            // This literal must match the migrations' SCHEMA constant, or queries would target a
            // schema that was never created.
            modelBuilder.HasDefaultSchema("tmwebhook");

            // The enum is stored as an int to match the Int32 column created by the initial
            // migration.
            modelBuilder.Entity<WebHookConnectionEntity>()
                .Property(p => p.AuthenticationHeaderType)
                .HasConversion<int>();

            modelBuilder.Entity<WebHookConnectionEntity>()
                .Property(p => p.EventTypes)
                .HasConversion<int>();

            // The table name and schema must match the ones the background-task migrations use.
            modelBuilder.ConfigureBackgroundTasks<WebHookBackgroundTask>("BackgroundTasks", "tmwebhook");
        }
    }
}
