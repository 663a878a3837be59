using System.Threading.Tasks;
using Abp;
using UiPath.Orchestrator.Core.Model.Authentication;

namespace UiPath.Orchestrator.Core.Services.Users
{
    /// <summary>
    /// The orchestrator's users.
    /// </summary>
    public interface IUserManager
    {
        /// <summary>
        /// The user with the id, or null.
        /// </summary>
        Task<UiUser> GetUserByIdAsync(long id);

        /// <summary>
        /// Whether the user is a member of the organization unit (folder).
        /// </summary>
        Task<bool> CanAccessOrganizationUnitAsync(UserIdentifier user, long organizationUnitId);
    }
}
