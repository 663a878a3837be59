using System.Threading.Tasks;
using Abp.Dependency;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;
using UiPath.Orchestrator.Core.Model.MultiTenancy;

namespace UiPath.Orchestrator.Core.Services.MultiTenancy
{
    /// <summary>
    /// The orchestrator's tenants, read from their repository.
    /// </summary>
    public class TenantManager : ITenantManager, ITransientDependency
    {
        private readonly IRepository<UiTenant> _tenantRepository;

        public TenantManager(IRepository<UiTenant> tenantRepository)
        {
            _tenantRepository = tenantRepository;
        }

        [UnitOfWork]
        public virtual Task<UiTenant> GetByIdAsync(int id) => _tenantRepository.FirstOrDefaultAsync(t => t.Id == id);

        [UnitOfWork]
        public virtual async Task<bool> IsActiveAsync(int tenantId) => (await GetByIdAsync(tenantId))?.IsActive == true;

        [UnitOfWork]
        public virtual Task<UiTenant> FindByTenantNameAsync(string tenantName) => _tenantRepository.FirstOrDefaultAsync(t => t.TenancyName == tenantName);
    }
}
