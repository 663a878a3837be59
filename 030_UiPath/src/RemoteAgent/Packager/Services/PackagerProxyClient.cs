using System.Diagnostics;
using UiPath.RemoteAgent.Packager.Models;
using UiPath.RemoteAgent.Services;

namespace UiPath.RemoteAgent.Packager.Services;

/// <summary>
/// The packager agent's link to its peer. Stand-in for the server's hub side: the hub that sends
/// the Start command is not on this machine, so the job ends with an error; its result is handed to
/// the robot logger.
/// </summary>
public class PackagerProxyClient : IPackagerProxyClient
{
    private readonly IRobotLogger<PackJobResult> _robotLogger;

    public PackagerProxyClient(IRobotLogger<PackJobResult> robotLogger)
    {
        _robotLogger = robotLogger;
    }

    public Task<PackJobResult> ExecuteAsync(PackagerOptions options)
    {
        Trace.TraceWarning($"No server hub at {options.OrchestratorUrl} on this machine.");
        return Task.FromResult(new PackJobResult(ErrorCode.Exception, "The server's hub is not available on this machine."));
    }

    public Task WriteJobResultAsync(PackJobResult result) => _robotLogger.LogResultAsync(result);
}
