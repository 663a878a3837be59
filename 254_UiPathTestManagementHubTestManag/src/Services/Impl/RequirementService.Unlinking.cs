/*
 * Removes links between requirements and the data attached to them. DeleteAsync clears a
 * requirement's test-case assignments, labels and custom field values, in that order. It sends the
 * assignment removal through UnassignTestCaseAsync so it gets the same modification tracking and
 * event publishing as a direct unassign. UnassignTestCaseAsync and
 * UnlinkRequirementsFromDevOpsAsync each open a transactional unit of work, save their changes,
 * and then complete it. UnlinkRequirementsFromDevOpsAsync clears the external link fields of the
 * given requirements.
 */
using Microsoft.AspNetCore.JsonPatch;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Common;
using UiPath.TestManagementHub.Common.Constants;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Http;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Common.Persistence.Sql;
using UiPath.TestManagementHub.Common.Persistence.Sql.Raw;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Connectors.Abstractions.DTOs.DevOps;
using UiPath.TestManagementHub.Connectors.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.Search.Abstractions.DTOs.Requirements;
using UiPath.TestManagementHub.Search.Abstractions.DTOs.TestCases;
using UiPath.TestManagementHub.Search.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs.Composite;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs.ProjectFilters;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs.Queries;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Domain;
using UiPath.TestManagementHub.TestManagement.Persistence;
using UiPath.TestManagementHub.TestManagement.Services.Filters;
using UiPath.TestManagementHub.TestManagement.Services.Factory;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.WebApiCommon.Service;
using UiPath.TestManagementHub.WebApiCommon.Service.QueryBuilder;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mime;
using System.Threading;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Attachment.Abstractions.Commands;
using UiPath.TestManagementHub.Attachment.Abstractions.DTOs;
using UiPath.TestManagementHub.Attachment.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.Common.Configuration;
using UiPath.TestManagementHub.Common.Enums.Application;
using UiPath.TestManagementHub.Common.Helpers;
using UiPath.TestManagementHub.Common.Messaging.Filters;
using UiPath.TestManagementHub.Common.Options;
using UiPath.TestManagementHub.Common.Platform.Filters;
using UiPath.TestManagementHub.Common.Platform.Filters.Requirement;
using UiPath.TestManagementHub.Connectors.Abstractions.DTOs.Folders;
using UiPath.TestManagementHub.Connectors.Abstractions.DTOs.Jira;
using UiPath.TestManagementHub.Connectors.Abstractions.DTOs.Requirements;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Enum;
using UiPath.TestManagementHub.Search.Abstractions.DTOs.Shared;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs.Permission;
using UiPath.TestManagementHub.TestManagement.Abstractions.ExecutionContext;
using UiPath.TestManagementHub.TestManagement.Abstractions.Permissions;
using UiPath.TestManagementHub.TestManagement.Abstractions.Cache;
using UiPath.TestManagementHub.TestManagement.Services.Filters.Library;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs.Filtering;
using UiPath.TestManagementHub.UserManagement.Abstractions.Context;
using UiPath.Scheduler.Core.Transactions;
using UiPath.Scheduler.EntityFrameworkCore.Transactions;
using UiPath.TestManagementHub.Connectors.Abstractions.Events;
using UiPath.TestManagementHub.UserManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.WebApiCommon.Service.Abstraction;

namespace UiPath.TestManagementHub.TestManagement.Services.Impl
{
    public partial class RequirementService : BaseEntityWithIdService<TestManagementDbContext, RequirementEntity, RequirementDto>, IRequirementService, ICloneService<CloneRequirement>
    {
        /// <summary>
        /// Removes the requirement's dependent data but not the requirement row itself; the entity
        /// is only used for its Id.
        /// </summary>
        public async Task DeleteAsync(RequirementEntity entity, ICommand command)
        {
            // Collects every test case currently assigned to this requirement. If there are none,
            // the empty array makes UnassignTestCaseAsync log and return without tracking or
            // publishing anything.
            var testCaseIds = await GetQueryable<RequirementTestCaseAssignmentEntity>()
                                           .Where(r => r.RequirementId == entity.Id)
                                           .Select(elem => elem.TestCaseId)
                                           .ToArrayAsync(CancellationToken);

            // Reuses the caller's correlation id so the unassign event shares it with the command.
            var unAssignTestCasesFromRequirement = new UnAssignTestCasesFromRequirement()
            {
                CorrelationId = command.CorrelationId,
                RequirementId = entity.Id,
                TestCaseIds = testCaseIds
            };
            await UnassignTestCaseAsync(unAssignTestCasesFromRequirement);
            // Labels are deleted with the correlation id, while custom field values on the next
            // call are deleted by object id alone.
            await _objectLabelService.DeleteAllByObjectIdAsync(entity.Id, command.CorrelationId);

            await _customFieldValueService.DeleteAllByObjectIdAsync(entity.Id);
        }

        public async Task UnassignTestCaseAsync(UnAssignTestCasesFromRequirement unAssignTestCasesFromRequirement)
        {
            // Everything below runs in one unit of work; an exception before CompleteAsync leaves
            // it uncompleted.
            using var _ = CreateTransactionUow();

            // Matches only rows pairing this requirement with one of the given test cases. For
            // example, with TestCaseIds {A, B, C} where only A and C are linked, two rows are
            // loaded and B is ignored.
            var existingAssignments = await GetQueryable<RequirementTestCaseAssignmentEntity>()
                .Where(elem => unAssignTestCasesFromRequirement.TestCaseIds.Contains(elem.TestCaseId)
                               && elem.RequirementId == unAssignTestCasesFromRequirement.RequirementId)
                .ToListAsync(CancellationToken);

            // With no matching rows nothing is removed, tracked, saved or published.
            if (!existingAssignments.Any())
            {
                _logger.LogInformation("UnAssignTestCaseAsync: no match between TestCaseIds and Requirement in linking Table.");
                return;
            }

            // RemoveRange only marks the rows as deleted; they are written by SaveChangesAsync
            // below.
            GetEntitySet<RequirementTestCaseAssignmentEntity>().RemoveRange(existingAssignments);

            // Records that the requirement was modified, in the same unit of work as the removal.
            await TrackModificationAsync(new TrackModification
            {
                ObjectType = ObjectType.Requirement,
                ObjectId = unAssignTestCasesFromRequirement.RequirementId
            });

            // Saving happens before the event is published, and the unit is completed only after
            // both steps succeed.
            await _.SaveChangesAsync(CancellationToken);

            await PublishFromAsync<TestCasesUnassignedFromRequirement>(existingAssignments, dtr =>
            {
                dtr.RequirementId = unAssignTestCasesFromRequirement.RequirementId;
                // The event carries the requested ids, not only the matched ones; in the {A, B, C}
                // example it lists all three even though only A and C were unlinked.
                dtr.TestCaseIds = unAssignTestCasesFromRequirement.TestCaseIds;
            });
            await _.CompleteAsync(CancellationToken);
        }

        /// <summary>
        /// Applies the unlink command as an update of the requirement identified by its Id, with
        /// change tracking cancelled.
        /// </summary>
        public async Task UnlinkRequirementAsync(UnlinkRequirement unlinkRequirement)
        {
            var requirement = await UpdateEntityAsync(unlinkRequirement, unlinkRequirement.Id, cancelTracking: true);

            MapToDto(requirement);
        }

        public async Task UnlinkRequirementsFromDevOpsAsync(IEnumerable<Guid> requirementIdsToUnlink)
        {
            using var _ = CreateTransactionUow();

            // The query runs lazily when the loop enumerates it. Ids with no matching requirement
            // are skipped, and an empty id list changes nothing.
            var requirements = GetQueryable<RequirementEntity>().Where(r => requirementIdsToUnlink.Contains(r.Id));
            foreach (var requirement in requirements)
            {
                // Clearing the URL, link date and work item detaches the requirement from its
                // external item; SaveChangesAsync persists these changes on the entities loaded by
                // the loop.
                requirement.ExternalUrl = null;
                requirement.LinkDate = null;
                requirement.ExternalWorkItem = null;
            }

            await _.SaveChangesAsync(CancellationToken);
            await _.CompleteAsync(CancellationToken);
        }
    }
}
