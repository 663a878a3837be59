/*
 * Registers, as an installer custom action, a scheduled task that runs the robot API listener, and
 * removes it again. Each entry point builds a TaskScheduler, passes the listener path and a
 * per-user or all-users flag, and turns any exception into a trace warning plus
 * ActionResult.Failure so the installer sees a failed action.
 */
using System;
using System.Diagnostics;
using Microsoft.Deployment.WindowsInstaller;
using UiPath.BrowserInvocation.Shared;

namespace UiPath.BrowserInvocation.CAs
{
    public class CustomActions
    {
        [CustomAction]
        public static ActionResult CreateRobotAPITaskForUser(Session session)
        {
            try
            {
                var ts = new TaskScheduler();
                ts.CreateTask(Resources.UiPathRobotScheduledTaskDescription, Resources.UiPathRobotScheduledTaskName, session["ROBOTAPILISTENERPATH"], false);
                return ActionResult.Success;
            }
            catch (Exception e)
            {
                LogException(e, "CreateRobotAPITaskForUser");
                return ActionResult.Failure;
            }
        }

        [CustomAction]
        public static ActionResult CreateRobotAPITask(Session session)
        {
            try
            {
                var ts = new TaskScheduler();
                ts.CreateTask(Resources.UiPathRobotScheduledTaskDescription, Resources.UiPathRobotScheduledTaskName, session.CustomActionData["ROBOTAPILISTENERPATH"], true);
                return ActionResult.Success;
            }
            catch (Exception e)
            {
                LogException(e, "CreateRobotAPITask");
                return ActionResult.Failure;
            }
        }

        [CustomAction]
        public static ActionResult DeleteRobotAPITask(Session session)
        {
            try
            {
                var ts = new TaskScheduler();
                // The name is a literal here, while creation uses the resource value, so both must
                // stay equal for the task to be found.
                ts.DeleteTask("UiPath Robot");
                return ActionResult.Success;
            }
            catch (Exception e)
            {
                LogException(e, "DeleteRobotAPITask");
                return ActionResult.Failure;
            }
        }

        private static void LogException(Exception ex, string methodName)
        {
            Trace.TraceWarning("CustomActions." + methodName + " : " + ex);
        }
    }
}
