/*
 * Extends the framework tenant manager for UiTenant and UiUser. It hands its repositories, edition
 * manager and feature store to the base class. It keeps the tenant repository so that role
 * creation for a tenant can be forwarded to it.
 */
using System.Threading.Tasks;
using Abp.Application.Editions;
using Abp.Application.Features;
using Abp.Domain.Repositories;
using Abp.MultiTenancy;
using Castle.Core.Logging;
using Microsoft.AspNet.Identity;
using UiPath.Core.Interfaces.Repositories;
using UiPath.Core.Model.MultiTenancy;
using UiPath.Core.Model.Users;
using UiPath.Editions;

namespace UiPath.Core.Services.MultiTenancy
{
    public class TenantManager : AbpTenantManager<UiTenant, UiUser>
    {
        private readonly IUiTenantRepository _tenantRepository;

        public TenantManager(IUiTenantRepository tenantRepository,
            IRepository<TenantFeatureSetting, long> tenantFeatureRepository, EditionManager editionManager,
            IAbpZeroFeatureValueStore featureValueStore)
            : base(tenantRepository, tenantFeatureRepository, editionManager, featureValueStore)
        {
            _tenantRepository = tenantRepository;
        }

        public override async Task<IdentityResult> CreateAsync(UiTenant tenant)
        {
            return await base.CreateAsync(tenant);
        }

        /// <summary>
        /// Delegates to the tenant repository, passing the tenant id through as given.
        /// </summary>
        public void AddRoles(int tenantId)
        {
            _tenantRepository.AddRoles(tenantId);
        }
    }
}
