/*
 * Contract for launching a VNC server process with a password on a given port.
 */
using System.Threading.Tasks;
using UiPath.Robot.Core;
using UiPath.Service.Api;

namespace UiPath.RemoteControl.Process
{
    internal interface IVncProcess
    {
        Task<ISystemProcess> Start(RemoteControlOptions options, string password, AutoKillProcessGroup processGroup, int port);
    }
}
