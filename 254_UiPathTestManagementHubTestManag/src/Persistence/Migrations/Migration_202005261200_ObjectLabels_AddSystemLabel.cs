/*
 * Adds a boolean system_label column with a default of false to ObjectLabels in the dbo.label
 * schema, and Down drops that column again, so this step can be rolled back.
 */
using FluentMigrator;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations;

[Migration(202005261200)]
[Tags("V1")]
[Tags("Development", "Staging", "Production")]
public class Migration_202005261200_ObjectLabels_AddSystemLabel : Migration
{
    private const string lblSchema = "dbo.label";

    public override void Down()
    {
        Delete.Column("system_label").FromTable("ObjectLabels").InSchema(lblSchema);
    }

    public override void Up()
    {
        Alter.Table("ObjectLabels")
        .InSchema(lblSchema)
        .AddColumn("system_label")
        .AsBoolean()
        .WithDefaultValue(false);
    }
}
