using System;
using System.Diagnostics;
using UiPath.Studio.Contracts;

namespace UiPath.Studio.DataBaseServer.Shared.Ipc
{
    /// <summary>
    /// Finds running processes of this machine.
    /// </summary>
    public sealed class ProcessService : IProcessService
    {
        public IProcess GetProcessById(int processId)
        {
            try
            {
                return new ProcessWrapper(Process.GetProcessById(processId));
            }
            catch (ArgumentException)
            {
                return null;
            }
        }

        public IProcess GetCurrentProcess()
        {
            return new ProcessWrapper(Process.GetCurrentProcess());
        }

        private sealed class ProcessWrapper : IProcess
        {
            private readonly Process _process;

            public ProcessWrapper(Process process)
            {
                _process = process;
            }

            public bool EnableRaisingEvents
            {
                get => _process.EnableRaisingEvents;
                set => _process.EnableRaisingEvents = value;
            }

            public string MainModuleFileName => _process.MainModule?.FileName;

            public event EventHandler Exited
            {
                add => _process.Exited += value;
                remove => _process.Exited -= value;
            }

            public int Id => _process.Id;

            public bool HasExited => _process.HasExited;

            public void Dispose() => _process.Dispose();

            public void Kill()
            {
                _process.Kill();
            }
        }
    }
}
