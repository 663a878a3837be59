/*
 * Adds a unique ascending index on tmcore.TestCases.AutomationId, and Down drops it again by the
 * same name.
 */
using FluentMigrator;
using FluentMigrator.SqlServer;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202006261045)]
    public class Migration_202006261045_TestCases_Unique_AutomationId : Migration
    {
        private const string AutomationIdIndex = "IX_TestCases_AutomationId";

        public override void Up()
        {
            // NullsNotDistinct produces a plain unique index, which SQL Server builds treating
            // NULLs as equal. At most one row may therefore lack an AutomationId, and creating the
            // index fails if existing rows hold duplicates.
            this.Create.Index(AutomationIdIndex)
                .OnTable("TestCases")         
                .InSchema("tmcore")             
                .OnColumn("AutomationId").Ascending()
                .WithOptions().UniqueNullsNotDistinct();
		}

        public override void Down()
        {
            this.Delete.Index(AutomationIdIndex)
                .OnTable("TestCases").InSchema("tmcore");
        }
    }
}
