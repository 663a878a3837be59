using System;
using Abp.Domain.Entities;
using Abp.Events.Bus;
using UiPath.Core.Model.Notifications;

namespace UiPath.Core
{
    /// <summary>
    /// Command that is sent to a robot
    /// </summary>
    public class RobotCommand
    {
        /// <summary>
        /// The same kind of robot command as an event, with a typed robot key and notification
        /// data.
        /// </summary>
        public Guid RobotKey { get; set; }
        public ProcessExecutionNotification Data { get; set; }
    }
}
