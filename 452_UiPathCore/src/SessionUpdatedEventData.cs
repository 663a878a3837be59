/*
 * Event describing a robot session's state and reporting time for a tenant; HeartbeatManager
 * raises it with the session, robot, state and time after each committed heartbeat update.
 */
namespace UiPath.Core
{
    public class SessionUpdatedEventData : TenantEventData
    {
        public SessionUpdatedEventData(int tenantId)
        {
            TenantId = tenantId;
        }

        public long SessionId { get; set; }
        public long? RobotId { get; set; }

        public string State { get; set; }

        public System.DateTime ReportingTime { get; set; }

        public bool IsNew { get; set; }

        public bool IsUnresponsive { get; set; }
    }
}
