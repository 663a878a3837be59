using System;
using System.Diagnostics;
using UiPath.Studio.Contracts;

namespace UiPath.Studio.App.Processes
{
    /// <summary>
    /// A process of this machine behind the studio's process contract.
    /// </summary>
    public sealed class ProcessWrapper : IProcess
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

        public void Kill() => _process.Kill();
    }
}
