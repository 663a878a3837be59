/*
 * Adds a nullable datetime2 LastRequirementsPolling column to tmredmine.Connections. Because this
 * is an auto-reversing migration, FluentMigrator derives the rollback itself by deleting the
 * column.
 */
namespace UiPath.TestManagementHub.Redmine.Connector.Persistence.Migrations;

using System.Diagnostics.CodeAnalysis;

using FluentMigrator;

[Tags("V1")]
[Tags("Development", "Staging", "Production")]
[Migration(202202241400L)]
[ExcludeFromCodeCoverage]
public class Migration_202202241400_AddLastRequirementsPollingInConnection : AutoReversingMigration
{
    public override void Up()
    {
        this.Create.Column("LastRequirementsPolling")
            .OnTable("Connections")
            .InSchema("tmredmine")
            .AsDateTime2()
            .Nullable();
    }
}
