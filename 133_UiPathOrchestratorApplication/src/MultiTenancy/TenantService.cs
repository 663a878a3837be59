using System.Threading.Tasks;
using Abp.Dependency;
using UiPath.Orchestrator.Application.MultiTenancy.Dto;
using UiPath.Orchestrator.Core.Model.MultiTenancy;
using UiPath.Orchestrator.Core.Services.MultiTenancy;

namespace UiPath.Orchestrator.Application.MultiTenancy
{
    /// <summary>
    /// The tenants, as the application layer answers them.
    /// </summary>
    public class TenantService : ITenantService, ITransientDependency
    {
        private readonly ITenantManager _tenantManager;

        public TenantService(ITenantManager tenantManager)
        {
            _tenantManager = tenantManager;
        }

        public async Task<TenantDto> GetByNameAsync(string name) => ToDto(await _tenantManager.FindByTenantNameAsync(name));

        public static TenantDto ToDto(UiTenant tenant) => tenant == null ? null : new TenantDto
        {
            Id = tenant.Id,
            Name = tenant.TenancyName,
            Key = tenant.Key,
            DisplayName = tenant.Name,
            IsActive = tenant.IsActive,
        };
    }
}
