/*
 * Contracts for matching an external identity-provider sign-in to local users within a partition;
 * each returns an array, so one external identity may map to several users.
 */
using Microsoft.AspNetCore.Identity;
using System.Collections.Generic;
using System.Security.Claims;
using System.Threading.Tasks;
using UiPath.IdentityServer.Infrastructure.Data.Entities;

namespace UiPath.IdentityServer.Web.Application.Services.Interfaces
{
    public interface IExternalUserMappingService
    {
        Task<ApplicationUser[]> TryMapExternalUserAsync(ExternalLoginInfo info, Partition partition);
    }

    public interface IExternalUserMappingServiceByEmail
    {
        Task<ApplicationUser[]> TryMapExternalUserAsync(IEnumerable<Claim> claims, Partition partition);
    }

    public interface IExternalUserMappingServiceByUsername
    {
        /// <summary>
        /// Also takes the name of the claim that the user identifier is read from.
        /// </summary>
        Task<ApplicationUser[]> TryMapExternalUserAsync(IEnumerable<Claim> claims, Partition partition, string userIdentifierClaimName);
    }
}
