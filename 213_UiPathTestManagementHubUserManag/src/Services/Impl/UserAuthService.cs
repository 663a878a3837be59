using System.Security.Claims;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Common.Security;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.Platform.Abstractions.DTOs.Identity;
using UiPath.TestManagementHub.Platform.Abstractions.Services;
using UiPath.TestManagementHub.UserManagement.Abstractions.Commands;
using UiPath.TestManagementHub.UserManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.UserManagement.Abstractions.Events;
using UiPath.TestManagementHub.UserManagement.Domain;
using UiPath.TestManagementHub.UserManagement.Persistence;
using UiPath.TestManagementHub.WebApiCommon.Service;

namespace UiPath.TestManagementHub.UserManagement.Services.Impl;

/// <summary>
/// Signs users in and out. A principal from the identity provider is matched to its stored user
/// (by identity provider id, else by user name), which is created or brought up to date, and gets
/// a "tmh" identity with the user, tenant, session and role claims that the rest of the service reads.
/// </summary>
public sealed class UserAuthService : BaseEntityWithIdService<UserManagementDbContext, UserEntity, UserDto>, IUserAuthService
{
    private readonly IUserSessionService _userSessionService;
    private readonly IOAuthService _oAuthService;
    private readonly IIdentityService _identityService;
    private readonly ILicensingService _licensingService;
    private readonly PlatformConfiguration _platformConfig;
    private readonly UserConfiguration _userConfig;
    private readonly IntegrationTestUsersConfiguration _integrationTestUsers;

    protected override string ErrorMessageNotFound => ErrorCodes.NotFound_User;

    public UserAuthService(
        IDbContextProvider<UserManagementDbContext> dbContextProvider,
        IServiceUtilities<UserAuthService> serviceUtilities,
        IUserSessionService userSessionService,
        IOAuthService oAuthService,
        IIdentityService identityService,
        ILicensingService licensingService,
        IOptions<PlatformConfiguration> platformConfig,
        IOptions<UserConfiguration> userConfig,
        IOptions<IntegrationTestUsersConfiguration> integrationTestUsers)
        : base(dbContextProvider, serviceUtilities)
    {
        _userSessionService = userSessionService ?? throw new ArgumentNullException(nameof(userSessionService));
        _oAuthService = oAuthService ?? throw new ArgumentNullException(nameof(oAuthService));
        _identityService = identityService ?? throw new ArgumentNullException(nameof(identityService));
        _licensingService = licensingService ?? throw new ArgumentNullException(nameof(licensingService));
        _platformConfig = platformConfig?.Value ?? throw new ArgumentNullException(nameof(platformConfig));
        _userConfig = userConfig?.Value ?? new UserConfiguration();
        _integrationTestUsers = integrationTestUsers?.Value ?? new IntegrationTestUsersConfiguration();
    }

    public Task<UserDto> GetUserByIdAsync(Guid userId) => GetEntityAsDtoByIdAsync(userId);

    /// <summary>
    /// A token for one of the configured integration test users, through the identity provider's
    /// password grant; an unknown user or a refused grant is unauthorized.
    /// </summary>
    public async Task<AccessTokenResponseDto> AuthenticateAsync(string username)
    {
        var user = _integrationTestUsers.Users?.FirstOrDefault(u => string.Equals(u.UserName, username, StringComparison.OrdinalIgnoreCase));
        if (user is null)
        {
            throw new CustomUnauthorizedException(ApplicationErrorCode.User, $"User [{username}] cannot sign in with a password");
        }

        var token = await _oAuthService.AuthenticateWithPasswordGrantAsync(new PasswordGrantRequest
        {
            UserName = user.UserName,
            Password = user.Password
        }, CancellationToken);

        return token ?? throw new CustomUnauthorizedException(ApplicationErrorCode.User, $"User [{username}] was not authenticated");
    }

    /// <summary>
    /// False for an unknown user.
    /// </summary>
    public async Task<bool> IsUserActiveAsync(Guid id) => (await FindEntityByIdAsync(id, throwNotFound: false))?.IsActive == true;

    public async Task AuthenticateUserPrincipalAsync(ClaimsPrincipal principal, CreateUserSession cmd = null, string sessionState = null)
    {
        ArgumentNullException.ThrowIfNull(principal);

        var principalData = new UserPrincipalData(principal);
        if (!Guid.TryParse(principalData.UserKey, out var identityProviderId))
        {
            throw new CustomUnauthorizedException(ApplicationErrorCode.User, $"Claim [{ClaimTypes.NameIdentifier}] is missing");
        }

        var tenantKey = _operationContextAccessor.OperationContext.TenantKey
                        ?? throw new CustomUnauthorizedException(ApplicationErrorCode.User, "The tenant of the sign-in is not known");

        var user = await GetQueryable().FirstOrDefaultAsync(u => u.IdentityProviderId == identityProviderId, CancellationToken)
                   ?? await GetQueryable().FirstOrDefaultAsync(u => (u.IdentityProviderId == null || u.IdentityProviderId == Guid.Empty) && u.UserName == principalData.UserName, CancellationToken);

        UserDto userDto;
        if (user is null)
        {
            var isInitialAdmin = string.Equals(principalData.UserName, _userConfig.InitialAdminUsername, StringComparison.OrdinalIgnoreCase);
            userDto = await CreateUserFromIdentityProviderAsync(new CreateUser
            {
                CorrelationId = _operationContextAccessor.OperationContext.CorrelationId,
                IdentityProviderId = identityProviderId,
                UserName = principalData.UserName,
                FirstName = principalData.GivenName,
                LastName = principalData.Surname,
                Email = principalData.Email,
                Source = principalData.Issuer,
                // In the cloud, access is managed from the portal; otherwise an administrator
                // activates new users, except the initial administrator.
                IsActive = _platformConfig.CloudEnabled || isInitialAdmin,
                IsAdmin = isInitialAdmin
            });
        }
        else
        {
            userDto = MapToDto(user);
            if (principalData.HasChanged(userDto, identityProviderId, userDto.IsAdmin))
            {
                var entity = await UpdateEntityAsync(new UpdateUserInformation
                {
                    CorrelationId = _operationContextAccessor.OperationContext.CorrelationId,
                    IdentityProviderId = identityProviderId,
                    UserName = user.UserName,
                    FirstName = principalData.GivenName,
                    LastName = principalData.Surname,
                    Email = principalData.Email,
                    IsAdmin = userDto.IsAdmin,
                    IsActive = user.IsActive,
                    ObjectType = user.ObjectType
                }, user.Id);
                userDto = MapToDto(entity);
            }
        }

        var identity = new ClaimsIdentity(TMHClaims.ClaimIdentityTmh);
        identity.AddClaim(new Claim(TMHClaims.ClaimTmhNameIdentifier, userDto.Id.ToString()));
        identity.AddClaim(new Claim(TMHClaims.ClaimTmhTenant, tenantKey.ToString()));

        if (cmd is not null)
        {
            cmd.UserId = userDto.Id;
            var sessionId = await _userSessionService.CreateOrUpdateSession(cmd);
            identity.AddClaim(new Claim(TMHClaims.ClaimTmhSessionId, sessionId.ToString()));
        }

        if (!string.IsNullOrWhiteSpace(sessionState))
        {
            identity.AddClaim(new Claim(TMHClaims.ClaimTmhSessionState, sessionState));
        }

        // Only an active user gets roles: the cookie check turns a role-less cookie of a user who
        // has been activated since into a new sign-in.
        if (userDto.IsActive)
        {
            identity.AddClaim(new Claim(ClaimTypes.Role, TMHRoles.RoleUser));
            if (userDto.IsAdmin)
            {
                identity.AddClaim(new Claim(ClaimTypes.Role, TMHRoles.RoleAdmin));
            }
        }

        principal.AddIdentity(identity);
    }

    /// <summary>
    /// Ends the licensed session and deletes the stored session of the caller, then the cookie.
    /// </summary>
    public async Task SignOutLocalAsync(HttpContext context)
    {
        var sessionId = _operationContextAccessor.OperationContext.UserContext?.UserSessionId;
        if (sessionId is Guid id && id != Guid.Empty && await _userSessionService.GetById(id, throwNotFound: false) is not null)
        {
            await _licensingService.EndUserSessionAsync(id);
            await _userSessionService.DeleteById(id);
        }

        await context.SignOutAsync(TMHAuthSchemes.Cookie);
    }

    /// <summary>
    /// Signs out of the cookie and of the identity provider, whose sign-out redirect ends the
    /// stored session.
    /// </summary>
    public async Task SignOutFromIdentityAsync(HttpContext context)
    {
        await context.SignOutAsync(TMHAuthSchemes.Cookie);
        await context.SignOutAsync(TMHAuthSchemes.DefaultChallengeScheme);
    }

    /// <summary>
    /// The stored user with this identity provider id, which is created when there is none yet.
    /// </summary>
    public async Task<UserDto> CreateUserFromIdentityProviderAsync(CreateUser createUser)
    {
        var existing = await GetUserByIdentityProviderIdAsync(createUser.IdentityProviderId);
        if (existing is not null)
        {
            return existing;
        }

        return MapToDto(await CreateEntityAsync(createUser));
    }

    protected override Task OnAfterCreate(UserEntity entity, ICommand command) => PublishFromAsync<UserCreated>(entity);

    /// <summary>
    /// Null when no user has this identity provider id.
    /// </summary>
    public async Task<UserDto> GetUserByIdentityProviderIdAsync(Guid identityProviderId)
    {
        var user = await GetQueryable().FirstOrDefaultAsync(u => u.IdentityProviderId == identityProviderId, CancellationToken);
        return user is null ? null : MapToDto(user);
    }

    /// <summary>
    /// On the platform, the user is an administrator when the identity provider has them in the
    /// account's administrators; the stored flag and the admin role claim follow it. Elsewhere the
    /// flag is kept as the administrators set it.
    /// </summary>
    public async Task InferAdminRoleAndUpdateUserAsync(ClaimsPrincipal principal)
    {
        var accountKey = _operationContextAccessor.OperationContext.AccountKey;
        if (principal is null || accountKey is null || !_platformConfig.IsPlatformIntegrationEnabled()
            || !Guid.TryParse(principal.FindFirstValue(TMHClaims.ClaimTmhNameIdentifier), out var userId)
            || !Guid.TryParse(new UserPrincipalData(principal).UserKey, out var identityProviderId))
        {
            return;
        }

        var isAdmin = await _identityService.IsInAdminstratorsAsync(accountKey.Value, identityProviderId);

        using var uow = CreateTransactionUow();
        var user = await FindEntityByIdAsync(userId);
        if (user.IsAdmin != isAdmin)
        {
            _logger.LogInformation("User {UserId} is {Role} administrator now", userId, isAdmin ? "an" : "no");
            user.IsAdmin = isAdmin;
        }
        await uow.CompleteAsync(CancellationToken);

        var identity = principal.Identities.FirstOrDefault(i => i.AuthenticationType == TMHClaims.ClaimIdentityTmh);
        if (identity is null)
        {
            return;
        }

        foreach (var adminRole in identity.FindAll(c => c.Type == ClaimTypes.Role && c.Value == TMHRoles.RoleAdmin).ToList())
        {
            identity.RemoveClaim(adminRole);
        }

        if (isAdmin && user.IsActive)
        {
            identity.AddClaim(new Claim(ClaimTypes.Role, TMHRoles.RoleAdmin));
        }
    }
}
