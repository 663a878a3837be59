using System.Threading.Tasks;
using Microsoft.Extensions.Hosting;
using UiPath.CoreIpc;
using UiPath.Robot.Api;
using UiPath.Service.Api;
using UiPath.Service.Orchestrator.Core;
using UiPath.Service.UserHost;
using Xunit;
using LogLevel = UiPath.Models.LogLevel;

namespace Enterprise.Tests.P106
{
    [Collection("robot pipes")]
    public class UserHostProgramTests
    {
        /// <summary>
        /// The user host as its start builds it serves the robot API's client on the user's pipe;
        /// the call reaches the robot service that the host runs itself (no service is installed
        /// here: no robot service runs), which refuses a session while no server is connected. The
        /// robot's settings are served on that pipe too.
        /// </summary>
        [Fact]
        public async Task RobotClient_reaches_the_robot_service_through_the_user_host()
        {
            using var host = Program.CreateHostBuilder(new string[0]).Build();
            await host.StartAsync();
            try
            {
                var refused = await Assert.ThrowsAsync<RemoteException>(() => new RobotClient().GetProcesses());
                Assert.Contains(nameof(NoUserSessionException), refused.Message);
                // A level set on the user host's pipe, read back as the agents reach the settings
                // (the robot services' pipe here serves no settings).
                await IpcHelpers.CreateProxy<ISettingsOperations>(new UiPath.CoreIpc.NamedPipe.NamedPipeSettings("RobotUserServices_" + System.Environment.UserName))
                    .SetLogLevel(new SetValueParameters<LogLevel>(LogLevel.Warn));
                Assert.Equal(LogLevel.Warn, await SettingsProxyFactory.Create().GetLogLevel());
            }
            finally
            {
                await host.StopAsync();
            }
        }
    }
}
