using AutoMapper;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Options;
using Microsoft.IdentityModel.Tokens;
using System.Net.Http.Headers;
using System.Web;
using UiPath.TestManagementHub.Attachment.Abstractions.DTOs;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Domain;
using UiPath.TestManagementHub.TestManagement.Persistence;
using UiPath.TestManagementHub.WebApiCommon.Service;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Configuration;
using UiPath.TestManagementHub.Notification.Abstractions.DTOs;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.UserManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Services.Impl;
using UiPath.TestManagementHub.Connectors;
using Microsoft.AspNetCore.Mvc;
using Array = System.Array;
using UiPath.TestManagementHub.Attachment.Abstractions;
using UiPath.TestManagementHub.TestManagement.Abstractions;
using UiPath.TestManagementHub.Orchestrator.Abstractions;
using UiPath.TestManagementHub.SimpleServiceBus.Messages;
using Microsoft.AspNetCore.Mvc.ModelBinding.Validation;
using Microsoft.Extensions.Caching.Memory;
using UiPath.TestManagementHub.Platform.Abstractions;
using System.Data.Common;
using Microsoft.Data.SqlClient;
using UiPath.Platform.Rbac;
using Microsoft.IdentityModel.Abstractions;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.Extensions.Primitives;
using System.Security.Principal;
using UiPath.TestManagementHub.TestManagement.Abstractions.Enums;
using UiPath.TestManagementHub.Orchestrator;

namespace UiPath.TestManagementHub.TestManagement.Services.Impl;

public partial class RequirementService : BaseEntityWithIdService<TestManagementDbContext, RequirementEntity, RequirementDto>,
IRequirementService, ICloneService<CloneRequirement>
{
    /// <summary>
    /// Detaches every test case from each given requirement and marks it Uncovered in a single
    /// transaction. The id sequence is evaluated inside the Where, so pass a materialized
    /// collection rather than a lazily computed one.
    /// </summary>
    public async Task UnlinkTestCases(IEnumerable<Guid> requirementIdsToUnlink)
    {
        // The transactional unit of work makes the unlinking all-or-nothing across every requested
        // requirement. If anything throws before CompleteAsync, the using block disposes the unit
        // of work without committing, so no requirement is left half-unlinked.
        using var unitOfWork = CreateTransactionUow();
        // Requirements are loaded and changed one by one through the tracked queryable, so the
        // collection clears and the status change are picked up as tracked changes and written
        // when the unit of work completes. Ids that match no requirement are simply skipped, and
        // an empty id list changes nothing but still opens and completes the transaction.
        await GetQueryable()
            .Where(x => requirementIdsToUnlink.Contains(x.Id))
            .ForEachAsync(r =>
            {
                // Both the link rows and the direct TestCases navigation are cleared so that no
                // test case stays attached to the requirement; clearing only one of them would
                // leave it counted as covered even though the coverage status below says
                // Uncovered.
                r.TestCaseLinks.Clear();
                r.TestCases.Clear();
                // Coverage is set to Uncovered explicitly rather than recomputed, because after
                // both collections are emptied a requirement in this set cannot have any linked
                // test case left.
                r.CoverageStatus = RequirementCoverageStatus.Uncovered;
            }, CancellationToken);
        // Completing the unit of work is the step that persists the changes; returning before this
        // line would drop all of them when the unit of work is disposed.
        await unitOfWork.CompleteAsync(CancellationToken);
    }

    /// <summary>
    /// Applies the command to the requirement with the command's Id and returns the saved state
    /// mapped to a DTO.
    /// </summary>
    public async Task<RequirementDto> UpdateRequirement(UpdateRequirement updateRequirement)
    {
        // The third argument is passed as true to the base update routine; its meaning is defined
        // there and it must be kept when this call changes. The command's own Id picks the entity
        // to update.
        var entity = await UpdateEntityAsync(updateRequirement, updateRequirement.Id, true);
        return MapToDto(entity);
    }
}
