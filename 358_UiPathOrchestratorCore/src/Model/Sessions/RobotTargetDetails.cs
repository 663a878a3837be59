/*
 * Nullable fields identifying a robot target: license key, host machine name, machine id and
 * tenant id.
 */
namespace UiPath.Orchestrator.Core.Model.Sessions;

public class RobotTargetDetails
{
    public string? LicenseKey { get; set; }

    public string? HostMachineName { get; set; }

    public long? MachineId { get; set; }

    public int? TenantId { get; set; }
}
