/*
 * Data sent for one robot: its identity, type and license flag, execution settings keyed by name,
 * and the Command payload in Data.
 */
using System.Collections.Generic;
using UiPath.Core.Enums;

namespace UiPath.Core.Model.Commands
{
    public class RobotCommand
    {
        public string RobotKey { get; set; }
        public string Username { get; set; }
        public string RobotName { get; set; }
        public RobotType RobotType { get; set; }

        public bool HasLicense { get; set; }

        public Dictionary<string, object> ExecutionSettings { get; set; }
        public Command Data { get; set; }
    }
}
