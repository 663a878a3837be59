/*
 * Starts a remote debug session. The agent's protocol versions are matched against the ones the
 * client supports, and a request with no shared version is rejected. Otherwise the options become
 * settings that carry the Orchestrator URL and the agreed version, and these are handed to the
 * executor client to run.
 */
using System.Threading.Tasks;
using UiPath.Executor.Debugger.Client.SignalR.Models;
using UiPath.RemoteDebugging.Agent.Services;
using UiPath.Service.Api;

namespace UiPath.RemoteDebugging.Agent.SignalR;

public class SignalrAgent
{
    private readonly IRobotExecutorSignalrClient _executorClient;
    private readonly IDebugProtocolVersionChecker _protocolVersionChecker;
    private readonly ISettingsOperations _settingsOperations;

    /// <summary>
    /// The versions this agent can speak, passed to the checker as the agent's side of the
    /// negotiation; a version must be listed here before a client that asks only for it can
    /// connect.
    /// </summary>
    public static readonly string[] ProtocolVersions =
    {
        "1.0.1",
        "2.0.0",
        "2.1",
        "2.2",
    };

    public SignalrAgent(
    IRobotExecutorSignalrClient executorClient,
    IDebugProtocolVersionChecker protocolVersionChecker,
    ISettingsOperations settingsOperations
    )
    {
        _executorClient = executorClient;
        _protocolVersionChecker = protocolVersionChecker;
        _settingsOperations = settingsOperations;
    }

    public async Task StartAsync(SignalrDebugOptions debugOptions)
    {
        var commonProtocolVersion = _protocolVersionChecker.GetCompatibleVersion(
        ProtocolVersions,
        debugOptions.SupportedProtocolVersions);

        // The check runs before the settings lookup, so a mismatch fails without fetching the
        // server URL.
        if (commonProtocolVersion == null)
        {
            throw new System.Exception($"No common protocol version found. Received protocols: {string.Join(",", debugOptions.SupportedProtocolVersions)}");
        }

        var debugSettings = new SignalrDebugSettings(debugOptions)
        {
            ServerUrl = await _settingsOperations.GetOrchestratorUrl(),
            ProtocolVersion = commonProtocolVersion,
        };

        await _executorClient.ExecuteAsync(debugSettings);
    }
}
