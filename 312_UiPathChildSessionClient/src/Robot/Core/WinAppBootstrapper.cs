using System;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Shared;

namespace UiPath.Robot.Core
{
    /// <summary>
    /// The start of a robot desktop program that runs once per user: the first start holds a named
    /// mutex of the user for the life of the process and runs OnStartup; a second start runs
    /// OnSecondInstanceStarting instead, which ends it.
    /// </summary>
    public abstract class WinAppBootstrapper : AppBootstrapper
    {
        private readonly string _instanceKey;
        private Mutex _instanceMutex;

        protected WinAppBootstrapper(string instanceKey) : base(instanceKey) => _instanceKey = instanceKey;

        public override Task Execute()
        {
            _instanceMutex = new Mutex(true, SystemMutexes.UserName(_instanceKey), out var createdNew);
            if (!createdNew)
            {
                _instanceMutex.Dispose();
                _instanceMutex = null;
                OnSecondInstanceStarting();
                return Task.CompletedTask;
            }
            return base.Execute();
        }

        /// <summary>
        /// Another instance already runs for this user: this one stops with exit code 0.
        /// </summary>
        protected virtual void OnSecondInstanceStarting() => StopApplicationExecution(0);

        /// <summary>
        /// Ends the process with the exit code.
        /// </summary>
        protected virtual void StopApplicationExecution(int exitCode) => Environment.Exit(exitCode);
    }
}
