using System;
using System.Threading.Tasks;
using Abp.EntityFramework;
using UiPath.Orchestrator.Core.Interfaces.Repositories;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.EntityFramework.Repositories
{
    /// <summary>
    /// Writes the licence usage statistics from the licences held (RobotLicenses) into
    /// RobotLicenseStats, one row per hour, tenant and robot type (its unique index); the table's
    /// one value column, named MachineId by its migration, holds the slots counted.
    /// </summary>
    public class RobotLicenseStatsRepository : IRobotLicenseStatsRepository
    {
        private const string AggregateSql = @"INSERT INTO RobotLicenseStats (Timestamp, RobotType, MachineId, TenantId)
            SELECT @p0, l.RobotType, SUM(l.Slots), l.TenantId
            FROM RobotLicenses l
            WHERE NOT EXISTS (SELECT 1 FROM RobotLicenseStats s WHERE s.Timestamp = @p0 AND s.RobotType = l.RobotType AND s.TenantId = l.TenantId)
            GROUP BY l.TenantId, l.RobotType";

        private readonly IDbContextProvider<UiPathDbContext> _dbContextProvider;

        public RobotLicenseStatsRepository(IDbContextProvider<UiPathDbContext> dbContextProvider)
        {
            _dbContextProvider = dbContextProvider;
        }

        public Task<int> AggregateAsync(DateTime hour)
        {
            return _dbContextProvider.GetDbContext().Database.ExecuteSqlCommandAsync(AggregateSql, hour);
        }
    }
}
