/*
 * Builds the alert for a robot's status change. NotResponding overrides State in the message, the
 * severity (Error) and the title. Otherwise a Disconnected robot is Fatal and titled offline,
 * while Available is Info and titled available. Busy and Unknown are Info but still titled
 * offline. The mail subject is always the offline one.
 */
using Abp.Domain.Entities;
using Abp.Notifications;
using System;
using UiPath.Core.Enums;
using UiPath.Core.Model;

namespace UiPath.Core.Alerts.Model
{
    public class RobotStatusNotification : NotificationWithMessageData
    {
        public static string RobotStatusAvailableKey = "Robot.StatusChanged.Available";
        public static string RobotStatusOfflineKey = "Robot.StatusChanged.Offline";
        public static string RobotStatusNotRespondingKey = "Robot.StatusChanged.NotResponding";

        public long RobotId { get; set; }

        public string RobotName { get; set; }

        public RobotState State { get; set; }

        public bool NotResponding { get; set; }

        public override void CreateMessage()
        {
            String state;
            if (this.NotResponding)
                state = "is unresponsive";
            else
                state = $"{(this.State == RobotState.Disconnected ? "" : " is now")} {Enum.GetName(typeof(RobotState), this.State)?.ToLower()}";
            Message = $"#robot {RobotName} {state}";
        }

        public override Abp.Notifications.NotificationSeverity GetSeverity()
        {
            if (NotResponding)
                return Abp.Notifications.NotificationSeverity.Error;
            // Only Disconnected reaches Fatal. Together with the Error for an unresponsive robot,
            // these are the two cases the distributer mails.
            if (State != RobotState.Disconnected)
                return Abp.Notifications.NotificationSeverity.Info;
            return Abp.Notifications.NotificationSeverity.Fatal;
        }

        public override string GetTitle()
        {
            if (NotResponding)
                return RobotStatusNotRespondingKey;
            // Any state other than Available, including Busy and Unknown, gets the offline key.
            if (State != RobotState.Available)
                return RobotStatusOfflineKey;
            return RobotStatusAvailableKey;
        }


        public override EntityIdentifier GetEntityIdentifier()
        {
            return new EntityIdentifier(typeof(UiRobot), RobotId);
        }

        public override string GetEmailSubject()
        {
            // The same subject is used whatever the state, even when the robot has just become
            // available.
            return Resources.Messages.Alert_RobotOfflineSubject;
        }

        public override string GetEmailBody()
        {
            return GetEmailBodyFromTemplate("RobotStatus");
        }

       
    }
}
