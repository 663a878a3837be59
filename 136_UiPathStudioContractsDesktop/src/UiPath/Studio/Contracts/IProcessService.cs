using System;

namespace UiPath.Studio.Contracts
{
    /// <summary>
    /// A running process.
    /// </summary>
    public interface IProcess
    {
        bool EnableRaisingEvents { get; set; }

        /// <summary>
        /// The full path of the process's main module.
        /// </summary>
        string MainModuleFileName { get; }

        event EventHandler Exited;

        void Kill();
    }

    /// <summary>
    /// Finds running processes.
    /// </summary>
    public interface IProcessService
    {
        /// <summary>
        /// Null when no process has that id.
        /// </summary>
        IProcess GetProcessById(int processId);

        IProcess GetCurrentProcess();
    }
}
