using System.Threading.Tasks;
using UiPath.Orchestrator.Core.Model.Authentication;

namespace UiPath.Orchestrator.AiFabric.Services
{
    /// <summary>
    /// Sevice to get the AI-fabric related lookup DTOs
    /// </summary>
    public interface IAiFabricService
    {
        /// <summary>
        /// Tenant lookups that the skill calls need for their identity arguments.
        /// </summary>
        Task<string> GetTenantKeyAsync();
        Task<string> GetTenantNameAsync();
        /// <summary>
        /// Synchronous, unlike the tenant and user lookups.
        /// </summary>
        string GetAccountName();
        /// <summary>
        /// The logged-in user whose Id is passed as userId to the skill calls.
        /// </summary>
        Task<UiUser> GetUserAsync();
    }
}
