/*
 * Adds two columns to tmcore.TestSets: a required integer Source, which existing rows receive as 1
 * through its default, and an optional ExternalTestSetId GUID. AutoReversingMigration derives the
 * rollback from these Create.Column calls.
 */
using System;
using FluentMigrator;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
    [Tags("V1")]
    [Tags(MigrationTags.Development, MigrationTags.Staging, MigrationTags.Production)]
    [Migration(202008211330)]
    public class Migration_202008211330_TestSet_ExternalSource : AutoReversingMigration
    {
        public override void Up()
        {
            Create.Column("Source").OnTable("TestSets")
                .InSchema("tmcore").AsInt32()
                .NotNullable()
                .WithDefaultValue(1);

            Create.Column("ExternalTestSetId").OnTable("TestSets")
                .InSchema("tmcore").AsGuid()
                .Nullable();

        }
    }
}
