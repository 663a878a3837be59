using System.Collections.Generic;
using System.Threading.Tasks;

namespace UiPath.Orchestrator.Application.Interfaces
{
    /// <summary>
    /// Process schedules (triggers) of the current tenant.
    /// </summary>
    public interface IProcessSchedulesService
    {
        /// <summary>
        /// The ids of the schedules of each of the given folders, by folder id.
        /// </summary>
        Task<IDictionary<long, IEnumerable<long>>> GetEntityIdsFromFoldersAsync(IList<long> folderIds);

        Task SetEnabledAsync(long[] ids, bool enabled);
    }
}
