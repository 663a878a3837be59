using System;
using UiPath.Studio.Contracts;

namespace UiPath.Studio.Ipc.Shared
{
    public interface IParentProcessMonitor
    {
        void Attach(int processId);
    }

    /// <summary>
    /// Ends this process when the process that started it ends (or is already gone).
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
            if (_parentProcess == null)
            {
                KillCurrentProcess();
                return;
            }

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
                // The process is ending anyway.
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
