using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Identity;
using UiPath.IdentityServer.Application.Filtering;
using UiPath.IdentityServer.Infrastructure.Data.Entities;

namespace UiPath.IdentityServer.Application.Services.Interfaces
{
    public interface IAuditService
    {
        Task DeleteUserLoginAttemptsAsync(Guid userId);

        Task AuditLoginAttemptAsync(SignInResult result, ApplicationUser user, string userName);

        Task AuditExternalLoginAttemptAsync(SignInResult result, ApplicationUser user);

        Task AuditADLoginAttempt(string userSID);

        Task<PagedResult<UserLoginAttempt>> GetLoginAttemptsAsync(Guid? userId, string userSid, PagingOptions pagingOptions, SortOptions sortOptions, DateTimeOffset? since = null);
    }
}
