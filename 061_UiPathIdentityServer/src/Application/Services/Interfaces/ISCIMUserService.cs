/*
 * Declares the contract for SCIM user provisioning, in the same shape as the group service: create
 * from a CreateUserCommandSCIM, fetch by id or by filter within a partition, soft-delete, and
 * patch.
 */
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using UiPath.IdentityServer.Directory.SCIM;
using UiPath.IdentityServer.Directory.SCIM.Commands;
using UiPath.IdentityServer.Infrastructure.Data.Entities;
using Microsoft.AspNetCore.Identity;
using UiPath.IdentityServer.Directory.Abstractions.DataContracts;
using System.Collections.Generic;

namespace UiPath.IdentityServer.Application.Services.Interfaces
{
    public  interface ISCIMUserService 
    {
        Task<(IdentityResult, SCIMUserDTO)> CreateSCIMUserAsync(CreateUserCommandSCIM command, Guid partitionId);
        Task<ApplicationUser> GetSCIMUserAsync(Guid userId);
        Task<ApplicationUser> GetSCIMUserByFilterAsync(string filterField, string filterValue, Guid partitionId);
        Task<bool> SoftDeleteSCIMUserAsync(ApplicationUser userToDelete);
        /// <summary>
        /// Unlike the group update, this returns a SCIMUserDTO together with the IdentityResult.
        /// </summary>
        Task<(IdentityResult, SCIMUserDTO)> UpdateSCIMUserAsync(ApplicationUser user, List<ScimOperation> operations, Guid partitionId);
    }
}
