/*
 * Adds a nullable AutomationId Guid column to TestCases in the tmxray schema; Down removes it.
 */
using FluentMigrator;
using System;

namespace UiPath.TestManagementHub.XRay.Connector.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202006230800)]
    public class Migration_202006230800_TestCases_AddAutomationId : FluentMigrator.Migration
    {
        public override void Up()
        {
            // Because the column is nullable, rows that already exist need no value when it is
            // added.
            Alter.Table("TestCases").InSchema("tmxray")
            .AddColumn("AutomationId").AsGuid().Nullable();
        }

        public override void Down()
        {
            Delete.Column("AutomationId").FromTable("TestCases").InSchema("tmxray");
        }
    }
}
