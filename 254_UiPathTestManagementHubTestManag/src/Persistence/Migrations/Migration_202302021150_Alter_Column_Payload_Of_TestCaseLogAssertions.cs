/*
 * Widens the Payload column of tmcore.TestCaseLogAssertions to the largest string size and sets it
 * back to the default string type on rollback; the column stays nullable in both directions.
 */
using UiPath.TestManagementHub.TestManagement.Domain;
using System.Diagnostics.CodeAnalysis;
using FluentMigrator;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations;

[Tags(MigrationTags.V1)]
[Tags(MigrationTags.Development, MigrationTags.Staging, MigrationTags.Production)]
[Migration(202302021150)]
[ExcludeFromCodeCoverage]
public class Migration_202302021150_Alter_Column_Payload_Of_TestCaseLogAssertions : Migration
{
    public override void Up()
    {
        Alter.Table("TestCaseLogAssertions").InSchema("tmcore")
            .AlterColumn(nameof(TestCaseLogAssertionEntity.Payload))
            .AsString(int.MaxValue)
            .Nullable();
    }

    public override void Down()
    {
        Alter.Table("TestCaseLogAssertions").InSchema("tmcore")
            .AlterColumn(nameof(TestCaseLogAssertionEntity.Payload))
            .AsString()
            .Nullable();
    }
}
