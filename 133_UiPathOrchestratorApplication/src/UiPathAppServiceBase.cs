using System.Threading.Tasks;
using Abp.Application.Services;
using Abp.Runtime.Session;
using AutoMapper;
using UiPath.Orchestrator.Application.Interfaces;
using UiPath.Orchestrator.Core.Logging;
using UiPath.Orchestrator.Core.Model.Authentication;
using UiPath.Orchestrator.Core.Model.MultiTenancy;
using UiPath.Orchestrator.Core.Services.MultiTenancy;
using UiPath.Orchestrator.Core.Services.Settings;
using UiPath.Orchestrator.Core.Services.Users;

namespace UiPath.Orchestrator.Application
{
    /// <summary>
    /// Base of the application services: the server's logger, which the host's logging facility
    /// sets, the object mapper built from every module's mapping configurators, the session and the
    /// tenant and user managers (all set by property injection).
    /// </summary>
    public abstract class UiPathAppServiceBase : ApplicationService
    {
        public new IUiPathLogger Logger { get; set; }

        public IMapper Mapper { get; set; }

        public IUiSession Session { get; set; }

        public ITenantManager TenantManager { get; set; }

        public IUserManager UserManager { get; set; }

        public new IUiSettingManager SettingManager { get; set; }

        /// <summary>
        /// The tenant of the session; throws when the session has none.
        /// </summary>
        protected virtual Task<UiTenant> GetCurrentTenantAsync() => TenantManager.GetByIdAsync(AbpSession.GetTenantId());

        /// <summary>
        /// The signed-in user of the session; throws when nobody is signed in.
        /// </summary>
        protected virtual Task<UiUser> GetCurrentUserAsync() => UserManager.GetUserByIdAsync(AbpSession.GetUserId());
    }
}
