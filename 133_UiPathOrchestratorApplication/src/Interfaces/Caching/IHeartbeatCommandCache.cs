/*
 * Read and write contract for caching the last command per robot key and tenant, together with the
 * robot's state and host machine name.
 */
using System.Threading.Tasks;
using UiPath.Orchestrator.DataContracts;
using UiPath.Orchestrator.Core.Model.Commands;

namespace UiPath.Orchestrator.Application.Interfaces.Caching
{
    public interface IHeartbeatCommandCache
    {
        Task<Application.Caching.CachedRobotCommand> GetOrDefaultAsync(string robotKey, int tenantId);
        Task SetAsync(string robotKey, string hostMachineName, RobotCommand robotCommand, RobotState robotState, int tenantId);
    }
}
