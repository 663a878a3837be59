/*
 * Packs the migration job's temp directory into a single package file and stores that file as a
 * project-export migration attachment. The job is first marked Running, then the zip is built and
 * measured, and the file is uploaded under retry. The shared task context supplies the temp
 * directory and package path. It receives the new attachment id and the package size in its
 * manifest.
 */
using System;
using System.Threading.Tasks;
using AutoMapper;
using Microsoft.Extensions.Logging;
using System.IO;
using UiPath.TestManagementHub.Common.Helper;
using UiPath.TestManagementHub.Common.Database;
using Microsoft.Extensions.DependencyInjection;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.MigrationProcessorInterfaces;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Enums;
using UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;
using Newtonsoft.Json;
using UiPath.TestManagementHub.SimpleServiceBus;
using UiPath.TestManagementHub.UserManagement.Abstractions.RequestModels;
using UiPath.TestManagementHub.Common.PagingSorting;
using Microsoft.Extensions.Caching.Memory;
using Newtonsoft.Json.Linq;
using UiPath.TestManagementHub.UserManagement.Abstractions;
using System.Linq.Expressions;
using Microsoft.AspNetCore.Http;

namespace UiPath.TestManagementHub.ProjectMigration.MigrationProcessors.Export
{
    /// <summary>
    /// Final export step: it depends on the task context already naming a temp directory and a
    /// package file path.
    /// </summary>
    public class ExportProjectPackageProcessor : ExportProcessorBase<ExportProjectPackageProcessor>, IProjectMigrationProcessor<ExportProjectPackageProcessor>
    {
        public ExportProjectPackageProcessor(IProjectExportUtilities<ExportProjectPackageProcessor> exportUtilities) : base(exportUtilities)
        {
        }

        protected override string MigrationStepName => nameof(ExportProjectPackageProcessor);

        public async Task Process(ProjectMigrationJobDto migrationJob, ProjectMigrationBackgroundTaskContext migrationTaskContext)
        {
            Logger.LogInformation("{MigrationStepName} started.", this.MigrationStepName);

            // update migration job status to "Running".
            var jobUpdateCommand = new UpdateProjectMigrationJob
            {
                Id = migrationJob.Id,
                Status = MigrationJobStatus.Running
            };
            // The status update is awaited before any file work starts, so the job reads as
            // Running while the zip is built and uploaded.
            await ProjectMigrationJobService.UpdateJobAsync(jobUpdateCommand);

            // Everything currently in the job temp directory goes into the package at the path
            // given by the context.
            FileSystemHelper.CreateZip(migrationTaskContext.MigrationJobTempDirectory, migrationTaskContext.PackageFileFullName);
            // Size is read from the finished zip on disk and reused for both the attachment record
            // and the manifest.
            var packageSize = new FileInfo(migrationTaskContext.PackageFileFullName).Length;

            using var scope = this.ServiceScopeFactory.CreateScope();
            // The operation context is resolved from a scope that stays alive until the method
            // returns.
            var operationContextAccessor = scope.ServiceProvider.GetRequiredService<IOperationContextAccessor>();
            var createAttachment = new CreateProjectMigrationAttachment()
            {
                ExpiryTime = DateTime.UtcNow.AddDays(this.ProjectMigrationConfiguration.ProjectExportPackageExpiryInDays),
                Type = MigrationAttachmentType.ProjectExport,
                FileName = Path.GetFileName(migrationTaskContext.PackageFileFullName),
                Folder = string.Empty,
                Overwrite = true,
                ProjectId = migrationJob.ProjectId,
                ProjectMigrationJobId = migrationJob.Id,
                SkipAddAttachmentCheck = true,
                UserId = operationContextAccessor.OperationContext.UserContext?.UserId,
                FileSize = packageSize
            };

            await Retry.IfThrowsAsync(async () =>
            {
                // The file is reopened on every attempt, so a retry reads from the start instead
                // of reusing a stream a failed attempt already consumed; each stream is disposed
                // when its attempt ends.
                using var stream = File.OpenRead(migrationTaskContext.PackageFileFullName);
                createAttachment.Stream = stream;
                var migrationAttachment = await this.ProjectMigrationAttachmentService.AddAsync(createAttachment);
                // The new attachment's id is kept in the shared context beside the manifest.
                migrationTaskContext.ExportedProjectPackageAttachmentId = migrationAttachment.Id;
            }, Logger, DatabaseExtensions.IsAnyRetryableException);

            // The manifest gets the same byte count that was sent with the attachment.
            migrationTaskContext.Manifest.PackageSize = packageSize;
            migrationTaskContext.Manifest.ChunkSize = 0;

            Logger.LogInformation("{MigrationStepName} finished.", this.MigrationStepName);
        }
    }
}
