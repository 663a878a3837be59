/*
 * Adds a non-nullable integer Status column to tmxray.TestExecutions and fills existing rows with
 * the default value 4. Down drops the column along with its values.
 */
using FluentMigrator;

namespace UiPath.TestManagementHub.XRay.Connector.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202006271200)]
    public class Migration_202006271200_AddStatusToTestExecutions : Migration
    {
        public override void Up() =>
            Alter.Table("TestExecutions").InSchema("tmxray")
                .AddColumn("Status").AsInt32().NotNullable().WithDefaultValue(4);

        public override void Down() =>
            Delete.Column("Status").FromTable("TestExecutions").InSchema("tmxray");
    }
}
