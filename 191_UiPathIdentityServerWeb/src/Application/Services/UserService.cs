/*
 * Manages the lifecycle of user accounts in a multi-partition identity store. It covers lookup,
 * single and batch creation, update, soft deletion, password change and reset, email confirmation
 * and mapping of external logins. Operations that write several tables open a transaction on the
 * shared ApplicationDbContext, call the user manager, group store, partition and audit services
 * inside it, and commit at the end. Both creation paths go through the private CreateUserAsync
 * helper, then attach partition and group memberships, and grant Admin when the user's master
 * partition is the host partition. Confirmation emails are sent after commit, and their failures
 * are logged rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EFCore.BulkExtensions;
using IdentityServer4.Extensions;
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using UiPath.IdentityServer.Application.ExtensionMethods;
using UiPath.IdentityServer.Application.Services;
using UiPath.IdentityServer.Application.Services.Interfaces;
using UiPath.IdentityServer.Application.Settings;
using UiPath.IdentityServer.Common;
using UiPath.IdentityServer.Infrastructure.Data;
using UiPath.IdentityServer.Infrastructure.Data.Entities;
using UiPath.IdentityServer.Infrastructure.Repositories;
using UiPath.IdentityServer.MultiTenant.Identity;
using UiPath.IdentityServer.Resources.Server;
using UiPath.IdentityServer.Web.Application.Services.Interfaces;
using UiPath.IdentityServer.Web.Application.Services.UserMapping;
using UiPath.IdentityServer.Web.Models;

namespace UiPath.IdentityServer.Web.Application.Services
{
    /// <summary>
    /// Holds no state beyond its injected dependencies. Every transaction opened here belongs to
    /// the injected ApplicationDbContext, which SavePreviousPasswordAsync and
    /// BulkSoftDeleteUsersAsync also write through directly.
    /// </summary>
    public class UserService : IUserService
    {
        /// <summary>
        /// Partition-aware user manager: lookups by name and partition, role checks scoped to a
        /// partition id, and creation with optional password validation all go through it.
        /// </summary>
        private readonly MultiTenantUserManager _userManager;
        private readonly ILogger _logger;
        private readonly IEmailService _emailSender;
        private readonly IEmailTemplateProvider _emailTemplateProvider;
        private readonly ISettingService _settingService;
        private readonly ITenantService _tenantService;
        private readonly IPartitionService _partitionService;
        private readonly IUserMappingFactory _userMappingFactory;
        private readonly IUrlHelperService _urlHelperService;
        /// <summary>
        /// Source of every transaction in this class, and of the direct queries and bulk writes
        /// that do not go through the user manager.
        /// </summary>
        private readonly ApplicationDbContext _applicationDbContext;
        private readonly IPasswordHasher<ApplicationUser> _passwordHasher;
        private readonly IUserPartitionService _userPartitionService;
        private readonly IUserGroupStore _userGroupStore;
        private readonly IGroupStore _groupStore;
        private readonly AppSettings _appSettings;
        private readonly IAuditService _auditService;

        public UserService(
            MultiTenantUserManager userManager,
            ILogger<UserService> logger,
            IEmailService emailSender,
            ISettingService settingService,
            IEmailTemplateProvider emailTemplateProvider,
            ITenantService tenantService,
            IPartitionService partitionService,
            IUserMappingFactory userMappingFactory,
            IUrlHelperService urlHelperService,
            ApplicationDbContext applicationDbContext,
            IPasswordHasher<ApplicationUser> passwordHasher,
            IUserPartitionService userPartitionService,
            IUserGroupStore userGroupStore,
            IGroupStore groupStore,
            IOptions<AppSettings> appSettings,
            IAuditService auditService
        )
        {
            _userManager = userManager;
            _emailSender = emailSender;
            _logger = logger;
            _settingService = settingService;
            _emailTemplateProvider = emailTemplateProvider;
            _tenantService = tenantService;
            _partitionService = partitionService;
            _userMappingFactory = userMappingFactory;
            _urlHelperService = urlHelperService;
            _applicationDbContext = applicationDbContext;
            _passwordHasher = passwordHasher;
            _userPartitionService = userPartitionService;
            _userGroupStore = userGroupStore;
            _groupStore = groupStore;
            // The options wrapper is unwrapped once here, and
            // CanUserLoginWithBasicAuthenticationAsync reads its two basic-auth switches from this
            // snapshot.
            _appSettings = appSettings.Value;
            _auditService = auditService;
        }

        public async Task<ApplicationUser> GetUserAsync(Guid userId)
        {
            // Returns null when no user has this id. The query runs against the user manager's
            // Users set with the ambient cancellation token.
            return await _userManager.Users.FirstOrDefaultAsync(usr => usr.Id == userId, CancellationTokenProvider.Current);
        }

        public async Task<ApplicationUser> GetUserWithMembershipAsync(Guid userId)
        {
            // Loads the user with its Groups without change tracking, then WithDefaultMembership
            // appends an in-memory Everyone membership. A missing user stays null because that
            // helper uses null-conditional access.
            return WithDefaultMembership(await _userManager
                .Users
                .Include(u => u.Groups)
                .AsNoTracking()
                .FirstOrDefaultAsync(usr => usr.Id == userId, CancellationTokenProvider.Current)
            );
        }

        public async Task<ApplicationUser> GetUserByUsernameOrEmailAsync(string usernameOrEmail, string tenantName)
        {
            ApplicationUser user = null;

            // The tenant is resolved by name first. An unknown tenant yields null without any user
            // search, so the caller gets the same null for a missing tenant and a missing user.
            Tenant tenant = await _tenantService.GetAsync(tenantName);

            if (tenant != null)
            {
                user = await _userManager.FindByNameOrEmailAndPartitionAsync(usernameOrEmail, tenant.PartitionId);
            }

            return user;
        }

        /// <summary>
        /// Creates one user and replaces any existing user with the same user name in the same
        /// master partition. Inside the transaction, the old user's group memberships, partition
        /// memberships, login attempts and row are removed before the new row is inserted. Returns
        /// the identity result and user.Id, which holds the generated id when the caller left it
        /// empty.
        /// </summary>
        public async Task<(IdentityResult, Guid?)> CreateUserAsync(ApplicationUser user,
                            string password, bool validatePassword, Guid[] groups = null, UserLoginInfo[] userLogins = null)
        {
            // Check if groups are valid
            if (groups != null && !await _groupStore.ValidateAllGroupsInPartitionAsync(user.MasterPartitionId, groups))
            {
                // Group validation runs before the transaction opens, so a bad group list returns
                // without touching the database. A null groups array skips the check entirely.
                IdentityError groupValidationError = new IdentityError
                {
                    Code = "GroupsNotFoundInPartition",
                    Description = Resource.GroupsNotFoundInPartition
                };
                return (IdentityResult.Failed(groupValidationError), default(Guid?));
            }

            using IDbContextTransaction transaction = _applicationDbContext.Database.BeginTransaction();

            // Delete the existing user + relationships -> we will re-create it
            ApplicationUser dbUser = await _userManager.FindByNameAndPartitionAsync(user.UserName, user.MasterPartitionId);
            // Matching uses user name plus master partition only, so a user with the same name in
            // a different partition is not replaced.
            if (dbUser != null)
            {
                _logger.LogInformation("The user {User} already exists on the specified partitions {PartitionId}. Deleting and then re-create",
                                                user.UserName, user.MasterPartitionId);

                // Remove user memberships
                await _userGroupStore.BulkRemoveUserGroupMembershipsAsync(new[] { dbUser.Id }, CancellationTokenProvider.Current);

                // Remove user partition memberships
                await _userPartitionService.BulkDeleteUserPartitionsAsync(new[] { dbUser.Id });

                // Delete the user login attempts
                await _auditService.DeleteUserLoginAttemptsAsync(dbUser.Id);

                // Remove user
                await _userManager.DeleteAsync(dbUser);
            }

            // The private overload fills in the id, flags and timestamps, and generates a password
            // when none was given, before inserting through the user manager.
            IdentityResult result = await CreateUserAsync(user, password, validatePassword);

            if (result.Succeeded)
            {
                // Partition membership is recorded against the partition's GlobalId, while groups
                // and the Admin role use the integer MasterPartitionId.
                Partition partition = await _partitionService.GetAsync(user.MasterPartitionId);

                await _userPartitionService.AddUserToPartitionAsync(user.Id, partition.GlobalId);
                await AddUserToGroups(user.MasterPartitionId, user.Id, groups);

                await AddUserLoginsAsync(user, userLogins);

                if (await UserBelongsToHostPartitionAsync(user))
                {
                    await _userManager.AddToRoleAsync(user, "Admin", user.MasterPartitionId);
                }

                // Commit runs only on success. A failed create leaves the transaction uncommitted,
                // so the deletion of the previous user done above is rolled back.
                transaction.Commit();
                _logger.LogInformation("A new account {User} was created.", user.UserName);
                // Sent only after commit, so an email problem cannot undo the creation.
                // SendConfirmationEmailAsync logs and swallows its own exceptions.
                await SendConfirmationEmailAsync(user);
            }
            else
            {
                // On this path the using declaration disposes the transaction without commit.
                _logger.LogInformation("An error occurred while trying to create an user. " + result.ToString());
            }

            return (result, user.Id);
        }

        /// <summary>
        /// Creates a batch of users in one partition as a unit: if any user fails, the transaction
        /// is rolled back and an empty sequence is returned with the failing result. Unlike the
        /// single-user overload, it never replaces existing users. Preset ids are checked for
        /// conflicts first, and every user gets a generated password with password validation
        /// turned off.
        /// </summary>
        public async Task<(IdentityResult, IEnumerable<ApplicationUser>)> CreateUsersAsync(IEnumerable<ApplicationUser> users,
                                                                                                            int partitionId,
                                                                                                            Guid[] groups = null)
        {
            // Null or empty input throws instead of returning a failed result.
            if (users.IsNullOrEmpty())
            {
                throw new ArgumentException("User collection is empty.");
            }

            // Check if groups are valid
            if (groups != null && !await _groupStore.ValidateAllGroupsInPartitionAsync(partitionId, groups))
            {
                IdentityError groupValidationError = new IdentityError
                {
                    Code = "GroupsNotFoundInPartition",
                    Description = Resource.GroupsNotFoundInPartition
                };

                return (IdentityResult.Failed(groupValidationError), Enumerable.Empty<ApplicationUser>());
            }

            IdentityResult result = IdentityResult.Success;
            // The partition is loaded once and its GlobalId reused for every user's membership in
            // the loop.
            Partition partition = await _partitionService.GetAsync(partitionId);
            // Only ids preset by the caller are checked, because users with Guid.Empty receive
            // fresh ids later in CreateUserAsync. The query is deferred, so the conflict check and
            // the log call each enumerate it.
            IEnumerable<Guid> userIds = users
                                    .Where(u => u.Id != Guid.Empty)
                                    .Select(u => u.Id);

            await using IDbContextTransaction transaction = _applicationDbContext.Database.BeginTransaction();

            // If any preset id already exists in the Users table, the whole batch is rejected
            // before anything is written, and the early return disposes the unused transaction.
            if (await DoIdsConflictAsync(userIds))
            {
                _logger.LogError("Error creating users. One of the user ids is already present in database. Requested user ids: {userIds}",
                                                    userIds);
                IdentityError userDuplicateIdError = new()
                {
                    Code = "DuplicateUserId",
                    Description = "One of the user ids is already taken"
                };
                return (IdentityResult.Failed(userDuplicateIdError), Enumerable.Empty<ApplicationUser>());
            }

            // Each user's MasterPartitionId is overwritten with partitionId, so any value set by
            // the caller is ignored.
            foreach (ApplicationUser user in users)
            {
                user.MasterPartitionId = partitionId;

                result = await CreateUserAsync(user, null, validatePassword: false);

                if (!result.Succeeded)
                {
                    _logger.LogWarning(("An error occurred while trying to create user " +
                                            user.UserName + ". " + result.ToString()));
                    // The loop stops at the first failure. result then holds that failure and
                    // selects the rollback below, which also undoes the users already inserted in
                    // this batch.
                    break;
                }

                await _userPartitionService.AddUserToPartitionAsync(user.Id, partition.GlobalId);
                await AddUserToGroups(partitionId, user.Id, groups);

                if (await UserBelongsToHostPartitionAsync(user))
                {
                    await _userManager.AddToRoleAsync(user, "Admin", user.MasterPartitionId);
                }
            }

            if (result.Succeeded)
            {
                _logger.LogInformation("New user accounts where created.");
                await transaction.CommitAsync();

                // One confirmation email per user, sent only after commit. Users without an email
                // address are skipped inside SendConfirmationEmailAsync.
                foreach (ApplicationUser user in users)
                {
                    await SendConfirmationEmailAsync(user);
                }
            }
            else
            {
                await transaction.RollbackAsync();
            }

            return (result, result.Succeeded ? users : Enumerable.Empty<ApplicationUser>());
        }

        /// <summary>
        /// Saves changes already made to the user entity, optionally sets a new password, and
        /// adjusts group memberships in one transaction. Email-change detection reads this
        /// context's change tracker, so the caller must modify an entity tracked by this context
        /// for an email change to be noticed.
        /// </summary>
        public async Task<IdentityResult> UpdateUserAsync(ApplicationUser user, string newPassword, Guid[] groupsToAdd = null, Guid[] groupsToRemove = null)
        {
            (bool emailChanged, IdentityError[] validationErrors) = await ValidateUserChangesAsync(user, newPassword, groupsToAdd, groupsToRemove);

            // A null error array from validation means every check passed.
            if (!validationErrors.IsNullOrEmpty())
            {
                return IdentityResult.Failed(validationErrors);
            }

            // Everyone is filtered out of additions. WithDefaultMembership supplies that
            // membership in memory when users are read, and removing it is rejected during
            // validation.
            groupsToAdd = groupsToAdd?.Where(x => x != Constants.WellKnownGroupIds[Constants.WellKnownGroups.Everyone])
                                      .ToArray();

            using IDbContextTransaction transaction = _applicationDbContext.Database.BeginTransaction();

            // The password is rehashed only when the new one does not verify against the current
            // hash, so resubmitting the current password leaves the hash, stamp and history
            // untouched. The new hash is set directly on the entity and saved by the UpdateAsync
            // call below.
            if (!string.IsNullOrEmpty(newPassword)
                && _passwordHasher.VerifyHashedPassword(user, user.PasswordHash, newPassword) ==
                PasswordVerificationResult.Failed)
            {
                // update the user security stamp in order to refresh the 
                // security stamp in authentication cookie claims
                var oldPasswordHash = user.PasswordHash;
                user.LastPasswordChangeTime = DateTime.UtcNow;
                user.PasswordHash = _passwordHasher.HashPassword(user, newPassword);

                await _userManager.UpdateSecurityStampAsync(user);
                // save old password hash
                await SavePreviousPasswordAsync(user.Id, oldPasswordHash);

            }


            // When this update fails, the method returns before the group changes and the
            // transaction is disposed without commit, so nothing is persisted.
            IdentityResult result = await _userManager.UpdateAsync(user);


            _logger.LogInformation("Updating {User}. Result :{result}", user.UserName, result.ToString());

            if (!result.Succeeded)
            {
                return result;
            }

            // Group changes run only after the user row was updated successfully, and inside the
            // same transaction.
            if (!groupsToAdd.IsNullOrEmpty())
            {
                _logger.LogInformation("Adding user: {User} to groups: {Groups}", user.Id, groupsToAdd);

                await _userGroupStore.AddUserToGroupsAsync(user.MasterPartitionId, user.Id, groupsToAdd, CancellationTokenProvider.Current);

                _logger.LogInformation("Added user: {User} to groups: {Groups}", user.Id, groupsToAdd);
            }

            if (!groupsToRemove.IsNullOrEmpty())
            {
                _logger.LogInformation("Removing user: {user.Id} from groups: {Groups}", user.Id, groupsToRemove);

                await _userGroupStore.RemoveUserFromGroupsAsync(user.MasterPartitionId, user.Id, groupsToRemove, CancellationTokenProvider.Current);

                _logger.LogInformation("Removed user: {user.Id} from groups: {Groups}", user.Id, groupsToRemove);
            }

            // Commit comes before the confirmation email, so an email failure cannot roll back the
            // update.
            transaction.Commit();

            if (emailChanged)
            {
                await SendConfirmationEmailAsync(user);
            }

            return result;
        }

        /// <summary>
        /// Runs the pre-update checks in order and returns at the first failure; a null error array
        /// means all passed. It also changes the user: LastModificationTime is stamped, and
        /// EmailConfirmed is cleared when the email changed, before the later checks run.
        /// </summary>
        private async Task<(bool emailChanged, IdentityError[] validationErrors)> ValidateUserChangesAsync(ApplicationUser user, string newPassword, Guid[] groupsToAdd, Guid[] groupsToRemove = null)
        {
            if (user == null)
            {
                _logger.LogInformation($"The provided user is null.");

                return (false, new[] { new IdentityError { Code = "UserNotFound", Description = Resource.UserNotFound } });
            }

            // A null groupsToAdd skips the partition check.
            if(groupsToAdd != null && !await _groupStore.ValidateAllGroupsInPartitionAsync(user.MasterPartitionId, groupsToAdd))
            {
                IdentityError groupValidationError = new IdentityError
                {
                    Code = "GroupsNotFoundInPartition",
                    Description = Resource.GroupsNotFoundInPartition
                };

                return (false, new[] { groupValidationError });
            }

            // Rejects any attempt to remove the user from the Everyone group.
            if (groupsToRemove != null && groupsToRemove.Contains(Constants.WellKnownGroupIds[Constants.WellKnownGroups.Everyone]))
            {
                _logger.LogError($"Cannot remove user from 'Everyone' group.");

                IdentityError validationError = new IdentityError
                {
                    Code = "UserMustBeInEveryoneGroup",
                    Description = Resource.UserMustBeInEveryoneGroup
                };
                return (false, new[] { validationError });
            }

            user.LastModificationTime = DateTime.UtcNow;

            var emailChanged = UpdateEmailConfirmation(user);

            // Users with at least one external login may not change their email. This runs only
            // when the tracker shows Email as modified and non-null.
            if (emailChanged && (await _userManager.GetLoginsAsync(user)).Any())
            {
                _logger.LogError($"Attempt to change email address for external user {user.Id} was rejected.");

                IdentityError validationError = new IdentityError
                {
                    Code = "EmailAddressCannotBeChanged",
                    Description = Resource.EmailAddressCannotBeChanged
                };
                return (false, new[] { validationError });
            }

            // Only change password if specified
            if (!string.IsNullOrEmpty(newPassword))
            {

                // Password checks run only when a new password is given: first whether this user
                // may change passwords at all, then the user manager's password validators.
                bool changePasswordAllowed = await _userManager.IsChangePasswordAllowedAsync(user);

                if (!changePasswordAllowed)
                {
                    return (false, new[] { UiIdentityErrors.ChangePasswordNotAllowed() });
                }

                IdentityResult passwordValidationResult = await _userManager.ValidateUserPasswordAsync(user, newPassword);
                if (!passwordValidationResult.Succeeded)
                {
                    return (false, passwordValidationResult.Errors.ToArray());
                }
            }

            // On success the caller learns whether the email changed, which decides whether a new
            // confirmation email is sent after commit.
            return (emailChanged, null);
        }

        /// <summary>
        /// Marks the user deleted rather than removing the row, then drops its group and partition
        /// memberships. Returns false for a null user or a failed update, and the memberships are
        /// removed only when the update succeeded.
        /// </summary>
        public async Task<bool> SoftDeleteUserAsync(ApplicationUser user)
        {
            if (user == null)
            {
                _logger.LogInformation("The delete user operation failed. The provided user is null");
                return false;
            }

            // The timestamp and flag are set on the entity before the transaction opens and reach
            // the database through UpdateAsync.
            user.DeletionTime = DateTime.UtcNow;
            user.IsDeleted = true;

            using IDbContextTransaction transaction = _applicationDbContext.Database.BeginTransaction();

            IdentityResult result = await _userManager.UpdateAsync(user);

            if (result.Succeeded)
            {
                _logger.LogInformation("Deleting user-group memberships...");
                await _userGroupStore.BulkRemoveUserGroupMembershipsAsync(new[] { user.Id }, CancellationTokenProvider.Current);

                _logger.LogInformation("Soft deleting user-partition memberships...");

                await _userPartitionService.BulkDeleteUserPartitionsAsync(new[] { user.Id });
            }

            transaction.Commit();

            return result.Succeeded;
        }

        /// <summary>
        /// Soft-deletes only the given ids whose master partition is partitionId; ids from other
        /// partitions or not found are skipped without error. Example: with ids {A, B, C} and only
        /// A and C in partition 5, A and C are soft-deleted and B is left untouched.
        /// </summary>
        public async Task BulkSoftDeleteUsersAsync(IEnumerable<Guid> userIds, int partitionId)
        {
            _logger.LogInformation("Soft delete request received for the following list of users {userIds}", userIds);

            // The load runs before the transaction is opened; only the writes below are wrapped in
            // it.
            List<ApplicationUser> users = await _applicationDbContext.Users
                                           .Where(user => user.MasterPartitionId == partitionId && userIds.Contains(user.Id))
                                           .ToListAsync(CancellationTokenProvider.Current);

            // A deferred projection over the loaded list, re-enumerated by each later log and
            // store call. It reflects the list's contents rather than running a new query.
            IEnumerable<Guid> userIdToDelete = users.Select(usr => usr.Id);

            _logger.LogInformation("The following users {userIds} belonging to partition {partitionId} match the delete request filter. The users will be soft deleted.",
                                        userIdToDelete, partitionId);

            foreach (ApplicationUser user in users)
            {
                user.DeletionTime = DateTime.UtcNow;
                user.IsDeleted = true;
            }

            using IDbContextTransaction transaction = _applicationDbContext.Database.BeginTransaction();

            _logger.LogInformation("Soft deleting user records...");

            // BulkUpdateAsync from EFCore.BulkExtensions writes the modified entities in one bulk
            // operation instead of going through the user manager.
            await _applicationDbContext.BulkUpdateAsync(users, cancellationToken: CancellationTokenProvider.Current);

            _logger.LogInformation("Bulk removing all group memberships for users: {userIds}.", userIdToDelete);

            await _userGroupStore.BulkRemoveUserGroupMembershipsAsync(userIdToDelete.ToArray(), CancellationTokenProvider.Current);

            _logger.LogInformation("Soft deleting user-partition memberships...");

            await _userPartitionService.BulkDeleteUserPartitionsAsync(userIdToDelete);

            transaction.Commit();
        }

        /// <summary>
        /// Changes a password after the user manager verifies the old one. Users not allowed to
        /// change passwords are refused, and any exception inside the try becomes a
        /// ChangePasswordFailed result.
        /// </summary>
        public async Task<IdentityResult> ChangeUserPasswordAsync(ApplicationUser user, string oldPassword, string newPassword)
        {

            if (user == null)
            {
                _logger.LogInformation("The change user password operation failed.");
                return GenerateUserNotFoundResult();
            }

            bool changePasswordAllowed = await _userManager.IsChangePasswordAllowedAsync(user);

            if (!changePasswordAllowed)
            {
                return IdentityResult.Failed(UiIdentityErrors.ChangePasswordNotAllowed());
            }

            // If user lockout is enabled, block action if the user is locked out
            bool isLockoutEnabled = await _settingService.GetBoolKeyValuePartitionSpecificOrDefaultAsync("Auth.UserLockOut.IsEnabled", user.MasterPartitionId);

            if (isLockoutEnabled && await _userManager.IsLockedOutAsync(user))
            {
                // This throw sits outside the try, so a locked-out user gets an ArgumentException
                // at the caller instead of a ChangePasswordFailed result.
                throw new ArgumentException(string.Format(Resource.FailedLoginException_LockedOut, user.Id));
            }

            try
            {
                using var transaction = _applicationDbContext.Database.BeginTransaction();

                // The hash is captured before ChangePasswordAsync replaces it, so the old value
                // can be written to the password history.
                var previousPassword = user.PasswordHash;

                IdentityResult result = await _userManager.ChangePasswordAsync(user, oldPassword, newPassword);

                if (result.Succeeded)
                {
                    user.IsFirstLogin = false;
                    user.LastPasswordChangeTime = DateTime.UtcNow;

                    // save previous password for  users based on minimum password age policy ( password).
                    await SavePreviousPasswordAsync(user.Id, previousPassword);

                    // save user info on database
                    await _userManager.UpdateAsync(user);
                }

                transaction.Commit();
                return result;
            }
            catch (Exception exception)
            {
                // Exceptions, including one from Commit, are logged and reported as a generic
                // failure. When thrown before Commit, the using declaration disposes the
                // transaction uncommitted.
                _logger.LogError(exception, "Error changing password for user {userId}", user.Id);
                return IdentityResult.Failed(UiIdentityErrors.ChangePasswordFailed());
            }
        }

        /// <summary>
        /// Reads the user by id and returns UserNotFound when absent; otherwise the user manager
        /// validates the token.
        /// </summary>
        public async Task<IdentityResult> ConfirmEmailAsync(Guid userId, string code)
        {
            ApplicationUser user = await _userManager.Users.FirstOrDefaultAsync(usr => usr.Id == userId, CancellationTokenProvider.Current);

            if (user == null)
            {
                _logger.LogInformation("The confirm email operation failed.The user with id {UserId} was not found in database.", userId);
                return GenerateUserNotFoundResult();
            }

            return await _userManager.ConfirmEmailAsync(user, code);
        }

        public async Task SendResetPasswordEmailAsync(string usernameOrEmail, string tenantName)
        {
            // Do not reveal that the user does not exist or is not confirmed
            Tenant tenant = await _tenantService.GetAsync(tenantName);

            if (tenant == null)
            {
                return;
            }

            ApplicationUser user = await _userManager.FindByNameOrEmailAndPartitionAsync(usernameOrEmail, tenant.PartitionId);

            // An unconfirmed email is treated like a missing user, so reset links are sent only to
            // confirmed addresses.
            if (user == null || !await _userManager.IsEmailConfirmedAsync(user))
            {
                return;
            }

            // For more information on how to enable account confirmation and password reset please
            // visit https://go.microsoft.com/fwlink/?LinkID=532713
            string code = await _userManager.GeneratePasswordResetTokenAsync(user);
            // The partition's Language setting is passed, with the user id and reset token, to the
            // link builder.
            string language = await _settingService.GetPartitionSpecificOrDefaultSettingAsync("Language", user.MasterPartitionId);
            string callbackUrl = _urlHelperService.ResetPasswordCallbackLink(user.Id, code, language);

            string emailBody = await _emailTemplateProvider
                .GetForgotPasswordEmailBodyAsync(user.Id, new EmailTemplateModel()
                {
                    Name = user.UserName,
                    Url = callbackUrl
                });

            await _emailSender.SendEmailAsync(user, Resource.ResetPasswordEmailSubject, emailBody);
        }

        /// <summary>
        /// Resets a password using a token and records the previous hash in the password history.
        /// It also sets EmailConfirmed, clears IsFirstLogin and stamps LastPasswordChangeTime, all
        /// saved in the same transaction.
        /// </summary>
        public async Task<IdentityResult> ResetPasswordAsync(Guid userId, string code, string password)
        {
            ApplicationUser user = await GetUserAsync(userId);

            if (user == null)
            {
                return GenerateUserNotFoundResult();
            }

            // Captured before ResetPasswordAsync replaces the hash.
            var previousPassword = user.PasswordHash;

            using var transaction = _applicationDbContext.Database.BeginTransaction();

            IdentityResult result = await _userManager.ResetPasswordAsync(user, code, password);

            if (!result.Succeeded)
            {
                // A rejected token or password returns before Commit, and the using declaration
                // disposes the transaction.
                return result;
            }

            // save previous password for  users based on minimum password age policy ( password).
            await SavePreviousPasswordAsync(user.Id, previousPassword);

            user.EmailConfirmed = true;
            user.LastPasswordChangeTime = DateTime.UtcNow;
            user.IsFirstLogin = false;

            // recommended for first login password change, mfa or password reset 
            await _userManager.UpdateAsync(user);

            transaction.Commit();

            return result;
        }

        /// <summary>
        /// Delegates to the mapping service chosen by the external login provider name; the result
        /// may hold several candidate users and is never null. A null partitionGlobalId is looked
        /// up as Guid.Empty. If that lookup finds nothing, the mapper gets a null partition, while
        /// a supplied id that matches no partition throws.
        /// </summary>
        public async Task<ApplicationUser[]> MapExternalUserAuthAsync(ExternalLoginInfo info, Guid? partitionGlobalId)
        {
            // Even if our current logic allows mapping without tenancy, the use of partitions is mandatory in the new multi tenant system.
            // when our custom logic is specified the identity provider, then we must match a tenant
            var partition = await _partitionService.GetAsync(partitionGlobalId ?? Guid.Empty);

            if (partition == null && partitionGlobalId.HasValue)
            {
                _logger.LogError("User mapping error, partition was not found, partition={partition}, ProviderKey={providerKey}, Provider={provider}", partitionGlobalId, info.ProviderKey, info.LoginProvider);
                throw new InvalidOperationException("Could not find the specified partition");
            }

            _logger.LogInformation("Trying to map external user. External login info: {info}, tenancy info {tenancy}", info.Principal.Claims, partitionGlobalId);
            _logger.LogInformation("Getting mapping service for login provider {loginProvider}", info.LoginProvider);
            var users = await _userMappingFactory.GetExternalUserMappingService(info.LoginProvider)
                                                 .TryMapExternalUserAsync(info, partition);

            return users ?? Array.Empty<ApplicationUser>();
        }

        public async Task<Tenant[]> GetUserTenantsAsync(IEnumerable<ApplicationUser> applicationUsers)
        {
            // Example: users in partitions 4, 4 and 7 give partitionIds {4, 7}, so at most two
            // tenants are returned, each carrying only Name and GlobalId.
            int[] partitionIds = applicationUsers.Select(s => s.MasterPartitionId).Distinct().ToArray();
            ApplicationDbContext applicationDbContext = _applicationDbContext;
            Tenant[] tenants = await applicationDbContext.Tenants
                .Where(tenant => partitionIds.Contains(tenant.PartitionId)).Select(s => new Tenant() { Name = s.Name, GlobalId = s.GlobalId }).ToArrayAsync(cancellationToken: CancellationTokenProvider.Current);
            return tenants;
        }

        public async Task<bool> IsInHostAdminRole(ApplicationUser user)
        {
            // The Admin role is checked against the host partition's integer id.
            var partition = await _partitionService.GetHostPartitionAsync();
            return await _userManager.IsInRoleAsync(user, "Admin", partition.Id);
        }

        /// <summary>
        /// Decides in this order: if basic auth is unrestricted, everyone is allowed. Otherwise,
        /// host-partition users are allowed when basic auth is enabled for the host tenant.
        /// Otherwise, the per-user BypassBasicAuthRestriction flag decides.
        /// </summary>
        public async Task<bool> CanUserLoginWithBasicAuthenticationAsync(ApplicationUser user)
        {
            if (!_appSettings.RestrictBasicAuthentication)
            {
                //allow sign in all users when basic auth is not restricted
                return true;
            }

            if (_appSettings.EnableBasicAuthenticationForHostTenant && await UserBelongsToHostPartitionAsync(user))
            {
                //allow sing in with basic auth for users in master tenant
                return true;
            }

            //allow or dissallow user to sign with basic auth
            return user.BypassBasicAuthRestriction;
        }

        private bool UpdateEmailConfirmation(ApplicationUser user)
        {
            // Finds the Email property in this context's change-tracker entry for the user. A
            // modified, non-null email clears EmailConfirmed and returns true; clearing the email
            // to null does not count as a change.
            var emailProperty = _applicationDbContext.Entry(user).Properties.FirstOrDefault(prop => prop.Metadata.Name == nameof(user.Email));

            // When the email is changed then user's confirmed status is changed
            if (emailProperty.IsModified && emailProperty.CurrentValue != null)
            {
                user.EmailConfirmed = false;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Builds a confirmation token and link with the partition's Language setting, renders the
        /// template and sends the email. Users with a blank email are skipped, and every exception
        /// is logged and swallowed, so callers that already committed are unaffected.
        /// </summary>
        private async Task SendConfirmationEmailAsync(ApplicationUser user)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(user.Email))
                {
                    _logger.LogInformation("The user {UserName} doesn't have an email address", user.UserName);
                    return;
                }

                string code = await _userManager.GenerateEmailConfirmationTokenAsync(user);
                string language = await _settingService.GetPartitionSpecificOrDefaultSettingAsync("Language", user.MasterPartitionId);
                string callbackUrl = _urlHelperService.GenerateEmailConfirmationLink(user.Id, code, language);
                _logger.LogInformation("Sending confirmation email for user {UserName}, email {Email}",
                                                                                        user.UserName, user.Email);

                string emailBody = await _emailTemplateProvider
                    .GetConfirmationEmailBody(user.Id, new EmailTemplateModel()
                    {
                        Name = string.Format(user.UserName),
                        Url = callbackUrl
                    });

                await _emailSender.SendEmailAsync(user, Resource.ConfirmEmailSubject, emailBody);
            }
            catch (Exception exception)
            {
                _logger.LogError(exception, "Error sending email confirmation to {email}", user.Email);
            }
        }

        private IdentityResult GenerateUserNotFoundResult()
        {
            return IdentityResult.Failed(UiIdentityErrors.UserNotFound());
        }

        /// <summary>
        /// Adds a history row holding the old hash and saves at once, so the row is written inside
        /// whatever transaction is open on the context at that moment. Callers must capture the
        /// hash before replacing it.
        /// </summary>
        private async Task SavePreviousPasswordAsync(Guid userId, string oldPasswordHash)
        {
            UserPreviousPassword userPreviousPassword = new()
            {
                CreationTime = DateTime.UtcNow,
                UserId = userId,
                PasswordHash = oldPasswordHash
            };

            await _applicationDbContext.UserPreviousPasswords.AddAsync(userPreviousPassword, CancellationTokenProvider.Current);
            await _applicationDbContext.SaveChangesAsync(CancellationTokenProvider.Current);
        }

        /// <summary>
        /// Prepares a new user entity and inserts it through the user manager. It assigns an id
        /// when empty, marks the user active and first-login, and stamps creation and modification
        /// times.
        /// </summary>
        private async Task<IdentityResult> CreateUserAsync(ApplicationUser user, string password, bool validatePassword)
        {
            if (user.Id == Guid.Empty)
            {
                user.Id = Guid.NewGuid();
            }

            user.IsActive = true;
            user.CreationTime = DateTime.UtcNow;
            user.LastModificationTime = DateTime.UtcNow;
            user.IsFirstLogin = true;

            // IDENTITY_INSERT lets an explicit value go into a SQL Server table's identity column.
            // It is switched on here only when LegacyId is positive, and the finally block
            // switches it off whatever the outcome.
            var toggleIdentityInsert = user.LegacyId > 0;

            if (toggleIdentityInsert)
            {
                _applicationDbContext.Database.ExecuteSqlRaw("SET IDENTITY_INSERT [identity].AspNetUsers ON");
            }

            if (string.IsNullOrWhiteSpace(password))
            {
                // A blank password is replaced by
                // PasswordGeneratorService.GenerateRandomPassword(16), so every created account
                // gets a hash; batch creation relies on this because it passes null.
                password = PasswordGeneratorService.GenerateRandomPassword(16);
            }

            if (string.IsNullOrWhiteSpace(user.Email))
            {
                // A lot of migrations requires passing a null email
                user.Email = string.Empty;
            }

            try
            {
                // validatePassword is forwarded to the user manager; batch creation passes false.
                return await _userManager.CreateAsync(user, password, validatePassword);
            }
            catch (InvalidOperationException exception)
            {
                // Can happen in cases when we try to add a duplicate external login on the same partition.
                _logger.LogWarning($"User {user.UserName} is invalid. {exception}");
                IdentityError userInvalidError = new()
                {
                    Code = "InvalidUser",
                    Description = string.Format(Resource.InvalidUser, user.UserName)
                };
                return IdentityResult.Failed(userInvalidError);
            }
            finally
            {
                if (toggleIdentityInsert)
                {
                    _applicationDbContext.Database.ExecuteSqlRaw("SET IDENTITY_INSERT [identity].AspNetUsers OFF");
                }
            }
        }

        private async Task AddUserToGroups(int partitionId, Guid userId, Guid[] groupsToAdd)
        {
            // Everyone is removed, and the store is not called when nothing remains, so null,
            // empty or Everyone-only arrays add no memberships.
            groupsToAdd = groupsToAdd?.Where(x => x != Constants.WellKnownGroupIds[Constants.WellKnownGroups.Everyone])
                                      .ToArray();
            if (!groupsToAdd.IsNullOrEmpty())
            {
                _logger.LogInformation("Adding user: {User} to groups: {Groups}", userId, groupsToAdd);

                await _userGroupStore.AddUserToGroupsAsync(partitionId, userId, groupsToAdd, CancellationTokenProvider.Current);
            }
        }

        /// <summary>
        /// Adds each external login after normalizing its provider name. The passed UserLoginInfo
        /// objects are changed in place.
        /// </summary>
        private async Task AddUserLoginsAsync(ApplicationUser user, UserLoginInfo[] userLogins)
        {
            // Handle external user if specified
            if (userLogins is not null)
            {
                foreach (UserLoginInfo userLogin in userLogins)
                {
                    userLogin.LoginProvider = ConvertLoginProvider(userLogin.LoginProvider);

                    await _userManager.AddLoginAsync(user, userLogin);
                }
            }
        }

        private string ConvertLoginProvider(string loginProvider)
        {
            // Only the exact string "Windows" becomes "Windows.Scheme"; any other name, including
            // a different casing, passes through unchanged.
            return loginProvider == "Windows" ? "Windows.Scheme" : loginProvider;
        }

        private async Task<bool> UserBelongsToHostPartitionAsync(ApplicationUser user)
        {
            Partition hostPartition = await _partitionService.GetHostPartitionAsync();

            // Returns false when there is no host partition, because the int compared to a null id
            // is never equal.
            return user.MasterPartitionId == hostPartition?.Id;
        }

        private async Task<bool> DoIdsConflictAsync(IEnumerable<Guid> usersIds)
        {
            // Tests whether any Users row has an id in the given set; an empty set yields false.
            return await _applicationDbContext.Users.AnyAsync(u => usersIds.Contains(u.Id));
        }

        /// <summary>
        /// Appends an Everyone membership to the loaded Groups collection without saving it. If the
        /// user or its Groups collection is null, nothing is added and the user is returned as is.
        /// </summary>
        private static ApplicationUser WithDefaultMembership(ApplicationUser user)
        {
            user?.Groups?.Add(new UserGroup()
            {
                GroupId = Constants.WellKnownGroupIds[Constants.WellKnownGroups.Everyone],
                UserId = user.Id,
                PartitionId = user.MasterPartitionId
            });

            return user;
        }
    }
}
