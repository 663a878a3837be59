/*
 * Unlinks test cases from a set of requirements and applies updates to a single requirement.
 * UnlinkTestCases opens a transactional unit of work, loads the requirements whose ids were passed
 * in, and clears their test case relationships in memory. It then completes the unit of work once,
 * after all of them have been changed, so the edits are committed together. UpdateRequirement
 * hands the update command to the base class's entity update helper and maps the entity it returns
 * to a DTO.
 */
using AutoMapper;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Options;
using Microsoft.IdentityModel.Tokens;
using System.Linq.Dynamic.Core;
using System.Net.Http.Headers;
using System.Web;
using UiPath.TestManagementHub.Attachment.Abstractions.DTOs;
using UiPath.TestManagementHub.Attachment.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.Common.CompressionService;
using UiPath.TestManagementHub.Common.HttpContextService;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Abstractions;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Abstractions.Commands;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Abstractions.DTOs;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Abstractions.Query;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.Filters;
using UiPath.TestManagementHub.TestManagement.Abstractions.QueryEntities;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Abstractions.Utils;
using UiPath.TestManagementHub.TestManagement.Domain;
using UiPath.TestManagementHub.TestManagement.Domain.States;
using UiPath.TestManagementHub.TestManagement.Extensions;
using UiPath.TestManagementHub.TestManagement.Filters;
using UiPath.TestManagementHub.TestManagement.Persistence;
using UiPath.TestManagementHub.TestManagement.Services.ServiceProxies.TestSetExecutionResults;
using UiPath.TestManagementHub.UserManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.WebApiCommon.Constants;
using UiPath.TestManagementHub.WebApiCommon.Service;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Orchestrator.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Query;
using UiPath.TestManagementHub.Platform.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.SimpleServiceBus.Abstraction;
using UiPath.TestManagementHub.TestManagement.Abstractions.Converters;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Common.Configuration;
using Microsoft.Extensions.Configuration;
using DocumentFormat.OpenXml.Spreadsheet;
using DocumentFormat.OpenXml.Drawing;
using UiPath.TestManagementHub.TestManagement.Abstractions.Extensions;
using UiPath.Platform.ResourceHandling;
using UiPath.TestManagementHub.Common.Constants;
using UiPath.TestManagementHub.Common.Exceptions.Http;
using UiPath.TestManagementHub.Notification.Abstractions.DTOs;
using UiPath.TestManagementHub.Notification.Abstractions.ServiceInterfaces;
using UiPath.Scheduler.Core.Utils;
using UiPath.TestManagementHub.TestManagement.Abstractions.QueryBuilders;
using UiPath.TestManagementHub.TestManagement.Services.WorkItemsCloning;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.TestManagement.Domain.Types;
using UiPath.TestManagementHub.UserManagement.Abstractions.DTOs;
using HttpMethod = UiPath.TestManagementHub.Common.Services.HttpMethod;
using UiPath.TestManagementHub.TestManagement.Services.Impl;
using UiPath.TestManagementHub.Connectors;
using UiPath.TestManagementHub.TestManagement.Abstractions.Query;
using Microsoft.AspNetCore.Mvc;
using Array = System.Array;
using UiPath.TestManagementHub.Common.Utils;
using DocumentFormat.OpenXml.ExtendedProperties;
using UiPath.TestManagementHub.Attachment.Abstractions;
using UiPath.TestManagementHub.TestManagement.Abstractions;
using UiPath.TestManagementHub.Orchestrator.Abstractions;
using UiPath.TestManagementHub.TestManagement.Abstractions.Rbac;
using UiPath.TestManagementHub.TestManagement.Services.Mappings;
using UiPath.TestManagementHub.TestManagement.Services.ServiceProxies.Integrations;
using UiPath.TestManagementHub.SimpleServiceBus.Messages;
using UiPath.TestManagementHub.TestManagement.Abstractions.NotificationService;
using UiPath.TestManagementHub.TestManagement.Persistence.Exceptions;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs.Jobs;
using UiPath.TestManagementHub.TestManagement.Common.Extensions;
using UiPath.TestManagementHub.TestManagement.Abstractions.Queue;
using DocumentFormat.OpenXml.Drawing.Diagrams;
using Microsoft.AspNetCore.Mvc.ModelBinding.Validation;
using UiPath.TestManagementHub.TestManagement.Services.Caching;
using Microsoft.Extensions.Caching.Memory;
using UiPath.TestManagementHub.TestManagement.Services.Cache.Abstractions;
using UiPath.TestManagementHub.Platform.Abstractions;
using System.Data.Common;
using Microsoft.Data.SqlClient;
using UiPath.TestManagementHub.Platform.Abstractions.QueryEntities;
using UiPath.Platform.Rbac;
using UiPath.TestManagementHub.TestManagement.Abstractions.ISendQueue;
using UiPath.TestManagementHub.TestManagement.Abstractions.Send;
using UiPath.Platform.Rbac.Contracts;
using Microsoft.IdentityModel.Abstractions;
using DocumentFormat.OpenXml.VariantTypes;
using Microsoft.AspNetCore.Http.Features;
using DocumentFormat.OpenXml.Wordprocessing;
using Microsoft.Extensions.Primitives;
using UiPath.TestManagementHub.Connectors.Abstractions.DTOs;
using System.Security.Principal;
using UiPath.TestManagementHub.Notification.Abstractions.Enums;
using UiPath.TestManagementHub.TestManagement.Services.Hints;
using UiPath.TestManagementHub.UserManagement.Abstractions.Models;
using UiPath.TestManagementHub.TestManagement.Abstractions.Enums;
using UiPath.TestManagementHub.Orchestrator;
using UiPath.TestManagementHub.TestManagement.Abstractions.Import;
using UiPath.TestManagementHub.TestManagement.Services.InternalAgent.Abstractions;

namespace UiPath.TestManagementHub.TestManagement.Services.Impl;

public partial class RequirementService : BaseEntityWithIdService<TestManagementDbContext, RequirementEntity, RequirementDto>,
IRequirementService, ICloneService<CloneRequirement>
{
    /// <summary>
    /// Ids that match no requirement are ignored, and a repeated id still selects its requirement
    /// only once because the filter uses Contains. An empty input loads nothing, and the unit of
    /// work completes with no changes.
    /// </summary>
    public async Task UnlinkTestCases(IEnumerable<Guid> requirementIdsToUnlink)
    {
        // The unit of work is created before the query so that loading and mutating happen inside
        // it. An exception in the query or the loop skips CompleteAsync below, so completion is
        // reached only when every requirement was processed.
        using var unitOfWork = CreateTransactionUow();
        // ForEachAsync streams the matching entities and runs the callback on each one. No write
        // is issued inside the loop; the edits stay on the loaded entities until the unit of work
        // completes.
        await GetQueryable()
            .Where(x => requirementIdsToUnlink.Contains(x.Id))
            .ForEachAsync(r =>
            {
                // Both the link collection and the test case navigation are cleared, so neither
                // relationship to test cases is left on the requirement. For example, a
                // requirement linked to three test cases ends with both collections empty.
                r.TestCaseLinks.Clear();
                r.TestCases.Clear();
                // With no test cases left, nothing covers the requirement, so the status is set to
                // Uncovered whatever it was before, including for a requirement that had no links.
                r.CoverageStatus = RequirementCoverageStatus.Uncovered;
            }, CancellationToken);
        // Completion runs once, after the whole loop, so all selected requirements are handled as
        // one unit instead of one completion per requirement. The request's cancellation token is
        // passed here as well as to the loop.
        await unitOfWork.CompleteAsync(CancellationToken);
    }

    /// <summary>
    /// The id of the requirement to change is read from the command itself rather than passed as a
    /// separate argument.
    /// </summary>
    public async Task<RequirementDto> UpdateRequirement(UpdateRequirement updateRequirement)
    {
        // The update command, its Id and the flag true are passed to the base update helper, which
        // returns the entity.
        var entity = await UpdateEntityAsync(updateRequirement, updateRequirement.Id, true);
        // The DTO is mapped from the entity returned by the update, so it reflects the
        // requirement's state after the changes rather than the incoming command.
        return MapToDto(entity);
    }
}
