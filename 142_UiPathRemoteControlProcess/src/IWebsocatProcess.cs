/*
 * Contract for starting a websocat process bound to a given local port.
 */
using System.Threading.Tasks;
using UiPath.Robot.Core;
using UiPath.Service.Api;

namespace UiPath.RemoteControl.Process
{
    internal interface IWebsocatProcess
    {
        Task<ISystemProcess> Start(RemoteControlOptions options, AutoKillProcessGroup processGroup, int port);
    }
}
