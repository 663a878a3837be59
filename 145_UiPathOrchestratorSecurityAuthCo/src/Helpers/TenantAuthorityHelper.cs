/*
 * Finds a tenant's OpenID Connect authority from its tenant name. It first resolves the tenant,
 * then reads the authority setting while the ABP session is temporarily switched to that tenant.
 */
using System;
using System.Threading.Tasks;
using Abp.Runtime.Session;
using UiPath.Orchestrator.Core.Model.MultiTenancy;
using UiPath.Orchestrator.Core.Services.MultiTenancy;
using UiPath.Orchestrator.Application.Interfaces;

namespace UiPath.Orchestrator.Security.Auth.Common.Helpers
{
    public interface ITenantAuthorityHelper
    {
        /// <summary>
        /// Returns null for an unknown, inactive or deleted tenant, or when the authority setting
        /// is empty.
        /// </summary>
        Task<string> FindTenantAuthorityAsync(string tenantName);
    }

    public class TenantAuthorityHelper : ITenantAuthorityHelper
    {
        private readonly ITenantManager _tenantManager;
        private readonly IAbpSession _session;
        private readonly ISettingsService _settingService;

        public TenantAuthorityHelper(ITenantManager tenantManager, IAbpSession session, ISettingsService settingService)
        {
            _tenantManager = tenantManager;
            _session = session;
            _settingService = settingService;
        }

        public async Task<string> FindTenantAuthorityAsync(string tenantName)
        {
            var tenant = await _tenantManager.FindByTenantNameAsync(tenantName);

            if (tenant == null || !tenant.IsActive || tenant.IsDeleted)
                return null;

            // The setting is read inside this scope, so the lookup sees the tenant's id and no
            // user. Disposing the scope restores the previous session, including on the early
            // return.
            using (_session.Use(tenant.Id, null))
            {
                var authority = await _settingService.GetSettingValueAsync("Auth.OpenIdConnect.Authority");
                // An empty string is turned into null, so callers only need to test for null.
                if (String.IsNullOrEmpty(authority))
                    return null;
                return authority;
            }
        }
    }
}
