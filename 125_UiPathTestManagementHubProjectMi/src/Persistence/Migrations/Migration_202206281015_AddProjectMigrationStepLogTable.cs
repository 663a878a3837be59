/*
 * Creates the ProjectMigrationStepLog table in the tmprojectmigration schema and drops it on
 * rollback. Up declares the columns, applies MigrationHelper.AddFastGuidForColumn to Id, adds a
 * unique index, and links ProjectMigrationJobId to ProjectMigrationJobs through a foreign key.
 * Table and column names come from nameof on context and entity members, so renaming those members
 * changes the names this migration targets.
 */
using System.Diagnostics.CodeAnalysis;
using FluentMigrator;
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.ProjectMigration.Persistence.Migrations
{
    /// <summary>
    /// FluentMigrator runs migrations in ascending order of the number in the Migration attribute,
    /// so this one runs before 202206281016, which builds ObjectMigrationLog the same way.
    /// </summary>
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202206281015)]
    [ExcludeFromCodeCoverage]
    public class Migration_202206281015_AddProjectMigrationStepLogTable : Migration
    {
        /// <summary>
        /// Constraint name passed to MigrationHelper.CreateFk for the link from
        /// ProjectMigrationJobId to ProjectMigrationJobs.Id.
        /// </summary>
        private readonly string _fK_ProjectMigrationStepLog_ProjectMigrationJob = $"FK_ProjectMigrationStepLog_ProjectMigrationJobs_Id";

        public override void Up()
        {
            // Every column is non-null, and only ObjectCount has a default, so an insert that
            // omits it stores 0. The unique index below allows one row per MigrationStep, Folder,
            // FileName, ProjectMigrationJobId and ProjectId, so logging the same step for the same
            // file twice in one job fails instead of adding a row.
            Create.Table(nameof(TestManagementHubProjectMigrationContext.ProjectMigrationStepLog))
                .InSchema("tmprojectmigration")
                .WithColumn(nameof(ProjectMigrationStepLog.Id)).AsGuid().PrimaryKey()
                .WithColumn(nameof(ProjectMigrationStepLog.MigrationStep)).AsString(256).NotNullable()
                .WithColumn(nameof(ProjectMigrationStepLog.Folder)).AsString(256).NotNullable()
                .WithColumn(nameof(ProjectMigrationStepLog.FileName)).AsString(256).NotNullable()
                .WithColumn(nameof(ProjectMigrationStepLog.EntityType)).AsInt32().NotNullable()
                .WithColumn(nameof(ProjectMigrationStepLog.Status)).AsInt32().NotNullable()
                .WithColumn(nameof(ProjectMigrationStepLog.ObjectCount)).AsInt32().NotNullable().WithDefaultValue(0)
                .WithColumn(nameof(ProjectMigrationStepLog.Created)).AsDateTime().NotNullable()
                .WithColumn(nameof(ProjectMigrationStepLog.Updated)).AsDateTime().NotNullable()
                .WithColumn(nameof(ProjectMigrationStepLog.ProjectMigrationJobId)).AsGuid().NotNullable()
                .WithColumn(nameof(ProjectMigrationStepLog.ProjectId)).AsGuid().NotNullable()
                .WithColumn(nameof(ProjectMigrationStepLog.TenantId)).AsGuid().NotNullable();

            // Placed after Create.Table because it targets the Id column that the table definition
            // declares.
            MigrationHelper.AddFastGuidForColumn(this, "tmprojectmigration",
            nameof(TestManagementHubProjectMigrationContext.ProjectMigrationStepLog), nameof(ProjectMigrationStepLog.Id));

            //add unique constraint
            Create.Index("IX_Unique_" + nameof(TestManagementHubProjectMigrationContext.ProjectMigrationStepLog))
                .OnTable(nameof(TestManagementHubProjectMigrationContext.ProjectMigrationStepLog))
                .InSchema("tmprojectmigration")
                .OnColumn(nameof(ProjectMigrationStepLog.MigrationStep)).Ascending()
                .OnColumn(nameof(ProjectMigrationStepLog.Folder)).Ascending()
                .OnColumn(nameof(ProjectMigrationStepLog.FileName)).Ascending()
                .OnColumn(nameof(ProjectMigrationStepLog.ProjectMigrationJobId)).Ascending()
                .OnColumn(nameof(ProjectMigrationStepLog.ProjectId)).Ascending()
                .WithOptions().Unique();

            // The referenced ProjectMigrationJobs table must already exist when this migration
            // runs.
            MigrationHelper.CreateFk(this, "tmprojectmigration",
                _fK_ProjectMigrationStepLog_ProjectMigrationJob, nameof(TestManagementHubProjectMigrationContext.ProjectMigrationStepLog),
                nameof(ProjectMigrationStepLog.ProjectMigrationJobId), nameof(TestManagementHubProjectMigrationContext.ProjectMigrationJobs),
                nameof(ProjectMigrationJob.Id), null, false);
        }

        public override void Down()
        {
            // Undoes the Up helper call before the table is dropped, reversing Up's order; the
            // index and foreign key are not removed separately, because they go with the table.
            MigrationHelper.RemoveFastGuidForColumn(this, "tmprojectmigration",
            nameof(TestManagementHubProjectMigrationContext.ProjectMigrationStepLog), nameof(ProjectMigrationStepLog.Id));

            Delete
                .Table(nameof(TestManagementHubProjectMigrationContext.ProjectMigrationStepLog))
                .InSchema("tmprojectmigration");
        }
    }
}
