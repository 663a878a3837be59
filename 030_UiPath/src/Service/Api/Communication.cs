// Stand-in for the robot service API's pipe settings (the robot API library, not served here; part
// 312 holds the rest of this class on .NET Framework): the pipe of a robot process by its name.
using UiPath.CoreIpc.NamedPipe;

namespace UiPath.Service.Api
{
    internal static class Communication
    {
        public static NamedPipeSettings RobotPipeSettings(string pipeName) => new NamedPipeSettings(pipeName);
    }
}
