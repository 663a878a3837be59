// Stand-in for the robot service's pipe settings: the settings of a pipe that the robot's
// processes listen on.
using UiPath.CoreIpc.NamedPipe;

namespace UiPath.Service.Api
{
    public static class Communication
    {
        public static NamedPipeSettings RobotPipeSettings(string pipeName) => new NamedPipeSettings(pipeName);
    }
}
