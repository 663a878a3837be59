using UiPath.CoreIpc.NamedPipe;

namespace UiPath.Service.Api
{
    /// <summary>
    /// The pipes that the robot service serves its clients on.
    /// </summary>
    public static class Communication
    {
        public static NamedPipeSettings RobotPipeSettings(string endpointName) => new NamedPipeSettings(endpointName);
    }
}
