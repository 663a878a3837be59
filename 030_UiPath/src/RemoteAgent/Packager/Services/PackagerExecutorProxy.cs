/*
 * Runs a packing program as a separate process and reports its progress to subscribers as numbered
 * async notifications. Derived classes supply the executable path, the argument string and
 * StartAsync. The base class builds the process start info, writes an optional governance policy
 * file, and raises the started, log and completed events through
 * AsyncEventInvoker.SafeInvokeAsync. All three events draw their index from one shared counter, so
 * listeners can order them.
 */
using System.Diagnostics;
using System.Text;
using FileSys = System.IO.Abstractions;

using UiPath.Executor.Debugger.Client.Models;
using UiPath.Executor.Debugger.Client.Services;
using UiPath.Models;
using UiPath.RemoteAgent.Packager.Models;
using UiPath.Shared;

namespace UiPath.RemoteAgent.Packager.Services
{
    public abstract class PackagerExecutorProxy : IPackagerExecutorProxy
    {
        /// <summary>
        /// Starts at -1 so that the first Interlocked.Increment in CreateNotification hands out 0,
        /// then 1, 2, and so on, across all event kinds.
        /// </summary>
        protected int _nextNotificationIndex = -1;

        private readonly IGovernancePolicyService _governancePolicyService;
        private readonly FileSys.IFileSystem _fileSystem;

        /// <summary>
        /// Leaves both fields unassigned, so GeneratePolicyFileAsync needs the other constructor.
        /// </summary>
        protected PackagerExecutorProxy()
        {
        }

        protected PackagerExecutorProxy(IGovernancePolicyService governancePolicyService, FileSys.IFileSystem fileSystem)
        {
            _governancePolicyService = governancePolicyService;
            _fileSystem = fileSystem;
        }

        protected abstract string PackagerExecutableName { get; }
        /// <summary>
        /// Becomes the process FileName in CreateStartInfoAsync.
        /// </summary>
        protected abstract string ExecutableFilePath { get; }

        public event AsyncEventHandler<ExecutorNotification<ExecutionStartedArgs>> ExecutionStarted;
        public event AsyncEventHandler<ExecutorNotification<LogReceivedArgs>> LogReceived;
        public event AsyncEventHandler<ExecutorNotification<PackJobResult>> ExecutionCompleted;

        public abstract Task StartAsync(StartPackagerOptions startOptions, CancellationToken cancellationToken);
    
        /// <summary>
        /// Used when there is no result from the process: it completes with a fixed
        /// PackJobResult(50, null) through the protected overload, so overriding that overload also
        /// changes this path.
        /// </summary>
        public virtual async Task StopAsync()
        {
            PackJobResult jobResult = new(50, null);

            await StopAsync(jobResult);
        }

        /// <summary>
        /// Level defaults to Trace, which is the level used for the command-line message in
        /// CreateStartInfoAsync.
        /// </summary>
        protected async Task LogAsync(string message, LogLevel logLevel = LogLevel.Trace)
        {
            LogReceivedArgs logArgs = new(logLevel, message);
            
            await LogAsync(logArgs);
        }

        public Task LogAsync(LogReceivedArgs logArgs)
        {
            // The notification is built before the invoke, so every call uses up an index even
            // when no handler is subscribed.
            return AsyncEventInvoker.SafeInvokeAsync(LogReceived, this, CreateNotification(logArgs));
        }

        protected abstract string GetPackagerArgs(StartPackagerOptions args);

        /// <summary>The packing program's arguments, which a derived class builds.</summary>
        protected virtual StringBuilder PreparePackArgs(StartPackagerOptions args) => new();

        protected Task OnLog(string message, LogLevel logLevel) => LogAsync(message, logLevel);

        /// <summary>
        /// Writes the job's governance policy to a file for the analyzer and returns its path; an
        /// empty path when no policy applies.
        /// </summary>
        protected async Task<string> GeneratePolicyFileAsync(StartPackagerOptions startOptions, CancellationToken cancellationToken)
        {
            var policy = await _governancePolicyService.GetPolicyAsync(startOptions, cancellationToken);
            // A null or empty policy writes no file, and the empty return value tells the caller
            // there is no policy file.
            if (string.IsNullOrEmpty(policy))
            {
                return string.Empty;
            }

            // The "N" format writes the MasterJobId GUID as 32 digits without hyphens, so the same
            // master job always maps to, and overwrites, the same temp file.
            var path = _fileSystem.Path.Combine(_fileSystem.Path.GetTempPath(), $"governance_{startOptions.MasterJobId:N}.json");
            await _fileSystem.File.WriteAllTextAsync(path, policy, cancellationToken);
            return path;
        }

        protected abstract string GetPackagerPath();

        protected virtual Task StopAsync(PackJobResult jobResult)
        {
            // The default only raises ExecutionCompleted, and overrides can do more before calling
            // it.
            return OnExecutionCompleted(jobResult);
        }

        protected ExecutorNotification<T> CreateNotification<T>(T argument)
        {
            // The atomic increment keeps indexes unique and increasing even when notifications
            // come from concurrent threads.
            return new ExecutorNotification<T> { Index = Interlocked.Increment(ref _nextNotificationIndex), Argument = argument };
        }

        protected Task OnExecutionStarted()
        {
            ExecutionStartedArgs args = new ExecutionStartedArgs();
            var notification = CreateNotification(args);
            
            return AsyncEventInvoker.SafeInvokeAsync(ExecutionStarted, this, notification);
        }

        protected async Task OnExecutionCompleted(PackJobResult jobResult)
        {
            var notification = CreateNotification(jobResult);
            
            await AsyncEventInvoker.SafeInvokeAsync(ExecutionCompleted, this, notification);
        }

        protected async Task<ProcessStartInfo> CreateStartInfoAsync(StartPackagerOptions startOptions)
        {
            // Redirecting stdout and stderr requires UseShellExecute to be false, and the caller
            // must then read both streams.
            ProcessStartInfo startInfo = new()
            {
                FileName = ExecutableFilePath,
                Arguments = GetPackagerArgs(startOptions),
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
                CreateNoWindow = true,
            };

            // The full command line is logged at Trace level before the process starts.
            await LogAsync("Starting process " + startInfo.FileName + " " + startInfo.Arguments);

            return startInfo;
        }
    }

}
