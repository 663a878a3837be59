/*
 * Builds the analytics database context for the shared context-factory base, using the connection
 * string named "Insights" from the supplied settings provider.
 */
using UiPath.Orchestrator.Analytics.EntityFramework.EntityFramework;
using UiPath.Orchestrator.Configuration;
using UiPath.Orchestrator.DataAccess.Common;


namespace UiPath.Orchestrator.Analytics.EntityFramework.Migrations
{
    public class UiPathAnalyticsDbContextFactory : DbContextFactory<UiPathAnalyticsDbContext>
    {
        protected override UiPathAnalyticsDbContext CreateContext(ISettingsProvider settingsProvider)
        {
            // Only the connection string choice happens here; building the context is left to the
            // static Create method.
            return UiPathAnalyticsDbContext.Create(settingsProvider.GetConnectionString("Insights"));
        }
    }
}
