/*
 * Creates, updates or deletes the identity server tenant that matches a given UiTenant, with one
 * asynchronous call for each action.
 */
using System.Threading.Tasks;
using UiPath.Orchestrator.Core.Model.MultiTenancy;

namespace UiPath.Orchestrator.Core.IdentityServer.Interfaces
{
    /// <summary>
    /// Identity server client interface
    /// </summary>
    public interface IIdentityServerTenantClient
    {
        Task DeleteIdentityServerTenantAsync(UiTenant tenant);

        Task CreateIdentityServerTenantAsync(UiTenant tenant);

        Task UpdateIdentityServerTenantAsync(UiTenant tenant);
    }
}
