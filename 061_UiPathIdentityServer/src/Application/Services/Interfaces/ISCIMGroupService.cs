/*
 * Declares the contract for SCIM group provisioning: creating a group from a DirectoryGroup within
 * a partition, finding groups by id or by a filter field and value, soft-deleting them, and
 * applying PATCH operations to them.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Identity;
using UiPath.IdentityServer.Directory.Abstractions.DataContracts;
using UiPath.IdentityServer.Directory.SCIM;
using UiPath.IdentityServer.Directory.SCIM.Commands;
using UiPath.IdentityServer.Infrastructure.Data.Entities;

namespace UiPath.IdentityServer.Application.Services.Interfaces
{
    public interface ISCIMGroupService
    {
        Task<(IdentityResult, SCIMGroupDTO)> CreateSCIMGroupAsync(DirectoryGroup group, Guid partitionId);
        /// <summary>
        /// Groups come back as ApplicationUser records, the same entity type that user lookups
        /// return.
        /// </summary>
        Task<ApplicationUser> GetSCIMGroupAsync(Guid groupId);
        Task<ApplicationUser> GetSCIMGroupByFilterAsync(string filterField, string filterValue, Guid partitionId);
        Task<bool> SoftDeleteSCIMGroupAsync(ApplicationUser groupToDelete);
        Task<IdentityResult> UpdateSCIMGroupAsync(ApplicationUser containerUser, List<ScimOperation> operations, Guid partitionId);
    }
}
