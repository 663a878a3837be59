using System.Threading.Tasks;
using UiPath.Analyzer.Shared;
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

    public class CliAnalyzerCallbackProjectEndpoint : IStudioAnalyzerCallback, ICliAnalyzerCallbackProjectEndpoint
    {
        public Task<bool> Handshake(Message<HandshakeArgs> message) => Task.FromResult(true);

        public Task OnConnectionEstablished() => Task.CompletedTask;
    }
}
