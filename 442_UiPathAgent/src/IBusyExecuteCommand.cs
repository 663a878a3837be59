using System;

namespace UiPath.Agent
{
    /// <summary>
    /// Defines a provider that signals when a command is executing.
    /// Note that this implies that the command can be measured in time, from start to end,
    /// thus this does not apply to simple, synchronous commands.
    /// </summary>
    public interface IBusyExecuteCommand
    {
        /// <summary>
        /// Gets the async indicator that signals that the command's execution has
        /// started, and keeps track of whether this command is still running.
        /// Disposing this value indicates that command's execution has completed, and
        /// that<see cref="IsExecuting"/> will become false.
        /// Note that<see cref="IsExecuting"/> depends on how the command has
        /// implemented  this behavior, therefore there might be situations where the command
        /// is still executing, despite the IDisposable call.
        /// </summary>
        IDisposable StartExecute();

        /// <summary>
        /// True from the start of execution until the value returned by StartExecute is disposed,
        /// subject to how the command implements it.
        /// </summary>
        bool IsExecuting { get; }
    }
}
