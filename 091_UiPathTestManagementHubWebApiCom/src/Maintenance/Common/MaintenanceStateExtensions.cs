/*
 * Treats every MaintenanceState value other than None as maintenance.
 */
namespace UiPath.TestManagementHub.WebApiCommon.Maintenance.Common;

public static class MaintenanceStateExtensions
{
    public static bool IsInMaintenanceMode(this MaintenanceState state) => state != MaintenanceState.None;
}
