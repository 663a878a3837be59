using System;
using UiPath.Orchestrator.DataContracts;

namespace UiPath.Orchestrator.Core.Model.Sessions;

/// <summary>
/// A robot session's state as last reported, with the tenant and folder it belongs to.
/// </summary>
public class SessionData
{
    public int TenantId { get; set; }
    public long? OrganizationUnitId { get; set; }
    public long SessionId { get; set; }
    public long? RobotId { get; set; }
    public string HostMachineName { get; set; }
    public RobotState State { get; set; }
    public DateTime ReportingTime { get; set; }
    public bool IsUnresponsive { get; set; }
    public LicenseErrorCode? LicenseErrorCode { get; set; }

    /// <summary>
    /// True when this report opened the session.
    /// </summary>
    public bool IsNew { get; set; }
}
