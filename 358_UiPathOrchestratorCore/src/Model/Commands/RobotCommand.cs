using System.Collections.Generic;
using UiPath.Orchestrator.DataContracts;

namespace UiPath.Orchestrator.Core.Model.Commands
{
    /// <summary>
    /// What a robot gets back on a heartbeat: its identity, machine, licence state, execution and
    /// authentication settings, and the command payload.
    /// </summary>
    public class RobotCommand
    {
        public string RobotKey { get; set; }

        public string Username { get; set; }

        public string RobotName { get; set; }

        public RobotType RobotType { get; set; }

        public long? MachineId { get; set; }

        public bool HasLicense { get; set; }

        public bool IsExternalLicensed { get; set; }

        public Dictionary<string, object> ExecutionSettings { get; set; }

        public Dictionary<string, object> AuthSettings { get; set; }

        public Command Data { get; set; }
    }
}
