using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using Abp;
using Abp.Configuration;
using Abp.EntityFramework;
using UiPath.Orchestrator.Core.Interfaces.Repositories;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.EntityFramework.Repositories
{
    /// <summary>
    /// The stored settings, with the reads that span users or tenants.
    /// </summary>
    public class UiSettingRepository : UiPathRepository<Setting, long>, IUiSettingRepository
    {
        public UiSettingRepository(IDbContextProvider<UiPathDbContext> dbContextProvider)
            : base(dbContextProvider)
        {
        }

        public async Task<IDictionary<long, string>> GetSettingForUsersAsync(string name, int? tenantId, ICollection<long> userIds)
        {
            var ids = userIds.ToList();
            var rows = await GetAll()
                .Where(s => s.Name == name && s.TenantId == tenantId && s.UserId.HasValue && ids.Contains(s.UserId.Value))
                .ToListAsync();
            return rows.ToDictionary(s => s.UserId.Value, s => s.Value);
        }

        public async Task<IReadOnlyDictionary<int, string>> GetSettingPerTenantAsync(string name)
        {
            var rows = await GetAll().Where(s => s.Name == name && s.TenantId.HasValue && s.UserId == null).ToListAsync();
            return rows.ToDictionary(s => s.TenantId.Value, s => s.Value);
        }

        public async Task<IReadOnlyDictionary<UserIdentifier, string>> GetSettingPerUserAsync(string name)
        {
            var rows = await GetAll().Where(s => s.Name == name && s.UserId.HasValue).ToListAsync();
            return rows.ToDictionary(s => new UserIdentifier(s.TenantId, s.UserId.Value), s => s.Value);
        }
    }
}
