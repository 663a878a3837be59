/*
 * Adds a nullable AutomationId GUID column to tmsnow.TestCases, so rows already present need no
 * value.
 */
using FluentMigrator;

namespace UiPath.TestManagementHub.ServiceNow.Connector.Persistence.Migrations;

[Tags("V1")]
[Tags("Development", "Staging", "Production")]
[Migration(202011101000)]
public class Migration_202011101000_AddAutomationId : AutoReversingMigration
{
    public override void Up()
    {
        Create.Column("AutomationId").OnTable("TestCases").InSchema("tmsnow").AsGuid().Nullable();
    }
}
