using System.Threading.Tasks;
using Microsoft.AspNetCore.Identity;
using UiPath.Orchestrator.Core.Model.Authentication;

namespace UiPath.Orchestrator.Core.Services.Authorization
{
    /// <summary>
    /// Signs users in; the host's login manager implements it.
    /// </summary>
    public interface ILoginManager
    {
        /// <summary>
        /// Signs in the user who holds the external login in the named tenant (null: the host).
        /// </summary>
        Task<UiLoginResult> LoginAsync(UserLoginInfo login, string tenancyName, string userName, bool shouldLockout);
    }
}
