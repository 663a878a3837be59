using System.Collections.Generic;
using System.Threading.Tasks;
using Abp;
using Abp.Configuration;
using Abp.Domain.Repositories;

namespace UiPath.Orchestrator.Core.Interfaces.Repositories
{
    /// <summary>
    /// Stored settings, with the reads that span users or tenants.
    /// </summary>
    public interface IUiSettingRepository : IRepository<Setting, long>
    {
        /// <summary>
        /// The stored values of the setting for those of the users that have one, by user id.
        /// </summary>
        Task<IDictionary<long, string>> GetSettingForUsersAsync(string name, int? tenantId, ICollection<long> userIds);

        /// <summary>
        /// The tenants' own values of the setting (not their users'), by tenant id.
        /// </summary>
        Task<IReadOnlyDictionary<int, string>> GetSettingPerTenantAsync(string name);

        /// <summary>
        /// The users' values of the setting, by user.
        /// </summary>
        Task<IReadOnlyDictionary<UserIdentifier, string>> GetSettingPerUserAsync(string name);
    }
}
