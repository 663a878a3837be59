/*
 * Signs users in by password or external login, adding multi-tenant checks around the base sign-in
 * manager. Both paths reject inactive users and users whose master partition is missing or not
 * active. They then rotate the security stamp before issuing the cookie, so cookies issued earlier
 * fail their next stamp check. Partition settings read through the setting service decide lockout,
 * the first-login password change and password expiry. Results are wrapped in UiSignInResult so
 * that an identity error can travel with them.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Identity;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using UiPath.IdentityServer.Application.ExtensionMethods;
using UiPath.IdentityServer.Application.Services.Interfaces;
using UiPath.IdentityServer.Application.Settings;
using UiPath.IdentityServer.Infrastructure.Data.Entities;
using UiPath.IdentityServer.MultiTenant.Models;

namespace UiPath.IdentityServer.MultiTenant.Identity
{
    public class MultiTenantSignInManager : SignInManager<ApplicationUser>
    {
        private readonly ISettingService _settingService;
        private readonly IPartitionService _partitionService;
        /// <summary>
        /// This is the same instance passed to the base constructor, kept with its derived type.
        /// </summary>
        private readonly MultiTenantUserManager _userManager;

        public MultiTenantSignInManager(
            MultiTenantUserManager userManager,
            IHttpContextAccessor contextAccessor,
            IUserClaimsPrincipalFactory<ApplicationUser> claimsFactory,
            IOptions<IdentityOptions> optionsAccessor,
            ILogger<MultiTenantSignInManager> logger,
            IAuthenticationSchemeProvider schemes,
            ISettingService settingService,
            IPartitionService partitionService,
            IUserConfirmation<ApplicationUser> confirmation)
            : base(userManager, contextAccessor, claimsFactory, optionsAccessor, logger, schemes, confirmation)
        {
            _settingService = settingService;
            _userManager = userManager;
            _partitionService = partitionService;
        }

        public async Task<UiSignInResult> PasswordSignInAsync(ApplicationUser user, string password, bool isPersistent)
        {
            if (!user.IsActive)
            {
                Logger.LogInformation("Login failed. The user {username} is not active", user.UserName);
                // Inactive users and invalid partitions get the same invalid-credentials error as
                // a wrong password, so the response does not show which check failed.
                return SignInResult.Failed.ToUiSignInResult(UiIdentityErrors.InvalidCredentials());
            }

            var partitionId = user.MasterPartitionId;
            var invalidPartition = await IsInvalidPartitionAsync(partitionId);
            if (invalidPartition)
            {
                Logger.LogInformation("Login failed for user {username}. The user tenant/partition with id {partitionId} is not active", user.UserName, user.MasterPartitionId);
                return SignInResult.Failed.ToUiSignInResult(UiIdentityErrors.InvalidCredentials());
            }

            // valid user
            var lockoutFlag = await IsUserLockOutEnabledAsync(partitionId);

            // With lockoutFlag true, a failed password counts toward lockout and a locked-out
            // account fails here.
            var result = await CheckPasswordSignInAsync(user, password, lockoutFlag);
            if (!result.Succeeded)
            {
                Logger.LogInformation("Login failed for user {username} because {reason}", user.UserName, result.ToString());
                return result.ToUiSignInResult(UiIdentityErrors.InvalidCredentials());
            }

            // Rotating the stamp before signing in makes the new cookie carry the current stamp,
            // while older cookies stop matching.
            await _userManager.UpdateSecurityStampAsync(user);

            // SignInOrTwoFactorAsync either issues the cookie or starts two-factor, and the last
            // login time is saved in both cases.
            result = await SignInOrTwoFactorAsync(user, isPersistent);
            user.LastLoginTime = DateTime.UtcNow;
            await _userManager.UpdateAsync(user);

            // These checks run after sign-in, so a caller receiving the first-login or expiry
            // error has already been signed in. The first-login check takes precedence over
            // expiry.
            if (await ShouldChangePasswordAfterFirstLoginAsync(user, partitionId))
            {
                return SignInResult.Failed.ToUiSignInResult(UiIdentityErrors.FirstLoginChangePassword());
            }

            if (await HasPasswordExpiredAsync(user, partitionId))
            {
                return SignInResult.Failed.ToUiSignInResult(UiIdentityErrors.PasswordHasExpired());
            }

            return result.ToUiSignInResult();
        }

        public async Task<bool> IsUserLockOutEnabledAsync(int partitionId)
        {
            var lockoutFlag = await _settingService.GetPartitionSpecificOrDefaultSettingAsync("Auth.UserLockOut.IsEnabled", partitionId);
            // Missing or blank text gives false. Text other than true or false, in any letter
            // case, makes bool.Parse throw; for example, True gives true.
            return !string.IsNullOrWhiteSpace(lockoutFlag) && bool.Parse(lockoutFlag);
        }

        public virtual async Task<UiSignInResult> ExternalLoginSignInAsync(string loginProvider, ApplicationUser user, bool isPersistent, IList<System.Security.Claims.Claim> additionalClaims)
        {
            if (user == null)
            {
                Logger.LogWarning("No user provided with loginProvider = {loginProvider}", loginProvider);
                return SignInResult.Failed.ToUiSignInResult();
            }

            if (!user.IsActive)
            {
                Logger.LogWarning("The user {userName} is not active", user.UserName);
                return SignInResult.Failed.ToUiSignInResult(UiIdentityErrors.InactiveUser());
            }

            var invalidPartition = await IsInvalidPartitionAsync(user.MasterPartitionId);
            if (invalidPartition)
            {
                Logger.LogWarning("Login failed for user {username}. The user tenant/partition with id {partitionId} is not active", user.UserName, user.MasterPartitionId);
                return SignInResult.Failed.ToUiSignInResult(UiIdentityErrors.InvalidTenant());
            }

            // PreSignInCheck is the base check for account confirmation and lockout. A non-null
            // result from it is returned as the failure.
            var error = await PreSignInCheck(user);
            if(error != null)
            {
                return error.ToUiSignInResult();
            }

            // A null list is replaced with a new one; otherwise the caller's own list gains the
            // authentication-method claim.
            additionalClaims = additionalClaims ?? new List<System.Security.Claims.Claim>();
            additionalClaims.Add(new System.Security.Claims.Claim(System.Security.Claims.ClaimTypes.AuthenticationMethod, loginProvider));
            var properties = new AuthenticationProperties { IsPersistent = isPersistent };

            await UserManager.UpdateSecurityStampAsync(user);
            // The stamp is updated before SignInWithClaimsAsync so the issued cookie carries the
            // current stamp.
            await SignInWithClaimsAsync(user, properties, additionalClaims);
            user.LastLoginTime = DateTime.UtcNow;
            return SignInResult.Success.ToUiSignInResult();
        }

        private async Task<bool> HasPasswordExpiredAsync(ApplicationUser user, int partitionId)
        {
            // Without a recorded change time, the password never counts as expired.
            if (!user.LastPasswordChangeTime.HasValue)
            {
                Logger.LogInformation("User: {username} does not have a valid last password change time", user.UserName);
                return false;
            }

            var defaultExpirationDaysAsString = await _settingService.GetPartitionSpecificOrDefaultSettingAsync("Auth.Password.DefaultExpirationDays", partitionId);
            if (string.IsNullOrWhiteSpace(defaultExpirationDaysAsString))
            {
                Logger.LogInformation("Setting: {setting} is missing in partition: {partitionId}", "Auth.Password.DefaultExpirationDays", partitionId);
                return false;
            }

            if (!int.TryParse(defaultExpirationDaysAsString, out var defaultExpirationDays))
            {
                Logger.LogError("Setting: {setting}`s value: {value} is invalid", "Auth.Password.DefaultExpirationDays", defaultExpirationDaysAsString);
                return false;
            }

            // Zero or negative days disable expiry. Example: a password changed 100 days ago with
            // a setting of 90 has expired, because the change time plus 90 days is ten days in the
            // past.
            if (defaultExpirationDays <= 0)
            {
                return false;
            }

            return user.LastPasswordChangeTime.Value.AddDays(defaultExpirationDays) < DateTime.UtcNow;
        }

        private async Task<bool> ShouldChangePasswordAfterFirstLoginAsync(ApplicationUser user, int partitionId)
        {
            if (!user.IsFirstLogin)
            {
                return false;
            }

            // The setting text is parsed as a bool; missing or unparsable text means no change is
            // required.
            var defaultExpirationDaysAsString = await _settingService.GetPartitionSpecificOrDefaultSettingAsync("Auth.Password.ShouldChangePasswordAfterFirstLogin", partitionId);
            if (string.IsNullOrWhiteSpace(defaultExpirationDaysAsString))
            {
                Logger.LogInformation("Setting: {setting} is missing in partition: {partitionId}", "Auth.Password.ShouldChangePasswordAfterFirstLogin", partitionId);
                return false;
            }

            if (!bool.TryParse(defaultExpirationDaysAsString, out var result))
            {
                Logger.LogError("Setting: {setting}`s value: {value} is invalid", "Auth.Password.ShouldChangePasswordAfterFirstLogin", defaultExpirationDaysAsString);
                return false;
            }

            return result;
        }

        private async Task<bool> IsInvalidPartitionAsync(int masterPartitionId)
        {
            var masterPartition = await _partitionService.GetAsync(masterPartitionId);

            // A missing partition counts as invalid, the same as a partition that is not active.
            return masterPartition == null || masterPartition.Status != PartitionStatus.Active;
        }
    }
}
