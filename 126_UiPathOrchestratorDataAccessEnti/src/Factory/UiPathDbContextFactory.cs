/*
 * Supplies UiPathDbContext instances to the shared DbContextFactory base, built from the
 * configured settings.
 */
using UiPath.Orchestrator.Configuration;
using UiPath.Orchestrator.DataAccess.Common;
using UiPath.Orchestrator.DataAccess.EntityFramework.EntityFramework;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations.Factory
{
    public class UiPathDbContextFactory : DbContextFactory<UiPathDbContext>
    {
        protected override UiPathDbContext CreateContext(ISettingsProvider settingsProvider)
        {
            // Uses the connection string named Default and passes the same settings provider into
            // the new context.
            return UiPathDbContext.Create(settingsProvider.GetConnectionString("Default"), settingsProvider);
        }
    }
}
