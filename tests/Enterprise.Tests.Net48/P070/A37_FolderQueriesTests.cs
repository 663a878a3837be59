using System.Linq;
using System.Threading.Tasks;
using Enterprise.Tests.P316;
using UiPath.RestAPI;
using UiPath.Shared;
using UiPath.Studio.Orchestrator.Folders.Services;
using Xunit;

namespace Enterprise.Tests.P070
{
    /// <summary>The unattended robot's lists: the users, machines and robot sessions of the current folder.</summary>
    public class A37_FolderQueriesTests
    {
        private static (int, byte[])? Answer(Received request)
        {
            switch (request.Path)
            {
                case "/org/tenant/odata/Folders":
                    return FakeServer.Json(200, "{\"value\":[{\"Id\":7,\"DisplayName\":\"Shared\",\"FullyQualifiedName\":\"Shared\"}]}");
                case "/org/tenant/odata/Robots":
                    return FakeServer.Json(200, "{\"value\":[{\"Id\":4,\"UserName\":\"bot\"}]}");
                case "/org/tenant/odata/Machines":
                    return FakeServer.Json(200, "{\"value\":[{\"Id\":9,\"Name\":\"Build01\",\"Scope\":1}]}");
                case "/org/tenant/odata/Sessions":
                    return FakeServer.Json(200, "{\"value\":[{\"SessionId\":3,\"MachineName\":\"Build01\"}]}");
                default:
                    return FakeServer.Json(200, "{\"value\":[]}");
            }
        }

        [Fact]
        public async Task The_current_folder_gives_its_users_machines_and_sessions_with_the_filters_asked()
        {
            using (var server = new FakeServer(Answer))
            {
                var service = new FoldersService(new RestApi());
                Assert.Empty(await service.GetUsersForCurrentFolderAsync());

                await service.RefreshAsync(Settings.For(server.Url + "org/tenant"));
                var users = await service.GetUsersForCurrentFolderAsync("bo");
                var machines = await service.GetMachinesForCurrentFolderAsync(4, null);
                var windowsSessions = await service.GetConnectedMachinesForCurrentFolderAsync(9, TargetFramework.Windows, null);
                var portableSessions = await service.GetConnectedMachinesForCurrentFolderAsync(9, TargetFramework.Portable, 4, "Build");

                Assert.Equal("bot", users.Single().UserName);
                Assert.Equal("Build01", machines.Single().Clone().Name);
                Assert.Equal(3, windowsSessions.Single().SessionId);
                Assert.Single(portableSessions);

                var filters = server.Requests.Where(r => r.Path != "/org/tenant/odata/Folders" && r.Query["$filter"] != null)
                    .ToDictionary(r => r.Path + "#" + r.Query["$filter"], r => r.Headers["X-UIPATH-OrganizationUnitId"]);
                Assert.All(filters.Values, folder => Assert.Equal("7", folder));
                Assert.Contains("/org/tenant/odata/Robots#contains(UserName,'bo')", filters.Keys);
                Assert.Contains("/org/tenant/odata/Machines#RobotIds/any(r: r eq 4)", filters.Keys);
                Assert.Contains("/org/tenant/odata/Sessions#MachineId eq 9 and Platform eq 'Windows'", filters.Keys);
                Assert.Contains("/org/tenant/odata/Sessions#MachineId eq 9 and RobotId eq 4 and contains(MachineName,'Build')", filters.Keys);
            }
        }
    }
}
