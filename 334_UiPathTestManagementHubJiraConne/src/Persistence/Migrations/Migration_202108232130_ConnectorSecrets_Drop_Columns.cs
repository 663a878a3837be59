/*
 * Slims tmjira.ConnectionSecrets: Up renames CreatedBy to TMUserId and drops the Created,
 * UpdatedBy and Updated columns, and Down adds the three columns back and restores the old name.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using FluentMigrator;
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.Jira.Connector.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202108232130)]
    [ExcludeFromCodeCoverage]
    public class Migration_202108232130_ConnectorSecrets_Drop_Columns : Migration
    {
        public override void Up()
        {
            Rename.Column("CreatedBy").OnTable("ConnectionSecrets")
                .InSchema("tmjira").To("TMUserId");
            
            Delete.Column("Created")
                .Column("UpdatedBy")
                .Column("Updated")
                .FromTable("ConnectionSecrets")
                .InSchema("tmjira");
        }

        public override void Down()
        {

            Create.Column("Created").OnTable("ConnectionSecrets")
                .InSchema("tmjira")
                .AsDateTime().NotNullable().WithDefaultValue(DateTime.UtcNow);

            Create.Column("Updated").OnTable("ConnectionSecrets")
                .InSchema("tmjira")
                .AsDateTime().Nullable();

            Create.Column("UpdatedBy").OnTable("ConnectionSecrets")
                .InSchema("tmjira")
                .AsGuid().Nullable();
            
            // Renamed last, mirroring Up, which renames first.
            Rename.Column("TMUserId").OnTable("ConnectionSecrets")
                .InSchema("tmjira").To("CreatedBy");
        }
    } 
}
