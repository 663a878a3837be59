/*
 * Identity block attached to telemetry payloads. Version, installation type and environment tag
 * take defaults from static sources when an instance is created, and the installation type depends
 * on whether the deployment runs as a system service. The other properties start null until set,
 * for example CloudUserId by the DynamicTelemetry constructor.
 */
using UiPath.Service.Api;
using UiPath.Service.Orchestrator.Core;
using UiPath.Shared;

namespace UiPath.Service.Core.Telemetry;

public sealed class TelemetryIdentity
{
    public string ProductVersion { get; set; } = AssemblyUtils.DeploymentVersion;

    public string InstallationVersion { get; set; } = AssemblyUtils.InstallationVersion;

    public string InstallationType { get; set; } = RobotDeployment.IsServiceMode
        ? "System service"
        : "User-mode service";

    public string EnvironmentTag { get; set; } = UiPathTelemetry.EnvironmentTag;
    public string Orchestrator { get; set; }
    public string SubscriptionType { get; set; }
    public string OrganizationId { get; set; }
    public string TenantId { get; set; }
    public string ClusterId { get; set; }
    public string OrchestratorInstallationId { get; set; }
    public string OrchestrationType { get; set; }
    public string CloudUrl { get; set; }
    public string InstallationId { get; set; }
    public string CloudUserId { get; set; }
    public string AuthenticationType { get; set; }
}
