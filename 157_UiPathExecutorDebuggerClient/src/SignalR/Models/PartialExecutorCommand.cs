/*
 * One piece of a command that was split for sending; pieces are grouped by correlation id and
 * ordered by Index out of Count pieces.
 */
using System;

namespace UiPath.Executor.Debugger.Client.SignalR.Models
{
    public class PartialExecutorCommand
    {
        public Guid CorrelationId { get; set; }
        // The ExecutorCommandType of the complete command
        public ExecutorCommandType ExecutorCommandType { get; set; }
        public int Index { get; set; }
        public int Count { get; set; }
        public string PartialRawData { get; set; }
    }
}
