namespace UiPath.TestManagementHub.WebApiCommon.Maintenance.Common;

/// <summary>
/// Order matters: Draining blocks new tenant work, and Suspended blocks all tenant work.
/// </summary>
public enum MaintenanceState
{
    /// <summary>
    /// Legacy state, no longer used. Migrating away.
    /// </summary>
    None,
    
    /// <summary>
    /// A maintenance operation has been initiated, is pending. In this state, no new
    /// tenant work (such as background tasks) is allowed, but existing work is allowed to complete naturally.
    /// </summary>
    Draining,
    
    /// <summary>
    /// The platform is under maintenance. No tenant work is allowed. Maintenance operations will take place in
    /// this state - for example, tenant database migrations.
    /// </summary>
    Suspended
}
