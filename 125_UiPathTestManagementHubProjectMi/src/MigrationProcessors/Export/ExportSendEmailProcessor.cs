/*
 * Builds and sends the email that tells the user who started a project export whether it completed
 * or failed. Process marks the job as Completing, looks up the job's creator, and assembles an
 * HTML SendEmailCommand whose subject and body are chosen by the task context's IsError flag.
 * Bodies come from HTML templates in an Assets folder beside the executing assembly, with {{name}}
 * placeholders filled from the manifest, configuration and user record. The command is put on the
 * simple service bus with retries, and any exception is logged rather than rethrown.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Helper;
using UiPath.TestManagementHub.Notification.Abstractions.Commands;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Commands;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Enums;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.MigrationProcessorInterfaces;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.SimpleServiceBus;
using UiPath.TestManagementHub.UserManagement.Services;

namespace UiPath.TestManagementHub.ProjectMigration.MigrationProcessors.Export
{
    public class ExportSendEmailProcessor : ExportProcessorBase<ExportSendEmailProcessor>, IProjectMigrationProcessor<ExportSendEmailProcessor>
    {
        private const string _assetFolder = "Assets";
        private const string _exportCompletedEmailTemplateFileName = "ExportEmailTemplate-Completed.html";
        private const string _exportFailedEmailTemplateFileName = "ExportEmailTemplate-Failed.html";
        private readonly ISimpleServiceBus _simpleServiceBus;
        private readonly IUserAuthService _userAuthService;

        public ExportSendEmailProcessor(IProjectExportUtilities<ExportSendEmailProcessor> exportUtilities, ISimpleServiceBus simpleServiceBus, IUserAuthService userAuthService) : base(exportUtilities)
        {
            _simpleServiceBus = simpleServiceBus;
            _userAuthService = userAuthService;
        }

        protected override string MigrationStepName => nameof(ExportSendEmailProcessor);

        public async Task Process(ProjectMigrationJobDto migrationJob, ProjectMigrationBackgroundTaskContext migrationTaskContext)
        {
            Logger.LogInformation("{MigrationStepName} started.", MigrationStepName);
            await ProjectMigrationJobService.UpdateJobAsync(new UpdateProjectMigrationJob
            {
                Id = migrationJob.Id,
                Status = MigrationJobStatus.Completing
            });

            try
            {
                // The recipient is the user recorded as the job's creator.
                var userDto = await _userAuthService.GetUserByIdAsync(migrationJob.CreatedBy);

                // The job Id is sent as the CorrelationId, which ties the email to the export job
                // it reports on.
                SendEmailCommand sendEmailCommand = new()
                {
                    Format = Notification.Abstractions.Commands.EmailTextFormat.Html,
                    Body = GetEmailBody(migrationJob, migrationTaskContext, userDto),
                    Subject = GetEmailSubject(migrationTaskContext),
                    Recipients = new[] { userDto.Email },
                    CorrelationId = migrationJob.Id
                };

                // Only the bus send is retried, using the default retry condition; the user lookup
                // and the template reading run once.
                await Retry.IfThrowsAsync(async () =>
                {
                    await _simpleServiceBus.Send<SendEmailCommand>(sendEmailCommand);
                },
                Logger);
            }
            catch (Exception ex)
            {
                // There is no rethrow: a failure to look up the user, read a template or send the
                // email is only logged. Process still logs that it finished and returns normally.
                Logger.LogError("Error in {MigrationStepName}: {ExceptionDetails}",
                    MigrationStepName,
                    ex.GetDetails());
            }

            Logger.LogInformation("{MigrationStepName} finished.", MigrationStepName);
        }

        private static string GetEmailSubject(ProjectMigrationBackgroundTaskContext migrationTaskContext)
        {
            if (!migrationTaskContext.IsError)
            {
                return "UiPath Test Manager - Project export completed";
            }
            else
            {
                return "UiPath Test Manager - Project export failed";
            }
        }

        private string GetEmailBody(ProjectMigrationJobDto migrationJob, ProjectMigrationBackgroundTaskContext migrationTaskContext, UserManagement.Abstractions.DTOs.UserDto userDto)
        {
            // IsError selects both the subject and the template, so the two always describe the
            // same outcome.
            return migrationTaskContext.IsError
                ? GetExportFailedEmailBody(migrationJob, migrationTaskContext, userDto)
                : GetExportCompletedEmailBody(migrationTaskContext, userDto);
        }

        private string GetExportCompletedEmailBody(ProjectMigrationBackgroundTaskContext migrationTaskContext, UserManagement.Abstractions.DTOs.UserDto userDto)
        {
            var executableDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            var emailTemplateFilePath = Path.Combine(executableDir, _assetFolder, _exportCompletedEmailTemplateFileName);
            var emailBody = File.ReadAllText(emailTemplateFilePath);

            // Each Replace swaps every occurrence of its placeholder. Project and user names are
            // HTML-encoded because they are inserted into HTML markup.
            var emailBodyString = emailBody.Replace(GetPlaceholderText("projectName"), GetProjectTitle(migrationTaskContext));
            emailBodyString = emailBodyString.Replace(GetPlaceholderText("redirectUrl"), migrationTaskContext.RedirectUrl);
            // The expiry count is formatted with the invariant culture so its digits do not depend
            // on the server locale.
            emailBodyString = emailBodyString.Replace(GetPlaceholderText("expiryInDays"), ProjectMigrationConfiguration.ProjectExportPackageExpiryInDays.ToString(CultureInfo.InvariantCulture));
            // The greeting falls back from first name to email to the literal "user". For example,
            // a user with no first name but with an email is greeted by that email address.
            emailBodyString = emailBodyString.Replace(GetPlaceholderText("userName"), WebUtility.HtmlEncode(userDto?.FirstName ?? userDto?.Email ?? "user"));

            return emailBodyString;
        }

        private static string GetExportFailedEmailBody(ProjectMigrationJobDto migrationJob, ProjectMigrationBackgroundTaskContext migrationTaskContext, UserManagement.Abstractions.DTOs.UserDto userDto)
        {
            var executableDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            var emailTemplateFilePath = Path.Combine(executableDir, _assetFolder, _exportFailedEmailTemplateFileName);
            var emailBody = File.ReadAllText(emailTemplateFilePath);

            var emailBodyString = emailBody.Replace(GetPlaceholderText("projectName"), GetProjectTitle(migrationTaskContext));
            // Unlike the completed template, this user name comes from ProjectMigrationHelper. The
            // job Id is also inserted so the failed export can be identified.
            emailBodyString = emailBodyString.Replace(GetPlaceholderText("userName"), WebUtility.HtmlEncode(ProjectMigrationHelper.GetUserNameForNotification(userDto)));
            emailBodyString = emailBodyString.Replace(GetPlaceholderText("projectMigrationJobId"), migrationJob.Id.ToString());

            return emailBodyString;
        }

        private static string GetProjectTitle(ProjectMigrationBackgroundTaskContext migrationTaskContext)
        {
            // The name is taken from Manifest.ProjectDetails and is HTML-encoded before it is
            // inserted into a template.
            return WebUtility.HtmlEncode(ProjectMigrationHelper.GetProjectNameForNotification(migrationTaskContext.Manifest.ProjectDetails));
        }

        private static string GetPlaceholderText(string placeHolder)
        {
            // In the interpolated string each doubled brace yields one literal brace, so
            // "projectName" becomes {{projectName}}, the marker form that the templates contain.
            return $"{{{{{placeHolder}}}}}";
        }
    }
}
