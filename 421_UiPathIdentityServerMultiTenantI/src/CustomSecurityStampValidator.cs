/*
 * Re-checks authentication cookies on an interval and keeps them only when the security stamp
 * still matches, the user is active and the user's master partition is active. ShouldValidate
 * decides whether the interval has passed. ValidateAsync then verifies the stamp through the base
 * class and looks the partition up through the partition service. It either refreshes the cookie
 * or rejects it and signs the user out.
 */
using System;
using System.Security.Claims;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Identity;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using UiPath.IdentityServer.Application.Services.Interfaces;
using UiPath.IdentityServer.Infrastructure.Data.Entities;

namespace UiPath.IdentityServer.MultiTenant.Identity
{
    public class CustomSecurityStampValidator : SecurityStampValidator<ApplicationUser>, ISecurityStampValidator
    {
        private readonly IPartitionService _partitionService;

        public CustomSecurityStampValidator(IOptions<SecurityStampValidatorOptions> options, SignInManager<ApplicationUser> signInManager, ISystemClock clock, ILoggerFactory logger, IPartitionService partitionService)
       : base(options, signInManager, clock, logger)
        {
            _partitionService = partitionService;
        }

        public override async Task ValidateAsync(CookieValidatePrincipalContext context)
        {
            if (ShouldValidate(context))
            {
                var user = await VerifySecurityStamp(context.Principal);

                // master partition is active
                var isPartitionActive = user != null && user.IsActive && await IsPartitionValid(user);
                if (isPartitionActive)
                {
                    await SecurityStampVerified(user, context);
                }
                else
                {
                    await LogoutUser(context);
                }
            }
        }

        private async Task<bool> IsPartitionValid(ApplicationUser user)
        {
            var masterPartition = await _partitionService.GetAsync(user.MasterPartitionId);
            bool isPartitionActive = masterPartition != null && masterPartition.Status == Infrastructure.Data.Entities.PartitionStatus.Active;
            if (!isPartitionActive)
            {
                // masterPartition may be null here, in which case a null id is logged.
                Logger.LogDebug("Security stamp validation: partition with id {partitionId} is not active.", masterPartition?.Id);
            }

            return isPartitionActive;
        }

        private async Task LogoutUser(CookieValidatePrincipalContext context)
        {
            Logger.LogDebug(0, "Security stamp validation failed, rejecting cookie.");
            // RejectPrincipal drops the principal for the current request, and SignOutAsync
            // removes the cookie so later requests do not present it again.
            context.RejectPrincipal();
            await SignInManager.SignOutAsync();
        }

        public bool ShouldValidate(CookieValidatePrincipalContext context)
        {
            var currentUtc = DateTimeOffset.UtcNow;
            // The injected clock is used only when both the context options and the clock are
            // present; otherwise system UTC time is used.
            if (context.Options != null && Clock != null)
            {
                currentUtc = Clock.UtcNow;
            }
            var issuedUtc = context.Properties.IssuedUtc;
            var validate = true;
            // A cookie without an issued time is validated on every request. Otherwise, with a
            // 30-minute interval, a cookie issued 31 minutes ago is validated and one issued
            // exactly 30 minutes ago is not, because the comparison is strict.
            if (issuedUtc != null)
            {
                validate = currentUtc.Subtract(issuedUtc.Value) > Options.ValidationInterval;
            }

            return validate;
        }
    }
}
