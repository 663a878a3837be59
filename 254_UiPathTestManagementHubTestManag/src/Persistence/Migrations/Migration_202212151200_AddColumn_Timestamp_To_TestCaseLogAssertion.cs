/*
 * Adds a nullable date-time Timestamp column to tmcore.TestCaseLogAssertions on upgrade and drops
 * it on rollback; the version number in the Migration attribute sets where this runs among the
 * other migrations.
 */
using UiPath.TestManagementHub.TestManagement.Domain;
using System.Diagnostics.CodeAnalysis;
using FluentMigrator;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations;

[Tags(MigrationTags.V1)]
[Tags(MigrationTags.Development, MigrationTags.Staging, MigrationTags.Production)]
[Migration(202212151200)]
[ExcludeFromCodeCoverage]
public class Migration_202212151200_AddColumn_Timestamp_To_TestCaseLogAssertion : Migration
{
    public override void Up()
    {
        // The column is nullable, so assertion rows that already exist need no value and read as
        // null.
        Create.Column(nameof(TestCaseLogAssertionEntity.Timestamp)).OnTable("TestCaseLogAssertions").InSchema("tmcore").AsDateTime().Nullable();
    }

    public override void Down()
    {
        Delete.Column(nameof(TestCaseLogAssertionEntity.Timestamp)).FromTable("TestCaseLogAssertions").InSchema("tmcore");
    }
}
