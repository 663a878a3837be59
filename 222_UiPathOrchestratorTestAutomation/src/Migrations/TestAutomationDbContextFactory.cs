/*
 * Overrides the base DbContextFactory's CreateContext hook: it reads the connection string stored
 * under the name "TestAutomation" from the settings provider and passes it to
 * TestAutomationDbContext.Create to build the context.
 */
using UiPath.Orchestrator.Configuration;
using UiPath.Orchestrator.DataAccess.Common;

namespace UiPath.Orchestrator.TestAutomation.EntityFramework.Migrations;

public class TestAutomationDbContextFactory : DbContextFactory<TestAutomationDbContext>
{
    protected override TestAutomationDbContext CreateContext(ISettingsProvider settingsProvider)
    {
        var connectionString = settingsProvider.GetConnectionString("TestAutomation");
        return TestAutomationDbContext.Create(connectionString);
    }
}
