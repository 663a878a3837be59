/*
 * Creates and deletes a Windows scheduled task through the Microsoft.Win32.TaskScheduler wrapper.
 * CreateTask fills a new definition in two steps, SetRunAs for the triggers and principal and then
 * SetTaskSettings for the action and settings, and registers it in the root folder. Each public
 * call opens and disposes its own TaskService.
 */
using System;
using System.Security.Principal;
using Microsoft.Win32.TaskScheduler;
using UiPath.BrowserInvocation.Shared;

namespace UiPath.BrowserInvocation.CAs
{
    public class TaskScheduler
    {
        /// <summary>
        /// The well-known SID of the built-in Users group, used as the principal when the task is
        /// for all users.
        /// </summary>
        private readonly string UsersGroup = "S-1-5-32-545";

        public TaskScheduler()
        {
        }

        public void CreateTask(string description, string displayName, string filePath, bool allUsers)
        {
            using (var ts = new TaskService())
            {
                var td = ts.NewTask();

                SetRunAs(td, allUsers);
                SetTaskSettings(td, description, filePath);

                ts.RootFolder.RegisterTaskDefinition(displayName, td);
            }
        }

        public void DeleteTask(string taskName)
        {
            using (var ts = new TaskService())
            {
                var task = ts.GetTask(taskName);
                // A missing task is not an error, so deleting twice does nothing.
                if (task == null) return;
                // Running instances are stopped before the task is removed.
                task.Stop();
                ts.RootFolder.DeleteTask(taskName, true);
            }
        }

        /// <summary>
        /// Adds a logon trigger and a daily trigger, each repeating every 60 seconds. Zero duration
        /// means the repetition never ends. If allUsers is false, only the current account's logon
        /// fires the task.
        /// </summary>
        private void SetRunAs(TaskDefinition td, bool allUsers)
        {
            var daily = new DailyTrigger(1);
            var logon = new LogonTrigger();

            if (allUsers)
            {
                td.Principal.GroupId = UsersGroup;
            }
            else
            {
                var identity = WindowsIdentity.GetCurrent();
                logon.UserId = identity.Name;
            }

            logon.Repetition.Interval = TimeSpan.FromSeconds(60);
            logon.Repetition.Duration = TimeSpan.Zero;
            daily.Repetition.Interval = TimeSpan.FromSeconds(60);
            daily.Repetition.Duration = TimeSpan.Zero;
            // The daily trigger first fires one minute after install, so the listener starts
            // without waiting for a logon.
            daily.StartBoundary = DateTime.Now.AddMinutes(1);

            td.Triggers.Add(logon);
            td.Triggers.Add(daily);
        }

        private void SetTaskSettings(TaskDefinition td, string description, string filePath)
        {
            td.Actions.Add(new ExecAction(filePath));
            td.Settings.AllowDemandStart = true;
            td.Settings.AllowHardTerminate = true;
            td.Settings.DisallowStartIfOnBatteries = false;
            td.Settings.IdleSettings.StopOnIdleEnd = false;
            // Parallel lets a new run start while an earlier one is still running.
            td.Settings.MultipleInstances = TaskInstancesPolicy.Parallel;
            td.Settings.RestartCount = 3;
            td.Settings.RunOnlyIfIdle = false;
            td.Settings.StopIfGoingOnBatteries = false;
            // Zero removes the execution time limit, so a long-running listener is not stopped.
            td.Settings.ExecutionTimeLimit = TimeSpan.Zero;

            td.RegistrationInfo.Author = Resources.UiPath;
            td.RegistrationInfo.Date = DateTime.Now;
            td.RegistrationInfo.Description = description;
        }
    }
}
