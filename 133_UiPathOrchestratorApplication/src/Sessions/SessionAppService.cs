/*
 * Reports who is signed in: the current user mapped to UserLoginInfoDto and, when the session has
 * a tenant, that tenant mapped to TenantLoginInfoDto. AbpAuthorize rejects unauthenticated callers
 * before this runs.
 */
using System.Threading.Tasks;
using Abp.Authorization;
using Abp.Runtime.Session;
using AutoMapper;
using UiPath.Orchestrator.Application.Sessions.Dto;
using UiPath.Orchestrator.Core.Services.Users;
using UiPath.Orchestrator.Core.UiPathSession;

namespace UiPath.Orchestrator.Application.Sessions
{
    [AbpAuthorize]
    public class SessionAppService : UiPathAppServiceBase, ISessionAppService
    {
        /// <summary>
        /// Return the <see cref="UiPath.Orchestrator.Core.Model.Authentication.UiUser"/> for this session.
        /// </summary>
        public async Task<GetCurrentLoginInformationsOutput> GetCurrentLoginInformations()
        {
            var output = new GetCurrentLoginInformationsOutput
            {
                User = Mapper.Map<UserLoginInfoDto>(await GetCurrentUserAsync()),
            };

            // Without a tenant id in the session, Tenant is left null rather than looked up.
            if (AbpSession.TenantId.HasValue)
            {
                output.Tenant = Mapper.Map<TenantLoginInfoDto>(await GetCurrentTenantAsync());
            }

            return output;
        }


    }
}
