/*
 * Adds four boolean sync flags to tmcore.Connectors and then sets them from each connector's Type.
 * Jira connectors get requirement syncing, plus defect syncing when their tmjira connection's
 * DefectType is 'Bug'. XRay connectors get test case and execution syncing. Down drops the four
 * columns, so the populated flags are lost.
 */
using System;
using FluentMigrator;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
    [Tags("V1")]
    [Tags(MigrationTags.Development, MigrationTags.Staging, MigrationTags.Production)]
    [Migration(202008101230)]
    public class Migration_202008101230_ConnectorCapabilities : Migration
    {
        public override void Up()
        {
            // The false default fills rows that already exist, so the columns can be NOT NULL at
            // once. The updates below then only set flags to true, and connectors of any other
            // type keep all four flags false.
            Alter.Table("Connectors").InSchema("tmcore")
                .AddColumn("SyncRequirements").AsBoolean().NotNullable().WithDefaultValue(false)
                .AddColumn("SyncDefects").AsBoolean().NotNullable().WithDefaultValue(false)
                .AddColumn("SyncTestCases").AsBoolean().NotNullable().WithDefaultValue(false)
                .AddColumn("SyncExecutions").AsBoolean().NotNullable().WithDefaultValue(false);

            // Populate Requirement syncing for Jira connectors
            Execute.Sql($"UPDATE core SET SyncRequirements = 1 FROM [tmcore].[Connectors] core WHERE core.Type = 'Jira'");

            // Populate Defects syncing for Jira connectors
            Execute.Sql($"UPDATE core SET SyncDefects = 1 FROM [tmcore].[Connectors] core JOIN [tmjira].[Connections] jira ON core.Id = jira.Id WHERE core.Type = 'Jira' AND jira.DefectType = 'Bug'");

            // Populate TestCases and Executions syncing for XRay connectors
            Execute.Sql($"UPDATE core SET SyncTestCases = 1 FROM [tmcore].[Connectors] core WHERE core.Type = 'XRay'");
            // This uses the same XRay filter as the previous statement, so every XRay connector
            // ends with both flags set.
            Execute.Sql($"UPDATE core SET SyncExecutions = 1 FROM [tmcore].[Connectors] core WHERE core.Type = 'XRay'");
        }

        /// <summary>
        /// Down is written out by hand because the Execute.Sql steps in Up can't be reversed
        /// automatically.
        /// </summary>
        public override void Down()
        {
            // Each column is dropped with its own statement, which removes the data that Up wrote
            // into it.
            Delete.Column("SyncRequirements").FromTable("Connectors").InSchema("tmcore");
            Delete.Column("SyncDefects").FromTable("Connectors").InSchema("tmcore");
            Delete.Column("SyncTestCases").FromTable("Connectors").InSchema("tmcore");
            Delete.Column("SyncExecutions").FromTable("Connectors").InSchema("tmcore");
        }
    }
}
