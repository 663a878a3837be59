using System;
using Abp.Domain.Entities;
using Abp.Notifications;
using UiPath.Orchestrator.Core.Model.Robot;

namespace UiPath.Orchestrator.Core.Alerts.Model
{
    /// <summary>
    /// Alert data for a robot whose session stopped reporting for the not-responding timeout: the
    /// robot, the machine it ran on and the session's last report.
    /// </summary>
    public class RobotNotRespondingNotificationData : NotificationWithMessageData
    {
        public long RobotId { get; set; }

        public string RobotName { get; set; }

        public string HostMachineName { get; set; }

        public DateTime ReportingTime { get; set; }

        public override EntityIdentifier GetEntityIdentifier() => new EntityIdentifier(typeof(UiRobot), RobotId);

        public override string GetPermission() => "Robots.View";

        public override NotificationSeverity GetSeverity() => NotificationSeverity.Error;

        public override string GetTitle() => NotificationNames.RobotNotResponding;
    }
}
