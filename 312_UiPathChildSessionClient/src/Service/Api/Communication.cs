extern alias CoreIpc;
using CoreIpc::UiPath.CoreIpc.NamedPipe;

namespace UiPath.Service.Api
{
    /// <summary>
    /// The pipes between the robot's processes.
    /// </summary>
    public static class Communication
    {
        public const string RobotChildSessionServicesPipeName = "RobotChildSessionServices";

        /// <summary>
        /// The pipe that the child session service serves and the child session client calls.
        /// </summary>
        public static NamedPipeSettings RobotChildSessionServicesPipe() => new NamedPipeSettings(RobotChildSessionServicesPipeName);
    }
}
