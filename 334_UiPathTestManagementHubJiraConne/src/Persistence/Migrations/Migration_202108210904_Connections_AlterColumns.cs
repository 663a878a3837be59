/*
 * Relaxes tmjira.Connections so that ServerUrl and UserName may be null; Down makes both NOT NULL
 * again in reverse order.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using FluentMigrator;
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.Jira.Connector.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202108210904)]
    [ExcludeFromCodeCoverage]
    public class Migration_202108210904_Connections_AlterColumns : Migration
    {
        public override void Up()
        {
            // Each column is altered in its own statement, and AsString() is restated because an
            // alter redefines the column's full type.
            Alter.Table("Connections")
                .InSchema("tmjira")
                .AlterColumn("ServerUrl").AsString().Nullable();
            Alter.Table("Connections")
                .InSchema("tmjira")
                .AlterColumn("UserName").AsString().Nullable();
        }

        public override void Down()
        {
            // Down fails if any connection stored a null UserName or ServerUrl after Up, since
            // existing rows must meet the restored constraint.
            Alter.Table("Connections")
                .InSchema("tmjira")
                .AlterColumn("UserName").AsString().NotNullable();
            Alter.Table("Connections")
                .InSchema("tmjira")
                .AlterColumn("ServerUrl").AsString().NotNullable();
        }
    }
}
