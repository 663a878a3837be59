/*
 * Adds a TaskCapture third-party application entry to the settings if none exists yet, with its id
 * and key generated by the task capture service. The check matches on ApplicationName, so a second
 * run finds the entry, logs SKIPPED and returns false. A first run returns true after adding the
 * entry.
 */
using System.IO.Abstractions;
using UiPath.TestManager.Provisioner.Cli.DTOs;
using UiPath.TestManager.Provisioner.Cli.Migrations.Interfaces;
using UiPath.TestManager.Provisioner.Cli.Services.Interfaces;
using UiPath.TestManagementHub.Common.Configurations;

namespace UiPath.TestManager.Provisioner.Cli.Migrations
{
    public class Migration_20_04_02_AddTaskCaptureConfig : IAppSettingsMigration
    {
        private readonly IFileSystem _fileSystem;
        private readonly ITaskCaptureService _taskCaptureService;

        public Migration_20_04_02_AddTaskCaptureConfig(IFileSystem fileSystem, ITaskCaptureService taskCaptureService)
        {
            _fileSystem = fileSystem;
            _taskCaptureService = taskCaptureService;
        }

        public async Task<bool> MigrateAsync(AppSettings appSettings)
        {
            // The null-conditional gives null both when the list is missing and when no entry
            // matches, so both cases take the add branch.
            var taskCaptureApp = appSettings.ThirdPartyApplications?.FirstOrDefault(p => p.ApplicationName == "TaskCapture");

            if (taskCaptureApp == null)
            {
                // The id and key are generated only on this branch, so an existing TaskCapture
                // entry keeps its credentials. The key is stored in its string form.
                var (id, key) = _taskCaptureService.GenerateAuthData();
                taskCaptureApp = new ThirdPartyApplicationConfiguration
                {
                    ApplicationName = "TaskCapture",
                    Duration = 14,
                    Issuer = "Test Management Hub",
                    ApplicationId = id,
                    Key = key.ToString()
                };

                if (appSettings.ThirdPartyApplications == null)
                {
                    appSettings.ThirdPartyApplications = new List<ThirdPartyApplicationConfiguration>();
                }

                appSettings.ThirdPartyApplications.Add(taskCaptureApp);

                Console.WriteLine($"{nameof(Migration_20_04_02_AddTaskCaptureConfig)} applied. OK.");
                
                return true;
            }
            else
            {
                Console.WriteLine($"{nameof(Migration_20_04_02_AddTaskCaptureConfig)} already applied. SKIPPED.");
                
                return false;
            }
        }
    }
}
