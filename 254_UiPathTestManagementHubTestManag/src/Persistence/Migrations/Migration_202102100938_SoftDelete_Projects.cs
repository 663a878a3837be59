/*
 * Adds soft-delete columns to Projects, ProjectSettings and Connectors; the reversal is derived
 * automatically from these expressions.
 */
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations;

[Tags("V1")]
[Tags("Development", "Staging", "Production")]
[Migration(202102100938)]
public class Migration_202102100938_SoftDelete_Projects : AutoReversingMigration
{
    public override void Up()
    {
        var schemaName = "tmcore";

        // The helper is an extension on the migration, so its expressions become part of this
        // migration's recorded steps.
        this.CreateSoftDeleteColumns("Projects", schemaName);
        this.CreateSoftDeleteColumns("ProjectSettings", schemaName);
        this.CreateSoftDeleteColumns("Connectors", schemaName);
    }
}
