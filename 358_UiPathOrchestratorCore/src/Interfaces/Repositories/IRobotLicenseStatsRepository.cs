using System;
using System.Threading.Tasks;
using Abp.Dependency;

namespace UiPath.Orchestrator.Core.Interfaces.Repositories
{
    /// <summary>
    /// The licence usage statistics (RobotLicenseStats): per hour, tenant and robot type, the
    /// licence slots held.
    /// </summary>
    public interface IRobotLicenseStatsRepository : ITransientDependency
    {
        /// <summary>
        /// Records, stamped with the hour given, the slots of the licences that each tenant holds
        /// now, by robot type; a tenant and type already recorded for that hour keep their row.
        /// Answers the number of rows written.
        /// </summary>
        Task<int> AggregateAsync(DateTime hour);
    }
}
