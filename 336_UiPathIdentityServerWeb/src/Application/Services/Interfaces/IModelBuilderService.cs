using System.Security.Claims;
using System.Threading.Tasks;
using UiPath.IdentityServer.Web.Models;

namespace UiPath.IdentityServer.Web.Application.Services.Interfaces
{
    public interface IModelBuilderService
    {
        /// <summary>
        /// The return URL carries the authorization request the page is built for.
        /// </summary>
        Task<LoginModel> CreateLoginModelAsync(string returnUrl);

        /// <summary>
        /// Builds the logout page view model.
        /// </summary>
        /// <param name="logoutId">The logout context identifier.</param>
        /// <param name="user">The user.</param>
        /// <returns>The logout page view model.</returns>
        Task<LogoutModel> CreateLogoutModelAsync(string logoutId, ClaimsPrincipal user);

        /// <summary>
        /// Uses the same logout identifier that was given when the logout model was built.
        /// </summary>
        Task<LoggedOutModel> CreateLoggedOutModelAsync(string logoutId);
    }
}
