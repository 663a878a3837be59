/*
 * Ends the current process through IProcessService once a given process is gone. Attach looks the
 * process up and, if it is not found, kills the current process at once. Otherwise Attach
 * subscribes to Exited, and the handler kills the current process when the other one exits. Errors
 * from Kill are swallowed.
 */
using System;
using UiPath.Studio.Contracts;

namespace UiPath.Studio.DataBaseServer.Shared.Ipc
{
    /// <summary>
    /// This class monitors the lifetime of another process. The moment that process is terminated,
    /// the owner process is terminated too.
    /// </summary>
    public class ParentProcessMonitor : IParentProcessMonitor
    {
        private readonly IProcessService _processService;

        private IProcess _parentProcess;

        public ParentProcessMonitor(IProcessService processService)
        {
            _processService = processService;
        }

        public void Attach(int processId)
        {
            _parentProcess = _processService.GetProcessById(processId);
            // A null lookup is treated as the process having already exited.
            if (_parentProcess == null)
            {
                KillCurrentProcess();
                return;
            }

            // Exited is raised only once EnableRaisingEvents is true.
            _parentProcess.EnableRaisingEvents = true;
            _parentProcess.Exited += Process_Exited;
        }

        private void KillCurrentProcess()
        {
            try
            {
                _processService.GetCurrentProcess().Kill();
            }
            catch
            {
                // Ignored
            }
        }

        private void Process_Exited(object sender, EventArgs e)
        {
            _parentProcess.Exited -= Process_Exited;
            _parentProcess = null;
            KillCurrentProcess();
        }
    }
}
