/*
 * Adds a non-null ProjectTimeZone string column to tmcore.ProjectSettings. As an
 * AutoReversingMigration, its Down is derived from Up.
 */
using System.Diagnostics.CodeAnalysis;
using FluentMigrator;
using UiPath.TestManagementHub.TestManagement.Domain;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations.Scripts;

[Tags(nameof(MigrationTags.V1))]
[Tags(nameof(MigrationTags.Development), nameof(MigrationTags.Staging), nameof(MigrationTags.Production))]
[ExcludeFromCodeCoverage]
[Migration(202311081555)]
public class Migration_202311081555_AddProjectTimeZoneToProjectSetting : AutoReversingMigration
{
    public override void Up()
    {
        // The UTC default lets existing rows satisfy NotNullable when the column is added.
        Create.Column(nameof(ProjectSettingsEntity.ProjectTimeZone))
            .OnTable("ProjectSettings")
            .InSchema("tmcore")
            .AsString()
            .NotNullable()
            .WithDefaultValue("UTC");
    }
}
