/*
 * Feature value store that fixes the ABP base store to the application's own tenant and user
 * types. It adds no behaviour of its own.
 */
using Abp.Application.Features;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;
using Abp.MultiTenancy;
using Abp.Runtime.Caching;
using UiPath.Core.Model.MultiTenancy;
using UiPath.Core.Model.Users;

namespace UiPath.Features
{
    public class FeatureValueStore : AbpFeatureValueStore<UiTenant, UiUser>
    {
        /// <summary>
        /// Every dependency is passed unchanged to the base. The cache, the feature-setting
        /// repositories and the unit-of-work manager are used there to read and cache the values.
        /// </summary>
        public FeatureValueStore(
            ICacheManager cacheManager,
            IRepository<TenantFeatureSetting, long> tenantFeatureRepository,
            IRepository<UiTenant> tenantRepository,
            IRepository<EditionFeatureSetting, long> editionFeatureRepository,
            IFeatureManager featureManager,
            IUnitOfWorkManager unitOfWorkManager)
            : base(
                cacheManager,
                tenantFeatureRepository,
                tenantRepository,
                editionFeatureRepository,
                featureManager,
                unitOfWorkManager)
        {
        }
    }
}
