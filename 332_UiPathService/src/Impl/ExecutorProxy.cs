using System;
using System.Diagnostics;
using System.Threading.Tasks;
using UiPath.Models;
using UiPath.Service.Core;
using UiPath.Service.Messages;
using UiPath.Shared;

namespace UiPath.Service.Impl
{
    /// <summary>
    /// How an executor process ended.
    /// </summary>
    public enum ExecutorExitCode
    {
        Success = 0,
        Failure = 1,
        Killed = 2,
    }

    /// <summary>
    /// An executor that runs as a child process: Executable with Arguments, started by Start; its exit
    /// (code 0 is success) raises Exited once, and its log lines go to the dispatcher as ExecutorLogMsg.
    /// </summary>
    public abstract class ExecutorProxy : IExecutor
    {
        protected readonly IMessageDispatcher _dispatcher;
        protected Process _executorProcess;
        private bool _closed;

        protected ExecutorProxy(IMessageDispatcher dispatcher, Guid id)
        {
            _dispatcher = dispatcher;
            Id = id;
        }

        public Guid Id { get; }

        public string Executable { get; protected set; }

        public string Arguments { get; protected set; }

        public event EventHandler<JobResult> Exited;

        public virtual Task Start()
        {
            _executorProcess = new Process
            {
                StartInfo = Utils.GetDotnetProcessStartInfo(Executable, Arguments),
                EnableRaisingEvents = true,
            };
            _executorProcess.Exited += OnProcessExited;
            OnBeforeStart();
            if (!_executorProcess.Start())
            {
                throw new Exception(Robot.Core.Properties.Resources.Robot_CantStartExecutor);
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Starts Executable with Arguments through the helper, as its user; the exit is followed as
        /// Start follows it, also when the process has already ended.
        /// </summary>
        protected async Task StartThrough(IProcessStartHelper processStartHelper)
        {
            _executorProcess = await processStartHelper.Start(Executable, Arguments, CancellationToken.None);
            _executorProcess.EnableRaisingEvents = true;
            _executorProcess.Exited += OnProcessExited;
            if (_executorProcess.HasExited)
            {
                OnProcessExited(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The process is ended at once: no channel to the executor asks it to stop first.
        /// </summary>
        public virtual void Stop(StopStrategy strategy)
        {
            try
            {
                if (_executorProcess is { HasExited: false })
                {
                    _executorProcess.Kill(true);
                }
            }
            catch (InvalidOperationException ex)
            {
                ex.Trace();
            }

            CloseExecutor(ExecutorExitCode.Killed, $"Stopped ({strategy})");
        }

        public virtual Task<bool> Pause() => Task.FromResult(false);

        public virtual Task<bool> Resume() => Task.FromResult(false);

        /// <summary>
        /// Called after the process is set up and before it starts.
        /// </summary>
        protected virtual void OnBeforeStart()
        {
        }

        protected virtual void OnSuccess()
        {
        }

        protected virtual void CloseExecutor(ExecutorExitCode exitCode, string exitMessage)
        {
            lock (this)
            {
                if (_closed)
                {
                    return;
                }

                _closed = true;
            }

            Exited?.Invoke(this, exitCode == ExecutorExitCode.Success
                ? JobResult.CompletedResult(Id, null)
                : new JobResult { JobId = Id, Error = new Exception(exitMessage) });
        }

        protected void LogJson(string json)
        {
            _dispatcher.DispatchMessage(new ExecutorLogMsg(Id, json)).TraceError();
        }

        private void OnProcessExited(object sender, EventArgs e)
        {
            var code = _executorProcess.ExitCode;
            if (code == 0)
            {
                OnSuccess();
                CloseExecutor(ExecutorExitCode.Success, null);
            }
            else
            {
                CloseExecutor(ExecutorExitCode.Failure, $"The executor ended with exit code {code}");
            }
        }
    }
}
