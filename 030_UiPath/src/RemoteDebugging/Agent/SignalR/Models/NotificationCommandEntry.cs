/*
 * Pairs an executor command and its command type with a timestamp, as a plain property holder with
 * no logic.
 */
using System;
using UiPath.Executor.Debugger.Client.SignalR.Models;

namespace UiPath.RemoteDebugging.Agent.SignalR.Models
{
    public class NotificationCommandEntry
    {
        public ExecutorCommandType CommandType { get; set; }

        public ExecutorCommand Command { get; set; }

        public DateTime Timestamp { get; set; }
    }
}
