/*
 * Adds a BackgroundTasks table to the tmprojectmigration schema for project migration background
 * tasks. The table layout comes from the generic base class, which gets the task type and two
 * nullable Guid type arguments.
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
[Migration(202206281011)]
[ExcludeFromCodeCoverage]
public class Migration_202206281011_AddProjectMigrationBackgroundTasks()
    : MigrationBackgroundTaskCreateTable<ProjectMigrationBackgroundTask, Guid?, Guid?>(
        "BackgroundTasks",
        "tmprojectmigration");
