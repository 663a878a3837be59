/*
 * Validates resource owner password grants for a tenant named in the acr_values parameter.
 * ValidateAsync resolves a tenant global id from the "tenant" acr value and loads that tenant. It
 * then finds the user by name or email inside the tenant's partition and confirms that basic
 * authentication is allowed for them. Last, it checks the password with lockout counting enabled.
 * Each rejection logs, raises a login failure event and returns with the InvalidGrant result set
 * at the start; only a successful password check replaces that result.
 */
using System;
using System.Threading.Tasks;
using IdentityServer4.Events;
using IdentityServer4.Models;
using IdentityServer4.Services;
using IdentityServer4.Validation;
using UiPath.IdentityServer.Application.Services.Interfaces;
using UiPath.IdentityServer.Infrastructure.Data.Entities;
using UiPath.IdentityServer.MultiTenant.Identity;
using Microsoft.Extensions.Logging;

namespace UiPath.IdentityServer.MultiTenant
{
    public class ResourceOwnerPasswordValidator : IResourceOwnerPasswordValidator
    {
        private readonly MultiTenantUserManager _userManager;
        private readonly ILogger<ResourceOwnerPasswordValidator> _logger;
        private readonly IEventService _eventsService;
        private readonly MultiTenantSignInManager _signInManager;
        private readonly ITenantService _tenantService;
        private readonly IUrlSplitterService _acrSplitterService;
        private readonly IUserService _userService;
        private readonly IPartitionService _partitionService;

        public ResourceOwnerPasswordValidator(
            MultiTenantUserManager userManager,
            ILogger<ResourceOwnerPasswordValidator> logger,
            IEventService eventsServie,
            MultiTenantSignInManager signInManager,
            ITenantService tenantService,
            IUrlSplitterService acrSplitterService,
            IUserService userService,
            IPartitionService partitionService)
        {
            _logger = logger;
            _userManager = userManager;
            _eventsService = eventsServie;
            _signInManager = signInManager;
            _tenantService = tenantService;
            _acrSplitterService = acrSplitterService;
            _userService = userService;
            _partitionService = partitionService;
        }

        public async Task ValidateAsync(ResourceOwnerPasswordValidationContext context)
        {
            // Set before any check, so every early return below leaves the request rejected as an
            // invalid grant.
            context.Result = new GrantValidationResult(TokenRequestErrors.InvalidGrant);

            var parsedAcrValues = _acrSplitterService.GetAcrValues(context.Request.Raw["acr_values"]);
            // Null here means the "tenant" value is missing or neither "host" nor a GUID.
            var tenantGlobalId = await GetTenantGlobalId(parsedAcrValues);

            if (tenantGlobalId == null)
            {
                _logger.LogInformation(
                    "No tenant provided for user: {username}",
                    context.UserName);
                await _eventsService.RaiseAsync(new UserLoginFailureEvent(context.UserName, "invalid tenant",false));
                return;
            }

            var tenant = await _tenantService.GetAsync(tenantGlobalId.Value);
            if (tenant == null)
            {
                _logger.LogInformation(
                    "No tenant found matching name: {tenantName}",
                    tenantGlobalId);
                await _eventsService.RaiseAsync(new UserLoginFailureEvent(context.UserName, "invalid tenant",false));
                return;
            }

            // The search is limited to the tenant's partition, so the same user name in another
            // partition is not matched.
            var user = await _userManager.FindByNameOrEmailAndPartitionAsync(context.UserName, tenant.PartitionId);
            if (user == null)
            {
                _logger.LogInformation(
                    "No user found matching username: {username}",
                    context.UserName);
                await _eventsService.RaiseAsync(new UserLoginFailureEvent(context.UserName, "invalid username",false));
                return;
            }

            // A user who exists but has basic authentication disabled is refused before the
            // password is checked, so no failed attempt is counted.
            var canUserLoginWithBasicAuthentication = await _userService.CanUserLoginWithBasicAuthenticationAsync(user);
            if (!canUserLoginWithBasicAuthentication)
            {
                _logger.LogInformation(
                    "The basic authentication for user {username} has been disabled",
                    context.UserName);
                // Unlike the other failure events, this one leaves the interactive flag at its
                // default value.
                await _eventsService.RaiseAsync(
                    new UserLoginFailureEvent(context.UserName, "User basic authentication is disabled"));
                return;
            }

            // Passing true for lockoutOnFailure makes each wrong password count toward lockout,
            // and a locked-out account fails even with the right password.
            var result = await _signInManager.CheckPasswordSignInAsync(user, context.Password, true);
            if (result.Succeeded)
            {
                _logger.LogInformation(
                    "Credentials validated for username: {username}",
                    context.UserName);
                await _eventsService.RaiseAsync(
                    new UserLoginSuccessEvent(context.UserName, user.Id.ToString(), context.UserName, false));
                // The subject is the user id as a string and "pwd" is the authentication method
                // recorded in the token.
                context.Result = new GrantValidationResult(user.Id.ToString(), "pwd");
            }
            else if (result.IsLockedOut)
            {
                _logger.LogInformation(
                    "Authentication failed for username: {username}, reason: locked out",
                    context.UserName);
                await _eventsService.RaiseAsync(new UserLoginFailureEvent(context.UserName, "locked out", false));
            }
            else if (result.IsNotAllowed)
            {
                _logger.LogInformation(
                    "Authentication failed for username: {username}, reason: not allowed",
                    context.UserName);
                await _eventsService.RaiseAsync(new UserLoginFailureEvent(context.UserName, "not allowed", false));
            }
            else
            {
                _logger.LogInformation(
                    "Authentication failed for username: {username}, reason: invalid credentials",
                    context.UserName);
                await _eventsService.RaiseAsync(
                    new UserLoginFailureEvent(context.UserName, "invalid credentials", false));
            }
        }

        /// <summary>
        /// Maps the "tenant" acr value to a global id. The value "host", in any letter case, gives
        /// the host partition's global id. A parseable GUID is returned as is, and anything else,
        /// or no "tenant" key, gives null. Example: "HOST" gives the host id, while "acme" gives
        /// null.
        /// </summary>
        private async Task<Guid?> GetTenantGlobalId(System.Collections.Generic.IDictionary<string, string> acr_values)
        {
            if (!acr_values.TryGetValue("tenant", out var tenantGlobalId))
            {
                return null;
            }

            // Uppercasing both sides makes "host", "Host" and "HOST" equal.
            if (tenantGlobalId.ToUpperInvariant() == "host".ToUpperInvariant())
            {
                var host = await _partitionService.GetHostPartitionAsync();
                return host.GlobalId;
            }
            
            // Guid.TryParse accepts the standard GUID formats, such as hyphenated, braced or 32
            // plain hex digits.
            return Guid.TryParse(tenantGlobalId, out Guid globalId) ? globalId : (Guid?) null;
        }
    }
}
