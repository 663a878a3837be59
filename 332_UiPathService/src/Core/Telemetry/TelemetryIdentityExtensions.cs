using UiPath.Service.Orchestrator.Core;

namespace UiPath.Service.Core.Telemetry;

public static class TelemetryIdentityExtensions
{
    /// <summary>
    /// Fills the server's address and edition, the installation id and how the robot is
    /// connected; without server settings those two stay as they were.
    /// </summary>
    public static void SetContextProperties(this TelemetryIdentity identity, IOrchestratorSettings orchestratorSettings, string installationId, ConnectionType connectionType)
    {
        identity.InstallationId = installationId;
        identity.AuthenticationType = connectionType.ToString();
        if (orchestratorSettings != null)
        {
            identity.Orchestrator = orchestratorSettings.ConfigurationUrl;
            identity.OrchestrationType = orchestratorSettings.IsOrchestratorCommunityEdition ? "Community" : "Enterprise";
        }
    }
}
