/*
 * Keeps identity server accounts in step with UiUser records: it reads login attempts, creates,
 * updates, deletes and bulk-deletes users, and changes passwords; create, update and
 * change-password report a LocalizedIdentityResult.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.IdentityServer.Client.Models;
using UiPath.Orchestrator.Core.Model.Authentication;

namespace UiPath.Orchestrator.Core.IdentityServer.Interfaces
{
    public interface IIdentityServerUserClient
    {
        /// <summary>
        /// Paged query: top and skip select the page, sortBy and desc set the order; every one of
        /// these, like offset, is optional and defaults to null.
        /// </summary>
        Task<UserLoginAttemptDtoPagedResultDto> GetLoginAttemptsAsync(UiUser user, int? top = null, int? skip = null, string sortBy = null, bool? desc = null, DateTimeOffset? offset = null);
        Task<LocalizedIdentityResult> CreateIdentityServerUserAsync(UiUser user, string tenantKey);
        Task<LocalizedIdentityResult> UpdateIdentityServerUserAsync(UiUser user, string password);
        Task DeleteIdentityServerUserAsync(UiUser user);
        Task BulkDeleteIdentityServerUsersAsync(IEnumerable<UiUser> users, int tenantId);
        Task<LocalizedIdentityResult> ChangePasswordIdentityServerUserAsync(UiUser user, string currentPassword, string newPassword);
    }
}
