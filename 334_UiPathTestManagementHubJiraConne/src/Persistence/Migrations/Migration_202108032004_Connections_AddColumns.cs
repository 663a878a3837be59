/*
 * Extends tmjira.Connections: Up adds a nullable CloudApiToken column and a Type column and lets
 * Password be null, and Down undoes these in the same order.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using FluentMigrator;
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.Jira.Connector.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202108032004)]
    [ExcludeFromCodeCoverage]
    public class Migration_202108032004_Connections_AddColumns : Migration
    {
        public override void Up()
        {
            Create.Column("CloudApiToken").OnTable("Connections")
                .InSchema("tmjira")
                .AsString()
                .Nullable();

            Alter.Table("Connections")
                .InSchema("tmjira")
                .AlterColumn("Password").AsString().Nullable();

            // The default lets a NOT NULL column be added to a table that already has rows, and
            // each existing connection is given Jira.
            Create.Column("Type").OnTable("Connections")
                .InSchema("tmjira")
                .AsString()
                .NotNullable().WithDefaultValue("Jira");
        }

        public override void Down()
        {
            Delete.Column("CloudApiToken").FromTable("Connections")
                .InSchema("tmjira");

            // Making Password NOT NULL again fails if any row was saved with a null Password after
            // Up ran.
            Alter.Table("Connections")
                .InSchema("tmjira")
                .AlterColumn("Password").AsString().NotNullable();

            Delete.Column("Type").FromTable("Connections")
                .InSchema("tmjira");
        }
    }
}
