using System.Threading.Tasks;
using Microsoft.Extensions.Hosting;
using UiPath.CoreIpc;
using UiPath.Robot.Api;
using UiPath.Service.Orchestrator.Core;
using UiPath.Service.UserHost;
using Xunit;

namespace Enterprise.Tests.P106
{
    [Collection("robot pipes")]
    public class UserHostProgramTests
    {
        /// <summary>
        /// The user host as its start builds it serves the robot API's client on the user's pipe;
        /// the call reaches the robot service that the host runs itself (no service is installed
        /// here), which refuses a session while no server is connected.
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
            }
            finally
            {
                await host.StopAsync();
            }
        }
    }
}
