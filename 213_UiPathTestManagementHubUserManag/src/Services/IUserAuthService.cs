/*
 * Declares the user authentication contract on top of the query contract it extends. It covers
 * turning a username into an access token, signing a claims principal in, signing out locally or
 * from the identity provider, and creating or finding users keyed by an identity-provider
 * identifier.
 */
using System;
using Microsoft.AspNetCore.Http;
using System.Security.Claims;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Platform.Abstractions.DTOs.Identity;
using UiPath.TestManagementHub.UserManagement.Abstractions.Commands;
using UiPath.TestManagementHub.UserManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.UserManagement.Abstractions.Services;

namespace UiPath.TestManagementHub.UserManagement.Services;

public interface IUserAuthService : IUserAuthQueryService
{
    Task<AccessTokenResponseDto> AuthenticateAsync(string username);
    Task<bool> IsUserActiveAsync(Guid id);
    /// <summary>
    /// The session command and session state both default to null, so a principal can be signed in
    /// without supplying either.
    /// </summary>
    Task AuthenticateUserPrincipalAsync(
        ClaimsPrincipal principal, 
        CreateUserSession cmd = null,
        string sessionState = null);
    /// <summary>
    /// Local sign-out and identity-provider sign-out are separate operations, and each works from
    /// the current HTTP context.
    /// </summary>
    Task SignOutLocalAsync(HttpContext context);
    Task SignOutFromIdentityAsync(HttpContext context);
        
    Task<UserDto> CreateUserFromIdentityProviderAsync(CreateUser createUser);
    Task<UserDto> GetUserByIdentityProviderIdAsync(Guid identityProviderId);
    Task InferAdminRoleAndUpdateUserAsync(ClaimsPrincipal principal);
}
