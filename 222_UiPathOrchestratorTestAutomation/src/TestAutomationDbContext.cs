using System.Data.Entity;

namespace UiPath.Orchestrator.TestAutomation.EntityFramework
{
    /// <summary>
    /// The test automation module's database context, on its own connection string.
    /// </summary>
    public class TestAutomationDbContext : DbContext
    {
        public TestAutomationDbContext(string nameOrConnectionString)
            : base(nameOrConnectionString)
        {
        }

        public static TestAutomationDbContext Create(string connectionString)
        {
            return new TestAutomationDbContext(connectionString);
        }
    }
}
