using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Executor.Debugger.Client.CallStack.Models;
using UiPath.Executor.Debugger.Client.Models;
using UiPath.Executor.Debugger.Client.Services;
using UiPath.Service.Api;
using UiPath.Studio.Plugin.Workflow.Debugger.Breakpoints.Models;

namespace UiPath.Executor.Debugger.Client.Tcp.Models
{
    /// <summary>What a debugging client sends when it connects to the agent over TCP.</summary>
    public class TcpDebugOptions
    {
        public string Password { get; set; }
        public string Culture { get; set; }
        public IEnumerable<string> SupportedProtocolVersions { get; set; }
    }
}

namespace UiPath.Executor.Debugger.Client.Tcp.Services
{
    using UiPath.Executor.Debugger.Client.Tcp.Models;

    /// <summary>The agent's TCP endpoint: the debugging client's calls.</summary>
    public interface IRobotExecutorProxyTcpServer
    {
        Task<DebugParticipant> ConnectAsync(TcpDebugOptions debugOptions);
        Task<bool> StartAsync(ExecutionStartOptions startOptions);
        Task StopAsync();
        Task BreakAsync();
        Task ResumeAsync();
        Task CancelSuspendedAsync(Guid persistenceId);
        Task ContinueAsync(Activities.Contracts.ErrorAction errorAction);
        Task StepIntoAsync();
        Task StepOutAsync();
        Task StepOverAsync();
        Task SetSlowSteppingAsync(bool value);
        Task SetPauseRuleAsync(PauseRule pauseRule);
        Task SetBreakpointsAsync(ReadOnlyDictionary<string, IEnumerable<Breakpoint>> breakpointsDictionary);
        Task<ExpressionResult> EvaluateExpressionAsync(string expression, CancellationToken cancellationToken = default);
        Task<ExpressionResult> EvaluateAssignmentExpressionAsync(string toExpression, string fromExpression, CancellationToken cancellationToken = default);
        Task<LocalsArgs> GetLocalsAsync(CancellationToken cancellationToken = default);
        Task<IReadOnlyCollection<ExecutionLocationDetails>> GetCallstackAsync(CancellationToken cancellationToken = default);
        Task<Stream> GetProfilingResultsAsync(CancellationToken cancellationToken = default);
    }

    /// <summary>The debugging client's side of a TCP session: it serves the project's files and receives the run's notifications.</summary>
    public interface IRemoteExecutorProxyCallback : IProjectDownloadService
    {
        Task OnLogReceived(ExecutorNotification<LogReceivedArgs> notification);
        Task OnEventReceived(ExecutorNotification<WorkflowEventArgs> notification);
        Task OnTrackReceived(ExecutorNotification<TrackReceivedArgs> notification);
        Task OnExceptionReceived(ExecutorNotification<ExceptionReceivedArgs> notification);
        Task OnExecutionStarted(ExecutorNotification<ExecutionStartedArgs> notification);
        Task OnExecutionCompleted(ExecutorNotification<RunJobResult> notification);
    }

    /// <summary>The callback of the client that sent a message.</summary>
    public interface ICallbackFactory
    {
        TCallback GetCallback<TMessage, TCallback>(TMessage message) where TMessage : Message where TCallback : class;
    }

    public class CallbackFactory : ICallbackFactory
    {
        public TCallback GetCallback<TMessage, TCallback>(TMessage message) where TMessage : Message where TCallback : class =>
            message.GetCallback<TCallback>();
    }
}
