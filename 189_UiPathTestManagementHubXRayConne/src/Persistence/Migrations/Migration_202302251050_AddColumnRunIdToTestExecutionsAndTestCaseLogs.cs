/*
 * Adds a required integer RunId to both tmxray.TestExecutions and tmxray.TestCaseLogs, matching
 * RunId on XRayTestExecutionDto. Down drops both columns.
 */
using System.Diagnostics.CodeAnalysis;

using FluentMigrator;

namespace UiPath.TestManagementHub.XRay.Connector.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202302251050)]
    [ExcludeFromCodeCoverage]
    public class Migration_202302251050_AddColumnRunIdToTestExecutionsAndTestCaseLogs: Migration
    {
        public override void Up()
        {
            // Because the column is NOT NULL, default 1 fills every existing row, so all rows from
            // before this change read RunId 1.
            Create.Column("RunId")
                .OnTable("TestExecutions")
                .InSchema("tmxray")
                .AsInt32()
                .NotNullable()
                .WithDefaultValue(1);

            Create.Column("RunId")
                .OnTable("TestCaseLogs")
                .InSchema("tmxray")
                .AsInt32()
                .NotNullable()
                .WithDefaultValue(1);
        }

        public override void Down()
        {
            Delete.Column("RunId").FromTable("TestExecutions").InSchema("tmxray");
            Delete.Column("RunId").FromTable("TestCaseLogs").InSchema("tmxray");
        }
    }
}
