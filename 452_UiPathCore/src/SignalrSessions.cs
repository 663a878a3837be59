using System;
using Abp.Application.Editions;
using Abp.Application.Features;
using Abp.Domain.Entities;
using Abp.Events.Bus;

namespace UiPath.Core
{
    /// <summary>
    /// Event that is generated when a command needs to be sent to a robot
    /// </summary>
    public class RobotCommandEvent:EventData
    {
        /// <summary>
        /// Key of the robot the command is sent to, kept as a string here.
        /// </summary>
        public string RobotKey { get; set; }        
        public string Command { get; set; }
    }


    /// <summary>
    /// Event that is generated when a job state is updated
    /// </summary>
    public class JobStateUpdated: EventData
    {
        /// <summary>
        /// Raised for a job state change; IsNew is set when the job was just created.
        /// </summary>
        public long JobId { get; set; }
        public string State { get; set; }
        /// <summary>
        /// Null when the time is not yet known.
        /// </summary>
        public DateTime? StartTime { get; set; }
        public DateTime? EndTime { get; set; }
        public bool IsNew { get; set; }
    }
    /// <summary>
    /// Event that is generated when a release is changed
    /// </summary>
    public class ReleaseChanged : EventData
    {
        public string RobotKey { get; set; }
        public string Message { get; set; }
    }
    /// <summary>
    /// Event raised when a robot session is updated; RobotId may be null.
    /// </summary>
    public class SessionUpdated:EventData
    {
        public long SessionId { get; set; }
        public long? RobotId { get; set; }
        public string State { get; set; }
        public DateTime ReportingTime { get; set; }
        public bool IsNew { get; set; }
    }
}
