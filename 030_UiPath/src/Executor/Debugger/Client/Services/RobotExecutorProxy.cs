using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Activities.Contracts;
using UiPath.Executor.Debugger.Client.CallStack.Models;
using UiPath.Executor.Debugger.Client.Models;
using UiPath.Models;
using UiPath.Service.Api;
using UiPath.Studio.Plugin.Workflow.Debugger.Breakpoints.Models;

namespace UiPath.Executor.Debugger.Client.Services
{
    public delegate Task AsyncEventHandler<TArgs>(object sender, TArgs e);

    /// <summary>The robot's executor as the agent drives it: the debugging calls and the notifications it raises.</summary>
    public interface IRobotExecutorProxy : IExecutorLogger
    {
        event AsyncEventHandler<ExecutionStartOptionsSlim> ExecutionStarting;
        event AsyncEventHandler<ExecutorNotification<LogReceivedArgs>> LogReceived;
        event AsyncEventHandler<ExecutorNotification<WorkflowEventArgs>> EventReceived;
        event AsyncEventHandler<ExecutorNotification<TrackReceivedArgs>> TrackReceived;
        event AsyncEventHandler<ExecutorNotification<ExceptionReceivedArgs>> ExceptionReceived;
        event AsyncEventHandler<ExecutorNotification<ExecutionStartedArgs>> ExecutionStarted;
        event AsyncEventHandler<ExecutorNotification<RunJobResult>> ExecutionCompleted;

        Task StartAsync(ExecutionStartOptionsSlim startOptions);
        Task StopAsync();
        Task BreakAsync();
        Task ResumeAsync();
        Task CancelSuspendedAsync(Guid persistenceId);
        Task ContinueAsync(ErrorAction errorAction);
        Task StepIntoAsync();
        Task StepOutAsync();
        Task StepOverAsync();
        Task SetSlowSteppingAsync(bool value);
        Task SetPauseRuleAsync(PauseRule pauseRule);
        Task SetBreakpointsAsync(ReadOnlyDictionary<string, IEnumerable<Breakpoint>> breakpoints);
        Task<ExpressionResult> EvaluateExpressionAsync(string expression, CancellationToken cancellationToken = default);
        Task<ExpressionResult> EvaluateAssignmentExpressionAsync(string toExpression, string fromExpression, CancellationToken cancellationToken = default);
        Task<LocalsArgs> GetLocalsAsync(CancellationToken cancellationToken = default);
        Task<IReadOnlyCollection<ExecutionLocationDetails>> GetCallstackAsync(CancellationToken cancellationToken = default);
    }

    /// <summary>
    /// Stand-in for the robot's executor host: it runs no workflow. A start sets the project up
    /// (ExecutionStarting), then ends the job Faulted with ExecutorNotAvailable (or with the setup's
    /// error); logs go out as numbered notifications; stop does nothing, and the debugging calls fail
    /// with ExecutorNotAvailable.
    /// </summary>
    public class RobotExecutorProxy : IRobotExecutorProxy
    {
        public const string ExecutorNotAvailable = "The robot executor is not available on this machine.";
        private int _index;

        public event AsyncEventHandler<ExecutionStartOptionsSlim> ExecutionStarting;
        public event AsyncEventHandler<ExecutorNotification<LogReceivedArgs>> LogReceived;
        public event AsyncEventHandler<ExecutorNotification<WorkflowEventArgs>> EventReceived;
        public event AsyncEventHandler<ExecutorNotification<TrackReceivedArgs>> TrackReceived;
        public event AsyncEventHandler<ExecutorNotification<ExceptionReceivedArgs>> ExceptionReceived;
        public event AsyncEventHandler<ExecutorNotification<ExecutionStartedArgs>> ExecutionStarted;
        public event AsyncEventHandler<ExecutorNotification<RunJobResult>> ExecutionCompleted;

        /// <summary>Returns once the job is started; setup and completion follow, as the executor's run would.</summary>
        public Task StartAsync(ExecutionStartOptionsSlim startOptions)
        {
            Task.Run(() => RunAsync(startOptions));
            return Task.CompletedTask;
        }

        private async Task RunAsync(ExecutionStartOptionsSlim startOptions)
        {
            RunJobResult result;
            try
            {
                if (ExecutionStarting != null)
                    await ExecutionStarting(this, startOptions);
                result = new RunJobResult { Status = "Faulted", Exception = ExecutorNotAvailable };
            }
            catch (Exception e)
            {
                Trace.TraceError($"Project setup failed: {e}");
                await LogAsync(new LogReceivedArgs(LogLevel.Error, e.Message) { LogSourceType = LogSourceType.Agent });
                result = new RunJobResult { Status = "Faulted", Exception = e.Message };
            }
            await RaiseAsync(ExecutionCompleted, result);
        }

        public Task LogAsync(LogReceivedArgs log) => RaiseAsync(LogReceived, log);

        public Task StopAsync() => Task.CompletedTask;

        public Task BreakAsync() => NotRunning();
        public Task ResumeAsync() => NotRunning();
        public Task CancelSuspendedAsync(Guid persistenceId) => NotRunning();
        public Task ContinueAsync(ErrorAction errorAction) => NotRunning();
        public Task StepIntoAsync() => NotRunning();
        public Task StepOutAsync() => NotRunning();
        public Task StepOverAsync() => NotRunning();
        public Task SetSlowSteppingAsync(bool value) => NotRunning();
        public Task SetPauseRuleAsync(PauseRule pauseRule) => NotRunning();
        public Task SetBreakpointsAsync(ReadOnlyDictionary<string, IEnumerable<Breakpoint>> breakpoints) => NotRunning();
        public Task<ExpressionResult> EvaluateExpressionAsync(string expression, CancellationToken cancellationToken = default) => NotRunning<ExpressionResult>();
        public Task<ExpressionResult> EvaluateAssignmentExpressionAsync(string toExpression, string fromExpression, CancellationToken cancellationToken = default) => NotRunning<ExpressionResult>();
        public Task<LocalsArgs> GetLocalsAsync(CancellationToken cancellationToken = default) => NotRunning<LocalsArgs>();
        public Task<IReadOnlyCollection<ExecutionLocationDetails>> GetCallstackAsync(CancellationToken cancellationToken = default) => NotRunning<IReadOnlyCollection<ExecutionLocationDetails>>();

        private static Task NotRunning() => NotRunning<object>();

        private static Task<T> NotRunning<T>() => Task.FromException<T>(new InvalidOperationException(ExecutorNotAvailable));

        private async Task RaiseAsync<T>(AsyncEventHandler<ExecutorNotification<T>> handler, T argument)
        {
            var notification = new ExecutorNotification<T> { Index = Interlocked.Increment(ref _index), Argument = argument };
            if (handler != null)
                await handler(this, notification);
        }
    }
}
