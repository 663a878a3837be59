using System;
using System.Threading.Tasks;
using UiPath.Analyzer.Shared;
using UiPath.Analyzer.Shared.Args;
using UiPath.CoreIpc;
using UiPath.Studio.Ipc.Shared;

namespace UiPath.Studio.Plugin.Workflow.WorkflowAnalyzer
{
    /// <summary>
    /// The project process's analyzer endpoint for the command line.
    /// </summary>
    public interface ICliAnalyzerProjectEndpoint : IIpcHandshake
    {
    }

    /// <summary>
    /// The project process's endpoint that relays the analyzer's reports to the command line.
    /// </summary>
    public interface ICliAnalyzerCallbackProjectEndpoint : IIpcHandshake
    {
    }

    public class CliAnalyzerProjectEndpoint : ICliAnalyzerProjectEndpoint
    {
        public Task<bool> Handshake(Message<HandshakeArgs> message) => Task.FromResult(true);

        public Task OnConnectionEstablished() => Task.CompletedTask;
    }

    /// <summary>A finished job and the end of the analyzer's process are raised to the workflow analyzer service.</summary>
    public class CliAnalyzerCallbackProjectEndpoint : WorkflowAnalyzerCallback, ICliAnalyzerCallbackProjectEndpoint
    {
        public Task<bool> Handshake(Message<HandshakeArgs> message) => Task.FromResult(true);

        public Task OnConnectionEstablished() => Task.CompletedTask;
    }
}
