/*
 * Deserialized report of a robot's state, keyed by a RobotKey string, with free-text Info and the
 * time the report was made.
 */
using System.Diagnostics.CodeAnalysis;
using UiPath.Core.Enums;

namespace UiPath.Core.Model
{
    [SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global", Justification = "Used for deserialization")]
    public class RobotStatus
    {
        public string RobotKey { get; set; }

        public RobotState RobotState { get; set; }

        public string Info { get; set; }

        public System.DateTime ReportingTime { get; set; }
    }
}
