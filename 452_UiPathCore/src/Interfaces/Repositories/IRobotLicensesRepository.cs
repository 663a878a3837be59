/*
 * Storage contract for robot licenses keyed by robot id: lookups, type updates, deletion,
 * existence checks and a queryable view.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Core.Enums;
using UiPath.Core.Model.License;

namespace UiPath.Core.Interfaces.Repositories
{
    public interface IRobotLicensesRepository
    {
        Task<UiRobotLicense> InsertIfCountAsync(UiRobotLicense license, long count);

        Task UpdateTypeAsync(long robotId, RobotType type);

        Task DeleteAsync(UiRobotLicense license);

        Task<UiRobotLicense> GetByIdAsync(long robotId);

        Task<List<UiRobotLicense>> GetByIdsAsync(IEnumerable<long> robotIds);

        Task<bool> HasLicenseAsync(long robotId);

        /// <summary>
        /// Returns IQueryable, so callers can compose filters before the query runs.
        /// </summary>
        IQueryable<UiRobotLicense> FindAll();
    }
}
