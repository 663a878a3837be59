using System;
using System.Collections.Generic;
using UiPath.Orchestrator.DataContracts;

namespace UiPath.Orchestrator.Core.Model.Heartbeat
{
    /// <summary>
    /// A robot's last heartbeat answer as the heartbeat command cache stores it (without the
    /// command payload), with the time it stops being valid.
    /// </summary>
    public class InternalCachedRobotCommand
    {
        public RobotState RobotState { get; set; }

        public string Username { get; set; }

        public string RobotName { get; set; }

        public RobotType RobotType { get; set; }

        public long? MachineId { get; set; }

        public Dictionary<string, object> ExecutionSettings { get; set; }

        public Dictionary<string, object> AuthSettings { get; set; }

        public bool HasLicense { get; set; }

        public bool IsExternalLicensed { get; set; }

        public DateTime ExpirationTime { get; set; }

        public string HostMachineName { get; set; }
    }
}
