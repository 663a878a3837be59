/*
 * Creates the ObjectMigrationLog table in the tmprojectmigration schema, which keeps an old and a
 * new identifier, a status and details for each object handled in a project migration job. Up
 * declares the columns, applies MigrationHelper.AddFastGuidForColumn to Id, adds a unique index,
 * and adds a foreign key to ProjectMigrationJobs; Down removes the helper setting and drops the
 * table. Migration 202209231000 later rebuilds this unique index without EntityName and widens
 * that column.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using FluentMigrator;
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.ProjectMigration.Persistence.Migrations
{
    /// <summary>
    /// Version 202206281016 runs directly after the step log table migration and before the
    /// EntityName change in 202209231000.
    /// </summary>
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202206281016)]
    [ExcludeFromCodeCoverage]
    public class Migration_202206281016_AddObjectMigrationLogTable : Migration
    {
        /// <summary>
        /// Constraint name given to MigrationHelper.CreateFk for the ProjectMigrationJobId link.
        /// </summary>
        private readonly string _fK_ObjectMigrationLog_ProjectMigrationJob = $"FK_ObjectMigrationLog_ProjectMigrationJobs_Id";

        public override void Up()
        {
            // EntityName is the only nullable column. Details and ObjectJson default to an empty
            // string, so an insert that leaves them out stores "" rather than failing the non-null
            // rule. Created has no default and must always be supplied.
            Create.Table(nameof(TestManagementHubProjectMigrationContext.ObjectMigrationLog))
                .InSchema("tmprojectmigration")
                .WithColumn(nameof(ObjectMigrationLog.Id)).AsGuid().PrimaryKey()
                .WithColumn(nameof(ObjectMigrationLog.EntityType)).AsInt32().NotNullable()
                .WithColumn(nameof(ObjectMigrationLog.OldObjectIdentifier)).AsString(256).NotNullable()
                .WithColumn(nameof(ObjectMigrationLog.NewObjectIdentifier)).AsString(256).NotNullable()
                .WithColumn(nameof(ObjectMigrationLog.EntityName)).AsString(256).Nullable()
                .WithColumn(nameof(ObjectMigrationLog.Status)).AsInt32().NotNullable()
                .WithColumn(nameof(ObjectMigrationLog.Details)).AsString(5000).NotNullable().WithDefaultValue(String.Empty)
                .WithColumn(nameof(ObjectMigrationLog.ObjectJson)).AsString(5000).NotNullable().WithDefaultValue(String.Empty)
                .WithColumn(nameof(ObjectMigrationLog.Created)).AsDateTime().NotNullable()
                .WithColumn(nameof(ObjectMigrationLog.ProjectMigrationJobId)).AsGuid().NotNullable()
                .WithColumn(nameof(ObjectMigrationLog.ProjectId)).AsGuid().NotNullable()
                .WithColumn(nameof(ObjectMigrationLog.TenantId)).AsGuid().NotNullable();

            // Follows Create.Table because it needs the Id column to exist.
            MigrationHelper.AddFastGuidForColumn(this, "tmprojectmigration",
            nameof(TestManagementHubProjectMigrationContext.ObjectMigrationLog), nameof(ObjectMigrationLog.Id));

            //add unique constraint
            Create.Index("IX_Unique_" + nameof(TestManagementHubProjectMigrationContext.ObjectMigrationLog))
                .OnTable(nameof(TestManagementHubProjectMigrationContext.ObjectMigrationLog))
                .InSchema("tmprojectmigration")
                .OnColumn(nameof(ObjectMigrationLog.Id)).Ascending()
                .OnColumn(nameof(ObjectMigrationLog.OldObjectIdentifier)).Ascending()
                .OnColumn(nameof(ObjectMigrationLog.EntityType)).Ascending()
                .OnColumn(nameof(ObjectMigrationLog.EntityName)).Ascending()
                .OnColumn(nameof(ObjectMigrationLog.ProjectId)).Ascending()
                .OnColumn(nameof(ObjectMigrationLog.ProjectMigrationJobId)).Ascending()
                .WithOptions().Unique();

            // Needs ProjectMigrationJobs to exist, since the key points at its Id column.
            MigrationHelper.CreateFk(this, "tmprojectmigration",
                _fK_ObjectMigrationLog_ProjectMigrationJob, nameof(TestManagementHubProjectMigrationContext.ObjectMigrationLog),
                nameof(ObjectMigrationLog.ProjectMigrationJobId), nameof(TestManagementHubProjectMigrationContext.ProjectMigrationJobs),
                nameof(ProjectMigrationJob.Id), null, false);
        }

        public override void Down()
        {
            // Runs before the table drop, mirroring Up in reverse; the index and foreign key go
            // with the dropped table.
            MigrationHelper.RemoveFastGuidForColumn(this, "tmprojectmigration",
            nameof(TestManagementHubProjectMigrationContext.ObjectMigrationLog), nameof(ObjectMigrationLog.Id));

            Delete
                .Table(nameof(TestManagementHubProjectMigrationContext.ObjectMigrationLog))
                .InSchema("tmprojectmigration");
        }
    }
}
