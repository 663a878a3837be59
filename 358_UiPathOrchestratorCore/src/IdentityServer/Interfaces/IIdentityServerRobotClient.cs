/*
 * Manages robot identities on the identity server: it creates one for a robot, deletes many at
 * once, and lists robot identity clients as string pairs.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace UiPath.Orchestrator.Core.IdentityServer.Interfaces
{
    public interface IIdentityServerRobotClient
    {
        IdentityServerConfiguration Configuration { get; }

        Task CreateRobotAsync(string partitionKey, Guid robotUserKey, Guid robotKey);

        Task DeleteBulkRobotsAsync(Dictionary<string, Guid> robots);

        Task<Dictionary<string, string>> GetRobotIdentityClientsAsync();
    }
}
