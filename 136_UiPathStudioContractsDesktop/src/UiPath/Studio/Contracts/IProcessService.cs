using System;

namespace UiPath.Studio.Contracts
{
    /// <summary>
    /// A running process.
    /// </summary>
    public interface IProcess : IDisposable
    {
        int Id { get; }

        bool HasExited { get; }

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
    public static class ProcessExtensions
    {
        /// <summary>Starts the process that the start information describes.</summary>
        public static System.Diagnostics.Process Start(this IProcessService processService, System.Diagnostics.ProcessStartInfo startInfo)
            => System.Diagnostics.Process.Start(startInfo);

        /// <summary>Completes when the process has exited (at once when it already has); cancelled with the token.</summary>
        public static async System.Threading.Tasks.Task WaitForExitAsync(this IProcess process, System.Threading.CancellationToken cancellationToken)
        {
            var exited = new System.Threading.Tasks.TaskCompletionSource<bool>(System.Threading.Tasks.TaskCreationOptions.RunContinuationsAsynchronously);
            EventHandler onExited = (sender, e) => exited.TrySetResult(true);
            process.Exited += onExited;
            process.EnableRaisingEvents = true;
            if (process.HasExited)
            {
                exited.TrySetResult(true);
            }

            try
            {
                using (cancellationToken.Register(() => exited.TrySetCanceled(cancellationToken)))
                {
                    await exited.Task.ConfigureAwait(false);
                }
            }
            finally
            {
                process.Exited -= onExited;
            }
        }
    }

    public interface IProcessService
    {
        /// <summary>
        /// Null when no process has that id.
        /// </summary>
        IProcess GetProcessById(int processId);

        IProcess GetCurrentProcess();
    }
}
