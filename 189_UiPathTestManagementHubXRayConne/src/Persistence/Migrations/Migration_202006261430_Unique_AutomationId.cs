/*
 * Adds a unique ascending index on the AutomationId column of tmxray.TestCases, with NULLs treated
 * as equal, so at most one row may have a null AutomationId. Down drops the index by the same
 * name.
 */
using FluentMigrator;
using FluentMigrator.SqlServer;

namespace UiPath.TestManagementHub.XRay.Connector.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202006261430)]
    public class Migration_202006261430_Unique_AutomationId : Migration
    {
        /// <summary>
        /// Up and Down both use this name, so Down drops exactly the index that Up created.
        /// </summary>
        private const string AutomationIdIndex = "IX_TestCases_AutomationId";

        /// <summary>
        /// Creating the index fails if existing rows already share an AutomationId value, or if
        /// more than one row has a null.
        /// </summary>
        public override void Up() =>
            Create.Index(AutomationIdIndex)
                .OnTable("TestCases").InSchema("tmxray").OnColumn("AutomationId").Ascending().WithOptions()
                .UniqueNullsNotDistinct();

        public override void Down() =>
            Delete.Index(AutomationIdIndex).OnTable("TestCases").InSchema("tmxray");
    }
}
