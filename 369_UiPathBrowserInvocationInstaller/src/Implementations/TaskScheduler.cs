/*
 * Manages a Windows scheduled task that keeps the listener executable from the install folder
 * running. Install registers a task in the root folder with a logon trigger and a daily trigger,
 * both repeating every minute. Machine-wide installs give the task a group principal; community
 * installs tie the logon trigger to the current user. Uninstall kills listener processes under the
 * current and older names, then stops and deletes the task; update runs uninstall then install.
 */
using Microsoft.Win32.TaskScheduler;
using System;
using System.Security.Principal;
using System.Diagnostics;

using UiPath.BrowserInvocation.Installer.Utilities;

namespace UiPath.BrowserInvocation.Installer.Implementations
{
    public class TaskScheduler : CustomActionsBase
    {
        /// <summary>
        /// Security identifier string set as the task principal's group for all-user installs.
        /// </summary>
        private readonly string UsersGroup = "S-1-5-32-545";

        public override void OnInstall(string installationPath, bool isCommunityInstallation)
            => Safe(() => 
            {
                // allUsers is the inverse of the community flag.
                CreateTask(Constants.TaskDescription, Constants.TaskName, GetAppPath(installationPath), !isCommunityInstallation);
            });

        public override void OnUninstall(string installationPath, bool isCommunityInstallation)
            => Safe(() => 
            {
                StopListenerProcess();
                DeleteTask(Constants.TaskName);
            });

        public override void OnUpdate(string installationPath, bool isCommunityInstallation)
        {
            OnUninstall(installationPath, isCommunityInstallation);
            OnInstall(installationPath, isCommunityInstallation);
        }

        private void CreateTask(string description, string displayName, string filePath, bool allUsers)
        {
            using TaskService ts = new TaskService();
            TaskDefinition task = ts.NewTask();
            SetRunAs(task, allUsers);

            SetTaskSettings(task, description, filePath);

            ts.RootFolder.RegisterTaskDefinition(displayName, task);
        }

        private void DeleteTask(string taskName)
        {
            using TaskService ts = new TaskService();
            Task task = ts.GetTask(taskName);
            // A missing task is not an error, so uninstall without a registered task just returns.
            if (task == null)
            {
                return;
            }

            // Stops running instances before the definition is removed.
            task.Stop();

            ts.RootFolder.DeleteTask(taskName);
        }

        /// <summary>
        /// Finds the root-folder task whose name matches exactly and starts it on demand.
        /// </summary>
        private void RunTask(string taskName)
        {
            using TaskService ts = new TaskService();

            var tasks = ts.RootFolder?.AllTasks;

            if (tasks == null)
            {
                return;
            }

            var task = System.Linq.Enumerable.First(tasks, t => string.Equals(t.Name, taskName));

            if (task == null)
            {
                return;
            }

            task.Run();
        }

        private void SetRunAs(TaskDefinition td, bool allUsers)
        {
            DailyTrigger dailyTrigger = new DailyTrigger(1);
            LogonTrigger logonTrigger = new LogonTrigger();

            if (allUsers)
            {
                td.Principal.GroupId = UsersGroup;
            }
            else
            {
                // Without a group principal, the logon trigger fires only for the account that ran
                // the installer, named as WindowsIdentity reports it.
                WindowsIdentity wif = WindowsIdentity.GetCurrent();
                logonTrigger.UserId = wif.Name;
            }

            // A 60-second interval with zero duration repeats with no end, so a listener that has
            // exited is started again within about a minute.
            logonTrigger.Repetition.Interval = TimeSpan.FromSeconds(60);
            logonTrigger.Repetition.Duration = TimeSpan.Zero;

            dailyTrigger.Repetition.Interval = TimeSpan.FromSeconds(60);
            dailyTrigger.Repetition.Duration = TimeSpan.Zero;
            // The daily trigger begins one minute after registration, so the listener starts
            // without waiting for the next logon.
            dailyTrigger.StartBoundary = DateTime.Now.AddMinutes(1);

            td.Triggers.Add(logonTrigger);
            td.Triggers.Add(dailyTrigger);
        }

        private void SetTaskSettings(TaskDefinition td, string description, string filePath)
        {
            // Runs the listener executable with no arguments and no working directory.
            td.Actions.Add(new ExecAction(filePath, null, null));

            td.Settings.AllowDemandStart = true;
            td.Settings.AllowHardTerminate = true;
            td.Settings.DisallowStartIfOnBatteries = false;
            td.Settings.IdleSettings.StopOnIdleEnd = false;
            // Parallel lets each one-minute repetition start a new instance even while an earlier
            // one is still running.
            td.Settings.MultipleInstances = TaskInstancesPolicy.Parallel;
            td.Settings.RestartCount = 3;
            td.Settings.RunOnlyIfIdle = false;
            td.Settings.StopIfGoingOnBatteries = false;
            // Zero removes the run-time limit, so the scheduler does not end a long-running
            // listener.
            td.Settings.ExecutionTimeLimit = TimeSpan.Zero;

            td.RegistrationInfo.Author = Constants.UiPath;
            td.RegistrationInfo.Date = DateTime.Now;
            td.RegistrationInfo.Description = description;
        }

        private string GetAppPath(string installationPath)
        {
            // Same trailing-backslash rule as RegistryService.GetAppPath, ending in the listener
            // executable.
            return !installationPath.EndsWith(@"\") ? installationPath + @"\" + Constants.SubFolder + @"\" + Constants.ListenerExe : installationPath + Constants.SubFolder + @"\" + Constants.ListenerExe;
        }

        private void StopListenerProcess()
        {
            Safe(() =>
            {
                // Process names are matched without the .exe extension.
                var process = Process.GetProcessesByName(Constants.ListenerName);
                if (process == null)
                {
                    return;
                }

                // Kills every matching process so no instance keeps running the old executable.
                foreach (var p in process)
                {
                    Safe(() => p.Kill());
                }
            });

            // This is a separate Safe block, so a failure with the current name still lets
            // processes under the older name be killed.
            Safe(() =>
            {
                var process = Process.GetProcessesByName(Constants.OldListenerName);
                if (process == null)
                {
                    return;
                }

                foreach (var p in process)
                {
                    Safe(() => p.Kill());
                }
            });
        }
    }
}
