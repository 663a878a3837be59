/*
 * Declares the contract for ApplicationUser lifecycle and account flows: single and bulk create,
 * update with group changes, single and bulk soft delete, lookups by id or by username-or-email
 * within a tenant name, tenant resolution, password change and reset, email confirmation, external
 * login mapping, and role and basic-auth checks.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Identity;
using UiPath.IdentityServer.Infrastructure.Data.Entities;

namespace UiPath.IdentityServer.Application.Services.Interfaces
{
    public interface IUserService
    {
        /// <summary>
        /// Returns the IdentityResult together with a nullable user id; the caller chooses whether
        /// the password is validated, and groups and external logins default to null.
        /// </summary>
        Task<(IdentityResult result, Guid? userId)> CreateUserAsync(ApplicationUser user,
            string password,
            bool validatePassword,
            Guid[] groups = null,
            UserLoginInfo[] userLogins = null);

        /// <summary>
        /// Bulk creation takes one partition id for the whole batch, and the second tuple element
        /// is a sequence of ApplicationUser entities.
        /// </summary>
        Task<(IdentityResult result, IEnumerable<ApplicationUser> userIds)> CreateUsersAsync(
            IEnumerable<ApplicationUser> users,
            int partitionId,
            Guid[] groups = null);

        Task<IdentityResult> UpdateUserAsync(ApplicationUser user,
            string newPassword,
            Guid[] groupsToAdd = null,
            Guid[] groupsToRemove = null);

        Task<bool> SoftDeleteUserAsync(ApplicationUser user);

        Task BulkSoftDeleteUsersAsync(
            IEnumerable<Guid> userIds,
            int partitionId);

        Task<ApplicationUser> GetUserAsync(Guid userId);

        Task<ApplicationUser> GetUserWithMembershipAsync(Guid userId);

        Task<ApplicationUser> GetUserByUsernameOrEmailAsync(string usernameOrEmail, string tenantName);

        Task<Tenant[]> GetUserTenantsAsync(IEnumerable<ApplicationUser> applicationUsers);

        Task<IdentityResult> ChangeUserPasswordAsync(ApplicationUser user, string oldPassword, string newPassword);

        Task<IdentityResult> ConfirmEmailAsync(Guid userId, string code);

        Task SendResetPasswordEmailAsync(string usernameOrEmail, string tenantName);

        Task<IdentityResult> ResetPasswordAsync(Guid userId, string code, string password);

        Task<ApplicationUser[]> MapExternalUserAuthAsync(ExternalLoginInfo info, Guid? partitionGlobalId);

        Task<bool> IsInHostAdminRole(ApplicationUser user);

        Task<bool> CanUserLoginWithBasicAuthenticationAsync(ApplicationUser user);
    }
}
