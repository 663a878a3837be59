/*
 * Transient repository contract that loads heartbeat data by robot key and job key, and updates
 * robot and job states from a heartbeat.
 */
using System;
using System.Threading.Tasks;
using Abp.Dependency;
using Abp.Domain.Repositories;
using UiPath.Core.Model;
using UiPath.Core.Model.Heartbeat;

namespace UiPath.Core.Interfaces.Repositories
{
    public interface IHeartbeatRepository : IRepository, ITransientDependency
    {
        Task<HeartbeatData> GetHeartbeatDataAsync(string robotKey, Guid jobKey);

        Task UpdateStatesAsync(HeartbeatData heartbeat, RobotStatus robotStatus, UiJob job);
    }
}
