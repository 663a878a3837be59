using System;
using System.Threading;

namespace UiPath.Shared
{
    /// <summary>
    /// Named events and mutexes shared by the robot's processes of the current user.
    /// </summary>
    public static class SystemMutexes
    {
        /// <summary>
        /// The name of a handle for the current user only.
        /// </summary>
        public static string UserName(string name) => $"{name}_{Environment.UserDomainName}_{Environment.UserName}";

        /// <summary>
        /// An auto-reset event of the current user, created when it does not exist yet.
        /// </summary>
        public static EventWaitHandle GetUserEvent(string name) => new EventWaitHandle(false, EventResetMode.AutoReset, UserName(name));

        /// <summary>
        /// Runs the action on a pool thread each time the handle is signalled, for the life of the
        /// process.
        /// </summary>
        public static RegisteredWaitHandle RegisterAction(WaitHandle handle, Action action) =>
            ThreadPool.RegisterWaitForSingleObject(handle, (_, __) => action(), null, Timeout.Infinite, executeOnlyOnce: false);
    }

    /// <summary>
    /// The signals between the robot's processes.
    /// </summary>
    public static class RobotProcesses
    {
        /// <summary>
        /// Signalled to close the user's tray agent (by the installer or the service).
        /// </summary>
        public static EventWaitHandle GetAgentStopEvent() => SystemMutexes.GetUserEvent("RobotAgentStop");
    }
}
