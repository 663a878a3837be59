/*
 * Contract for Windows sign-in: returns the login result together with the tenant it was attempted
 * against, which may be null; tenantName is optional.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Identity;
using UiPath.Orchestrator.Core.Model.Authentication;
using UiPath.Orchestrator.Application.MultiTenancy.Dto;

namespace UiPath.Orchestrator.Security.Auth.Common
{
    public interface IWindowsLoginManager
    {
        Task<(UiLoginResult loginResult, TenantDto tenant)> LoginAsync(ExternalLoginInfo loginInfo, string tenantName = null);
    }
}
