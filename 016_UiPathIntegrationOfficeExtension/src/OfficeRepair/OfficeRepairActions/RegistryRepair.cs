/*
 * Applies a prepared .reg script to the registry, taking a backup first. ExecuteRepairActions
 * writes the script to a timestamped temp file and exports each reduced backup path with reg
 * EXPORT into a timestamped file in the backup folder under %LOCALAPPDATA%. It then imports the
 * script with an elevated regedit and finally deletes the temp file. Exit codes are only logged,
 * so a failed backup does not stop the import.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using UiPath.Integration.OfficeExtensions.Properties;

namespace UiPath.Integration.OfficeExtensions.OfficeRepair.OfficeRepairActions
{
    // ReSharper disable once ClassNeverInstantiated.Global
    internal class RegistryRepair
    {
        private readonly IFileSystemService _fileSystem;
        private readonly IExternalProcessExecutor _processExecutor;

        private readonly string BackupFolderPath = Path.Combine(Environment.GetEnvironmentVariable("LOCALAPPDATA"),
            @"UiPath\Backups\");

        public RegistryRepair(IFileSystemService fileSystem, IExternalProcessExecutor processExecutor)
        {
            _fileSystem = fileSystem;
            _processExecutor = processExecutor;
        }

        public void ExecuteRepairActions(string officeApp, string scriptContent, IEnumerable<string> affectedKeys,
            IConsoleLogger consoleLogger)
        {
            // The millisecond timestamp (yyyyMMddHHmmssfff) and the app name keep script files
            // from separate runs apart.
            var tempFilePath =
                Path.Combine(Path.GetTempPath(),
                    $"UiPath_OfficeRepair_{officeApp}_{DateTime.Now:yyyyMMddHHmmssfff}.reg");
            // Affected keys are reduced to parent paths, so overlapping keys are exported once, as
            // their ancestor.
            var pathsToBackup = affectedKeys.GetPathsToBackup();
            try
            {
                consoleLogger.Trace($@"Saving the repair actions to {tempFilePath}");
                consoleLogger.Trace(Environment.NewLine);
                _fileSystem.WriteToFile(tempFilePath, scriptContent);
                foreach (var keyPath in pathsToBackup)
                {
                    // All backups are taken before the import, so they hold the registry state
                    // from before the repair.
                    BackupRegistry(officeApp, keyPath, consoleLogger);
                }

                ExecuteRegFile(tempFilePath, consoleLogger);
            }
            finally
            {
                // Runs whether the write, a backup or the import threw, so the script is not left
                // in the temp folder.
                DeleteTempExecutionRegFile(tempFilePath, consoleLogger);
            }
        }

        private void BackupRegistry(string officeApp, string keyToBackup, IConsoleLogger consoleLogger)
        {
            //Backup
            var backupFilePath = Path.Combine(BackupFolderPath,
                $"UiPath_OfficeRepair_{officeApp}_Backup_{DateTime.Now:yyyyMMddHHmmssfff}.reg");
            if ((Directory.Exists(BackupFolderPath) == false))
            {
                Directory.CreateDirectory(BackupFolderPath);
            }

            var backupProcessInfo = new ProcessStartInfo
            {
                Arguments = "EXPORT \"" + keyToBackup + "\" \"" + backupFilePath + "\"",
                FileName = "reg"
            };
            consoleLogger.Trace($@"Executing {backupProcessInfo.FileName} {backupProcessInfo.Arguments}");
            // The export runs unelevated; only the import below asks for administrator rights.
            var fullBackupExitCode = _processExecutor.ExecuteProcess(backupProcessInfo, false);
            consoleLogger.Trace(
                $@"Created backup for key {keyToBackup} in file {backupFilePath} exitCode = {fullBackupExitCode}");
        }

        private void ExecuteRegFile(string tempFilePath, IConsoleLogger consoleLogger)
        {
            //Apply
            var processInfo = new ProcessStartInfo()
            {
                Arguments = "\"" + tempFilePath + "\"",
                FileName = "regedit"
            };
            consoleLogger.Trace($@"Executing {processInfo.FileName} {processInfo.Arguments}");
            // The import goes through runas, so Windows shows an elevation prompt before regedit
            // runs.
            var exitCode = _processExecutor.ExecuteProcess(processInfo, true);
            consoleLogger.Trace($@"Executing the repair actions from {tempFilePath} exitCode = {exitCode}");
        }

        private void DeleteTempExecutionRegFile(string tempFilePath, IConsoleLogger consoleLogger)
        {
            try
            {
                if (_fileSystem.Exists(tempFilePath))
                {
                    _fileSystem.Delete(tempFilePath);
                }
            }
            catch
            {
                // Any cleanup failure is swallowed and logged, so it cannot replace an exception
                // already leaving ExecuteRepairActions.
                consoleLogger.Trace(string.Format(Resources.RepairWindow_FailedToDeleteTempFileTemplate, tempFilePath));
            }
        }
    }
}
