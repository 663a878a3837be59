/*
 * Schema migration that adds a nullable boolean EnableCoverage column to tmorch.LinkedTestSets and
 * removes it again on rollback.
 */
using System.Diagnostics.CodeAnalysis;
using FluentMigrator;

namespace UiPath.TestManagementHub.Orchestrator.Persistence.Migrations;

[Tags("V1")]
[Tags("Development", "Staging", "Production")]
[Migration(202305310217)]
[ExcludeFromCodeCoverage]
public class Migration_202305310217_AddEnableCoverageColumnInLinkedTestSetTable : Migration
{
    public override void Up() => Create
        .Column("EnableCoverage")
        .OnTable("LinkedTestSets")
        .InSchema("tmorch")
        .AsBoolean()
        .Nullable();

    public override void Down() => Delete
        .Column("EnableCoverage")
        .FromTable("LinkedTestSets")
        .InSchema("tmorch");
}
