using System;
using Abp.Domain.Entities;
using Abp.Domain.Entities.Auditing;
using UiPath.Orchestrator.DataContracts;

namespace UiPath.Orchestrator.Core.Model.Sessions;

public class UiSession : FullAuditedEntity<long>, IMustHaveTenant
{
    public int TenantId { get; set; }
    public long? OrganizationUnitId { get; set; }
    public long? RobotId { get; set; }
    public string HostMachineName { get; set; }
    public RobotState State { get; set; }
    public DateTime ReportingTime { get; set; }
    public bool IsUnresponsive { get; set; }
    public LicenseErrorCode? LicenseErrorCode { get; set; }
}
