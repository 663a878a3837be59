/*
 * Extends the ASP.NET Core Identity user manager so that users are looked up, searched, given
 * roles and given claims within a numbered partition, with password and lockout rules read per
 * partition. Lookups normalize their key and hand off to the multi-tenant store, which is the same
 * object the base class holds as Store; when personal-data protection is on, a lookup that finds
 * nothing is retried once per lookup key. Password change and reset first reject passwords found
 * in the user's recent history, then run the base logic, and a failure is counted by
 * AccessFailedAsync. Partition settings override the IdentityOptions lockout defaults when
 * present.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Security.Claims;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Identity;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using UiPath.IdentityServer.Application.ExtensionMethods;
using UiPath.IdentityServer.Application.Services;
using UiPath.IdentityServer.Application.Services.Interfaces;
using UiPath.IdentityServer.Infrastructure.Data.Entities;
using UiPath.IdentityServer.Resources.Server;
using IdentityServer4.Extensions;

namespace UiPath.IdentityServer.MultiTenant.Identity
{
    public class MultiTenantUserManager : UserManager<ApplicationUser>
    {
        /// <summary>
        /// Used only in FindUser, to resolve the lookup protector and key ring, which may be
        /// absent.
        /// </summary>
        private readonly IServiceProvider _services;
        /// <summary>
        /// The store with the partition-aware methods; it is the same instance given to the base
        /// constructor, so calls on it and on Store reach one store.
        /// </summary>
        private readonly IMultiTenantUserStore _store;
        private readonly ISettingService _settingService;

        public MultiTenantUserManager(
            IMultiTenantUserStore store,
            IOptions<IdentityOptions> optionsAccessor,
            IPasswordHasher<ApplicationUser> passwordHasher,
            IEnumerable<IUserValidator<ApplicationUser>> userValidators,
            IEnumerable<IPasswordValidator<ApplicationUser>> passwordValidators,
            ILookupNormalizer keyNormalizer,
            IdentityErrorDescriber errors,
            IServiceProvider services,
            ILogger<UserManager<ApplicationUser>> logger, ISettingService settingService)
            : base(store, optionsAccessor, passwordHasher, userValidators, passwordValidators,
                keyNormalizer, errors, services, logger)
        {
            _services = services;
            _store = store;
            _settingService = settingService;
        }

        /// <summary>
        /// Every store call in this class passes this token, so cancellation comes from
        /// CancellationTokenProvider.Current rather than from the base class's default token.
        /// </summary>
        protected override System.Threading.CancellationToken CancellationToken => CancellationTokenProvider.Current;

        public virtual async Task<ApplicationUser> FindByEmailAndPartitionAsync(string email, int partitionId)
        {
            return await FindUser(email, _store.FindByEmailAndPartitionAsync, partitionId);
        }

        /// <summary>
        /// When validatePassword is true the base UpdatePasswordHash runs the password validators
        /// before hashing; false stores the hash without them. If hashing fails, the user is not
        /// created.
        /// </summary>
        public virtual async Task<IdentityResult> CreateAsync(ApplicationUser user, string password, bool validatePassword)
        {
            ThrowIfDisposed();
            if (user == null)
            {
                throw new ArgumentNullException(nameof(user));
            }
            if (password == null)
            {
                throw new ArgumentNullException(nameof(password));
            }

            var result = await UpdatePasswordHash(user, password, validatePassword);
            if (!result.Succeeded)
            {
                return result;
            }

            // The base CreateAsync runs the user validators and writes the user with the hash
            // already set.
            return await CreateAsync(user);
        }

        public virtual async Task<ApplicationUser> FindByNameAndPartitionAsync(string userName, int partition)
        {
            return await FindUser(userName, _store.FindByNameAndPartitionAsync, partition);
        }

        public virtual async Task<ApplicationUser> FindByNameOrEmailAndPartitionAsync(string userNameOrEmail, int partition)
        {
            return await FindUser(userNameOrEmail, _store.FindByNameOrEmailAndPartitionAsync, partition);
        }

        public async Task<IList<ApplicationUser>> GetUsersAsync(int skipNumber, int takeNumber, int partitionId)
        {
            // The store takes the partition first, so the arguments are reordered here.
            return await _store.GetUsersAsync(partitionId, skipNumber, takeNumber, CancellationToken);
        }

        public async Task<IList<ApplicationUser>> GetUsersAsync(string startsWith, int skipNumber, int takeNumber, int partitionId)
        {
            // The prefix goes to the term search, which normalizes it like a user name.
            return await FindUsersByTermAsync(startsWith, partitionId, skipNumber, takeNumber);
        }

        public virtual async Task<IdentityResult> ValidateUserPasswordAsync(ApplicationUser user, string password)
        {
           // Exposes the protected base check, which runs the configured password validators only
           // and does not compare against a stored hash.
           return await base.ValidatePasswordAsync(user, password);
        }

        public override async Task<IdentityResult> ChangePasswordAsync(ApplicationUser user, string currentPassword, string newPassword)
        {
            // change password to same for the user is unnecessary
            if (string.Equals(currentPassword, newPassword))
            {
                return GenerateChangePasswordSamePasswordErrorResult();
            }

            // An empty or blank setting turns the history check off. A value such as "3" checks
            // the three most recent hashes, and int.Parse throws if the text is not an integer.
            var passwordHistoryLimit = await _settingService.GetPartitionSpecificOrDefaultSettingAsync("Auth.Password.PreviousUseLimit", user.MasterPartitionId);
            if (!string.IsNullOrWhiteSpace(passwordHistoryLimit) && await MatchesPreviousPasswordAsync(user, newPassword, int.Parse(passwordHistoryLimit)))
            {
                Logger.LogInformation("The change password for user {UserName} cannot be performed because the new password matches the previous passwords,", user.UserName);
                return GeneratePreviousPasswordErrorResult(passwordHistoryLimit);
            }

            // The base method verifies currentPassword and runs the validators. Any failure there,
            // including a wrong current password, counts toward lockout.
            var result = await base.ChangePasswordAsync(user, currentPassword, newPassword);
            if (!result.Succeeded)
            {
                await AccessFailedAsync(user);
            }

            // The error codes are rewritten in place on the result object before it is returned.
            result.TranslateErrorCode();

            return result;
        }

        public override async Task<IdentityResult> ResetPasswordAsync(ApplicationUser user, string token, string newPassword)
        {
            // Same history rule as in ChangePasswordAsync, but with no same-password check,
            // because a reset does not supply the current password.
            var passwordHistoryLimit = await _settingService.GetPartitionSpecificOrDefaultSettingAsync("Auth.Password.PreviousUseLimit", user.MasterPartitionId);
            if (!string.IsNullOrWhiteSpace(passwordHistoryLimit) && await MatchesPreviousPasswordAsync(user, newPassword, int.Parse(passwordHistoryLimit)))
            {
                Logger.LogInformation("The reset password for user {UserName} cannot be performed because the new password matches the previous passwords,", user.UserName);
                return GeneratePreviousPasswordErrorResult(passwordHistoryLimit);
            }

            // A failed reset, such as an invalid token, also counts as a failed access.
            var result = await base.ResetPasswordAsync(user, token, newPassword);
            if (!result.Succeeded)
            {
                await AccessFailedAsync(user);
            }

            result.TranslateErrorCode();

            return result;
        }

        /// <summary>
        /// Replaces the base lockout logic so that the threshold and duration come from partition
        /// settings. The count is raised first and then compared, so with a maximum of 5 the fifth
        /// failure takes the count from 4 to 5 and locks the user.
        /// </summary>
        public override async Task<IdentityResult> AccessFailedAsync(ApplicationUser user)
        {
            ThrowIfDisposed();
            if (user == null)
            {
                throw new ArgumentNullException(nameof(user));
            }
            var store = GetUserLockoutStore();
            var accessFailedCount = await store.IncrementAccessFailedCountAsync(user, CancellationToken);
            var maxFailedAccessAttempts = await GetMaxFailedAccessAttemptsAsync(user);
            if (accessFailedCount < maxFailedAccessAttempts)
            {
                // Below the threshold only the new count is saved.
                return await UpdateUserAsync(user);
            }
            // With a setting of "300", the lockout end is now plus five minutes.
            var defaultLockoutTimeSpan = await GetDefaultLockoutTimeSpanAsync(user);     
            Logger.LogWarning(12, "User {userId} is locked out.", await GetUserIdAsync(user));
            await store.SetLockoutEndDateAsync(user, DateTimeOffset.UtcNow.Add(defaultLockoutTimeSpan), CancellationToken);
            // The counter goes back to zero once the lock is set, so after the lock expires the
            // user again has the full number of attempts.
            await store.ResetAccessFailedCountAsync(user, CancellationToken);
            return await UpdateUserAsync(user);
        }

        /// <summary>
        /// Any verification result other than Failed counts as a match, SuccessRehashNeeded
        /// included. The store returns at most passwordHistoryLimit hashes.
        /// </summary>
        private async Task<bool> MatchesPreviousPasswordAsync(ApplicationUser user, string password, int passwordHistoryLimit)
        {
            var previousPasswordHashes = await _store.GetUserPreviousPasswordHashesAsync(user, passwordHistoryLimit, CancellationToken);

            return previousPasswordHashes.Any(hashedPass => PasswordHasher.VerifyHashedPassword(user, hashedPass, password) != PasswordVerificationResult.Failed);
        }

        private async Task<TimeSpan> GetDefaultLockoutTimeSpanAsync(ApplicationUser user)
        {
            // The IdentityOptions value is the fallback when the partition has no usable setting.
            var defaultLockoutTimeSpan = Options.Lockout.DefaultLockoutTimeSpan;

            var defaultLockoutTimeSpanSetting = await _settingService.GetPartitionSpecificOrDefaultSettingAsync("Auth.UserLockOut.DefaultAccountLockoutSeconds", user.MasterPartitionId);

            if (!string.IsNullOrWhiteSpace(defaultLockoutTimeSpanSetting))
            {
                // The setting is in seconds; a non-integer value makes int.Parse throw instead of
                // falling back.
                defaultLockoutTimeSpan = TimeSpan.FromSeconds(int.Parse(defaultLockoutTimeSpanSetting));
            }

            return defaultLockoutTimeSpan;
        }

        private async Task<int> GetMaxFailedAccessAttemptsAsync(ApplicationUser user)
        {
            // As with the lockout duration, a non-blank partition setting replaces the options
            // value and must parse as an integer.
            var maxFailedAccessAttempts = Options.Lockout.MaxFailedAccessAttempts;

            var maxFailedAccessAttemptsSetting = await _settingService.GetPartitionSpecificOrDefaultSettingAsync("Auth.UserLockOut.MaxFailedAccessAttemptsBeforeLockout", user.MasterPartitionId);

            if (!string.IsNullOrWhiteSpace(maxFailedAccessAttemptsSetting))
            {
                maxFailedAccessAttempts = int.Parse(maxFailedAccessAttemptsSetting);
            }

            return maxFailedAccessAttempts;
        }

        /// <summary>
        /// A null partitionId is passed through to the store as is. The store returns all matching
        /// users, since one external login can belong to users in several partitions.
        /// </summary>
        public virtual async Task<ApplicationUser[]> FindUsersByLoginAsync(string loginProvider, string providerKey, int? partitionId, bool onlyActivePartitions = true)
        {
            ThrowIfDisposed();
            return await _store.FindUsersByLoginAsync(loginProvider, providerKey, partitionId, onlyActivePartitions, CancellationToken);
        }

        public virtual async Task<ApplicationUser[]> FindUsersByUsernameAsync(string userName, bool onlyActivePartitions = true)
        {
            ThrowIfDisposed();
            // Email and user name use different normalizers, so each search normalizes its input
            // the same way the stored value was normalized.
            var normalizeBoth = NormalizeName(userName);
            return await _store.FindUsersByUsernameAsync(normalizeBoth, onlyActivePartitions, CancellationToken);
        }

        public virtual async Task<ApplicationUser[]> FindUsersByEmailAsync(string userEmail, bool onlyActivePartitions = true)
        {
            ThrowIfDisposed();
            var normalizeBoth = NormalizeEmail(userEmail);
            return await _store.FindUsersByEmailAsync(normalizeBoth, onlyActivePartitions, CancellationToken);
        }

        public virtual async Task<IList<ApplicationUser>> FindUsersByTermAsync([NotNull] string searchTerm, int partitionId, int skipNumber, int takeNumber)
        {
            ThrowIfDisposed();
            // The term is normalized as a user name. The prefix search in GetUsersAsync also
            // reaches the store this way.
            var normalizedSearchTerm = NormalizeName(searchTerm);
            return await _store.FindUsersByTermAsync(normalizedSearchTerm, partitionId, skipNumber, takeNumber, CancellationToken);
        }

        public override async Task<IdentityResult> AddLoginAsync(ApplicationUser user, UserLoginInfo login)
        {
            ThrowIfDisposed();
            if (login == null)
            {
                throw new ArgumentNullException(nameof(login));
            }
            if (user == null)
            {
                throw new ArgumentNullException(nameof(user));
            }
            // The existing-login check is scoped to this user's Id, so a repeated call for the
            // same provider and key returns success without writing a duplicate row.
            var existingLogin = await _store.FindByLoginAsync(login.LoginProvider, login.ProviderKey, user.Id, CancellationToken);
            if (existingLogin != null)
            {
                return IdentityResult.Success;
            }
            await GetLoginStore().AddLoginAsync(user, login, CancellationToken);
            // The base UpdateUserAsync runs the user validators and saves the user after the login
            // is added.
            return await UpdateUserAsync(user);
        }

        public virtual async Task<bool> IsChangePasswordAllowedAsync(ApplicationUser user)
        {
            // Unlike the other settings, this one is read with GetAsync and not the
            // partition-or-default read. A missing setting and an unparseable value both allow the
            // change, so only a value that parses as false, in any letter case, blocks it.
            var isChangePasswordAllowedSetting = await _settingService.GetAsync("Auth.AllowChangePassword", user.MasterPartitionId);

            if (isChangePasswordAllowedSetting == null)
            {
                Logger.LogInformation("Setting: {setting} is missing in partition: {partitionId}", "Auth.AllowChangePassword", user.MasterPartitionId);
                return true;
            }

            if (!bool.TryParse(isChangePasswordAllowedSetting.Value, out bool isChangePasswordAllowed))
            {
                Logger.LogError("Setting: {setting}`s value: {value} is invalid", "Auth.AllowChangePassword", isChangePasswordAllowedSetting.Value);
                return true;
            }

            if (isChangePasswordAllowed)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Role membership is per partition. A user already in the normalized role for that
        /// partition gets a failed result and no second row.
        /// </summary>
        public virtual async Task<IdentityResult> AddToRoleAsync(ApplicationUser user, string role, int partitionId)
        {
            ThrowIfDisposed();
            if (user == null)
            {
                throw new ArgumentNullException(nameof(user));
            }
            var normalizedRole = NormalizeName(role);
            if (await _store.IsInRoleAsync(user, partitionId, NormalizeName(role), CancellationToken))
            {
                return UserAlreadyInRoleError(user, role, partitionId);
            }
            await _store.AddToRoleAsync(user, normalizedRole, partitionId, CancellationToken);
            return await UpdateUserAsync(user);
        }

        public virtual async Task<bool> IsInRoleAsync(ApplicationUser user, string role, int partitionId)
        {
            ThrowIfDisposed();
            if (user == null)
            {
                throw new ArgumentNullException(nameof(user));
            }
            return await _store.IsInRoleAsync(user, partitionId, NormalizeName(role), CancellationToken);
        }

        /// <summary>
        /// A null or empty claim list returns success without calling the store. Each claim becomes
        /// an IdentityUserClaim tied to the user's Id, and the store decides how to merge it with
        /// the existing claims.
        /// </summary>
        public virtual async Task<IdentityResult> UpsertUserClaimsAsync(ApplicationUser user, IList<Claim> claims)
        {
            ThrowIfDisposed();
            if (user == null)
            {
                throw new ArgumentNullException(nameof(user));
            }

            if (claims.IsNullOrEmpty())
            {
                return IdentityResult.Success;
            }

            var claimsToAdd = claims.Select(x =>
            {
                var result = new IdentityUserClaim<Guid>() { UserId = user.Id };
                result.InitializeFromClaim(x);
                return result;
            }).ToList(); 

            // No cancellation token is passed here, unlike the other store calls, and the user
            // record is not updated afterwards.
            await _store.UpsertUserClaimsAsync(user.Id, claimsToAdd);

            return IdentityResult.Success;
        }

        private IdentityResult UserAlreadyInRoleError(ApplicationUser user, string role, int partitionId)
        {
            Logger.LogWarning(5, "User {userId} is already in role {role} of parition {paritionId}.", user.Id, role, partitionId);
            return IdentityResult.Failed(ErrorDescriber.UserAlreadyInRole(role));
        }

        /// <summary>
        /// Store is the base class's copy of the store passed in, so this cast succeeds only if
        /// IMultiTenantUserStore also implements the login interface.
        /// </summary>
        private IUserLoginStore<ApplicationUser> GetLoginStore()
        {
            var cast = Store as IUserLoginStore<ApplicationUser>;
            if (cast == null)
            {
                throw new NotSupportedException(Resource.StoreNotIUserLoginStore);
            }
            return cast;
        }

        private IUserLockoutStore<ApplicationUser> GetUserLockoutStore()
        {
            var cast = Store as IUserLockoutStore<ApplicationUser>;
            if (cast == null)
            {
                throw new NotSupportedException(Resource.StoreNotIUserLockoutStore);
            }
            return cast;
        }

        /// <summary>
        /// Runs every partition lookup. A null, empty or blank key throws ArgumentNullException.
        /// The key goes through the name normalizer, whichever store method findUser points to.
        /// </summary>
        private async Task<ApplicationUser> FindUser(string userKey, Func<string, int, CancellationToken, Task<ApplicationUser>> findUser, int partitionId)
        {
            ThrowIfDisposed();
            if (string.IsNullOrWhiteSpace(userKey))
            {
                throw new ArgumentNullException(nameof(userKey));
            }
            userKey = NormalizeName(userKey);
            var result = await findUser(userKey, partitionId, CancellationToken);
            // With ProtectPersonalData on, stored keys may be protected with an older key. Each
            // key id in the ring is tried in turn, and the first user found is returned.
            if (result == null && Options.Stores.ProtectPersonalData)
            {
                var keyRing = _services.GetService<ILookupProtectorKeyRing>();
                var protector = _services.GetService<ILookupProtector>();
                // If either service is not registered, the fallback is skipped and the null result
                // from the plain lookup is returned.
                if (keyRing != null && protector != null)
                {
                    foreach (var key in keyRing.GetAllKeyIds())
                    {
                        var oldKey = protector.Protect(key, userKey);
                        result = await findUser(oldKey, partitionId, CancellationToken);
                        if (result != null)
                        {
                            return result;
                        }
                    }
                }
            }
            // Null here means nothing matched under the plain key or any protected form of it.
            return result;
        }

        /// <summary>
        /// The configured limit is passed into the error so the message can show how many earlier
        /// passwords are blocked.
        /// </summary>
        private IdentityResult GeneratePreviousPasswordErrorResult(string passwordHistoryLimit)
            => IdentityResult.Failed(UiIdentityErrors.CannotUsePreviousPassword(passwordHistoryLimit));

        private IdentityResult GenerateChangePasswordSamePasswordErrorResult()
            => IdentityResult.Failed(UiIdentityErrors.ChangePasswordSamePassword());
    }
}
