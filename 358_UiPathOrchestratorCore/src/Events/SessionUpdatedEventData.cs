using System;
using UiPath.Orchestrator.Core.Model.Machine;
using UiPath.Orchestrator.Core.Model.Sessions;
using UiPath.Orchestrator.DataContracts;

namespace UiPath.Orchestrator.Core.Events
{
    /// <summary>
    /// A robot session's new state, taken from a session report or from the stored session.
    /// </summary>
    public class SessionUpdatedEventData
    {
        public SessionUpdatedEventData(SessionData session)
        {
            TenantId = session.TenantId;
            OrganizationUnitId = session.OrganizationUnitId;
            SessionId = session.SessionId;
            RobotId = session.RobotId;
            HostMachineName = session.HostMachineName;
            State = session.State;
            ReportingTime = session.ReportingTime;
            IsUnresponsive = session.IsUnresponsive;
            LicenseErrorCode = session.LicenseErrorCode;
            IsNew = session.IsNew;
        }

        /// <summary>
        /// A stored session that has no id yet is a new one; the machine context, when given,
        /// names the host machine.
        /// </summary>
        public SessionUpdatedEventData(UiSession session, MachineContext machineContext = null)
        {
            TenantId = session.TenantId;
            OrganizationUnitId = session.OrganizationUnitId;
            SessionId = session.Id;
            RobotId = session.RobotId;
            HostMachineName = machineContext?.HostMachineName ?? session.HostMachineName;
            State = session.State;
            ReportingTime = session.ReportingTime;
            IsUnresponsive = session.IsUnresponsive;
            LicenseErrorCode = session.LicenseErrorCode;
            IsNew = session.IsTransient();
        }

        public int TenantId { get; }
        public long? OrganizationUnitId { get; }
        public long SessionId { get; }
        public long? RobotId { get; }
        public string HostMachineName { get; }
        public RobotState State { get; }
        public DateTime ReportingTime { get; }
        public bool IsUnresponsive { get; }
        public LicenseErrorCode? LicenseErrorCode { get; }
        public bool IsNew { get; }
    }
}
