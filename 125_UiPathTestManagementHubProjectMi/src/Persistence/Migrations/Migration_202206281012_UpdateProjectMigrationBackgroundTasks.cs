/*
 * Changes the BackgroundTasks table in tmprojectmigration by adding a deduplication scope through
 * its generic base class. It uses the same table name, schema and type arguments as the migration
 * that creates the table.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using FluentMigrator;
using UiPath.Scheduler.FluentMigrator.SqlServer;
using UiPath.TestManagementHub.ProjectMigration.Abstractions;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.BackgroundTasks;

namespace UiPath.TestManagementHub.ProjectMigration.Persistence.Migrations;

[Tags(TestManagementHubConsts.MigrationTags.V1)]
[Tags(TestManagementHubConsts.MigrationTags.Development, TestManagementHubConsts.MigrationTags.Staging, TestManagementHubConsts.MigrationTags.Production)]
[Migration(202206281012)]
[ExcludeFromCodeCoverage]
public class Migration_202206281012_UpdateProjectMigrationBackgroundTasks()
    : MigrationBackgroundTaskAddDeduplicationScope<ProjectMigrationBackgroundTask, Guid?, Guid?>(
        "BackgroundTasks",
        "tmprojectmigration");
