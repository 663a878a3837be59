/*
 * Holds a robot command together with the robot's state and host machine name as one cached entry.
 */
using UiPath.Orchestrator.Core.Model.Commands;
using UiPath.Orchestrator.DataContracts;

namespace UiPath.Orchestrator.Application.Caching
{
    public class CachedRobotCommand
    {
        public RobotCommand RobotCommand { get; set; }
        public RobotState RobotState { get; set; }
        public string HostMachineName { get; set; }
        public CachedRobotCommand()
        {
        }
    }
}
