/*
 * Signs in Windows external logins. When no linked user exists, it lets a user mapper choose a
 * tenant and provision the user, then tries again. The steps run in order: reject other providers,
 * resolve the tenant, make a first login attempt, run the mapper inside a unit of work scoped to
 * the mapped tenant, and retry the login only when the result is Provisioned.
 */
using System.Linq;
using System.Threading.Tasks;
using Abp.Authorization;
using Abp.Authorization.Users;
using Abp.Domain.Entities.Auditing;
using Abp.Domain.Uow;
using Microsoft.AspNetCore.Identity;
using NLog;
using UiPath.Orchestrator.Core.Model.Authentication;
using UiPath.Orchestrator.Core.Model.MultiTenancy;
using UiPath.Orchestrator.Application.MultiTenancy;
using UiPath.Orchestrator.Application.MultiTenancy.Dto;
using UiPath.Orchestrator.Application.Users;
using UiPath.Orchestrator.Core.Services.Authorization;
using UiPath.Orchestrator.Security.Auth.Common.Extensions;
using UiPath.Orchestrator.Security.Auth.Common.UserMapping;

namespace UiPath.Orchestrator.Security.Auth.Common
{
    /// <summary>
    ///     Maps domain login managers, to ensure backwards compatibility
    /// </summary>
    public class WindowsLoginManager : IWindowsLoginManager
    {
        private readonly ILoginManager _loginManager;
        private readonly IUserService _userService;
        private readonly ITenantService _tenantService;
        private readonly IUserMapperFactory _userMapperFactory;
        private readonly IUnitOfWorkManager _unitOfWorkManager;
        private static Logger _logger = NLog.LogManager.GetLogger("Orchestrator.WindowsLoginManager");

        public WindowsLoginManager(ILoginManager loginManager, IUserService userService, ITenantService tenantService, IUserMapperFactory userMapperFactory, IUnitOfWorkManager unitOfWorkManager)
        {
            _loginManager = loginManager;
            _userService = userService;
            _tenantService = tenantService;
            _userMapperFactory = userMapperFactory;
            _unitOfWorkManager = unitOfWorkManager;
        }

        /// <summary>
        /// A new result is built on each access and paired with a null tenant; it covers every
        /// unsupported or unresolved case.
        /// </summary>
        private static (UiLoginResult loginResult, TenantDto tenant) Unknown => (new UiLoginResult(AbpLoginResultType.UnknownExternalLogin), null);

        public async Task<(UiLoginResult loginResult, TenantDto tenant)> LoginAsync(ExternalLoginInfo loginInfo, string tenantName = null)
        {
            // SSO is the Only LoginProvider that we support here
            if (loginInfo.GetProviderName() != "Windows")
                return Unknown;

            // Without a tenant name, the tenant is looked up from the provider and key already
            // linked to a user. That lookup may return null, in which case tenant?.Name passes
            // null below.
            TenantDto tenant = string.IsNullOrEmpty(tenantName)
                ? await this._userService.GetTenantByExternalLogin(loginInfo.GetProviderName(), loginInfo.GetProviderKey())
                : await this._tenantService.GetByNameAsync(tenantName);

            // ToUserLoginInfo keeps "Windows" as the provider, because it replaces the provider
            // with the issuer only for SystemOpenIdConnect. GetUsername takes the Name claim, or
            // directory_login for temporary Windows logins.
            UiLoginResult result = await this._loginManager.LoginAsync(loginInfo.ToUserLoginInfo(), tenant?.Name, loginInfo.GetUsername(), true);

            // Any other outcome, whether success or a different failure, is final; only an unknown
            // external login moves on to mapping.
            if (result.Result != AbpLoginResultType.UnknownExternalLogin)
                return (result, tenant);

            IUserMapper mapper = _userMapperFactory.GetMapper(loginInfo);

            // Declared outside the unit of work so the switch below can read it after the scope
            // ends.
            ExternalLoginResult provisionResult;
            using (var uowHandler = this._unitOfWorkManager.Begin())
            {
                var tenants = await mapper.GetTenantsAsync(loginInfo);
                // Only the first tenant the mapper returns is used, and it replaces the tenant
                // resolved earlier.
                tenant = tenants?.FirstOrDefault();

                if (tenant == null)
                {
                    _logger.Debug("Mapper couldnt find tenant.");
                    // Returning here leaves the unit of work without calling CompleteAsync.
                    return Unknown;
                }

                _logger.Debug("Mapper found tenant: {tenancyName} with id: {id}", tenant.Name, tenant.Id);

                // Scopes data access in this unit of work to the mapped tenant while the mapper
                // provisions the user.
                using (this._unitOfWorkManager.Current.SetTenantId(tenant.Id))
                {
                    provisionResult = await mapper.MapLoginAsync(loginInfo, tenant.Name);
                    _logger.Debug("Mapper provisionResult: {provisionResult}", provisionResult);
                }

                // Completes only after mapping has run, so provisioned data is saved before the
                // retry below.
                await uowHandler.CompleteAsync();
            }

            // A Provisioned result retries the same login against the mapped tenant; every other
            // result ends as Unknown.
            return provisionResult switch
            {
                // Login if the user was provisioned by the mapper
                ExternalLoginResult.Provisioned => (await this._loginManager.LoginAsync(loginInfo.ToUserLoginInfo(), tenant.Name, loginInfo.GetUsername(), true), tenant),
                _ => Unknown,
            };
        }
    }
}
