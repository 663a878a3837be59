/*
 * Creates the tmai schema on upgrade and drops it on rollback; its lower version number sorts it
 * before the BackgroundTasks migrations that use this schema.
 */
using System.Diagnostics.CodeAnalysis;
using FluentMigrator;

namespace UiPath.TestManagementHub.AISolutions.Persistence.Migrations;

[Tags("V1")]
[Tags("Development", "Staging", "Production")]
[Migration(202306021600)]
[ExcludeFromCodeCoverage]
public class Migration_202306021600_Add_Schema : Migration
{
    public override void Up()
    {
        Create.Schema("tmai");
    }

    public override void Down()
    {
        Delete.Schema("tmai");
    }
}
