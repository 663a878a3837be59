/*
 * Copies one requirement into a new requirement as a background task. ExecuteAsync first calls
 * AddTenantIdAndProjectId, then creates the target from the source, and every later step works on
 * that target's Id. Custom field values are always copied. Labels, test case assignments and
 * documents are copied only when the matching Includes flag is set. Any exception is logged with
 * the include flags and rethrown, and this class does not remove a target it has already created.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.TestManagementHub.Attachment.Abstractions.Services;
using UiPath.TestManagementHub.Common.BackgroundTasks;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.TestManagement.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Services;

namespace UiPath.TestManagementHub.TestManagement.BackgroundTasks;

/// <summary>
/// The handler name comes from nameof, so renaming the class also changes the name this handler is
/// registered under.
/// </summary>
[BackgroundTaskHandler(HandlerName)]
public class CloneRequirementBackgroundTaskHandler : BaseCloneBackgroundTaskHandler<Requirement>, IBackgroundTaskHandler<CloneBackgroundTaskArgs<Requirement>, CoreBackgroundTask>
{
    public const string HandlerName = nameof(CloneRequirementBackgroundTaskHandler);
    private readonly ILogger<CloneRequirementBackgroundTaskHandler> _logger;
    private readonly IRequirementService _requirementService;

    public CloneRequirementBackgroundTaskHandler(ILogger<CloneRequirementBackgroundTaskHandler> logger, IServiceScopeFactory serviceScopeFactory, IObjectLabelService objectLabelService, IRequirementService requirementService, ICustomFieldValueService customFieldValueService, IServiceProxy<IAttachmentService> attachmentServiceProxy)
    : base(serviceScopeFactory, objectLabelService, customFieldValueService, attachmentServiceProxy)

    {
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        _requirementService = requirementService ?? throw new ArgumentNullException(nameof(requirementService));
    }

    public async Task<BackgroundTaskResult> ExecuteAsync(CloneBackgroundTaskArgs<Requirement> args, CoreBackgroundTask backgroundTask, CancellationToken ct = default)
    {
        _logger.LogInformation("{HandlerName} started. Clone Requirement Id: {args.SourceId}", HandlerName, args.SourceId);

        // This runs before the try block, so an exception here propagates without the error log
        // written by the catch below.
        await AddTenantIdAndProjectId(args.TenantId, args.ProjectId);

        try
        {
            // The clone must exist before anything else, because its Id is the key for every copy
            // step that follows.
            var target = await CloneRequirement(args);
            await CloneCustomfieldVaules(args, target.Id, ObjectType.Requirement);

            if (args.Includes.Labels)
            {
                await CloneLabels(args, target.Id, ObjectType.Requirement);
            }

            if (args.Includes.TestCaseAssignments)
            {
                await CloneTestCaseAssignments(args, target.Id);
            }

            if (args.Includes.Documents)
            {
                await CloneDocuments(args, target.Id);
            }

            _logger.LogInformation("{HandlerName} finished. Clone Requirement Id: {args.SourceId}", HandlerName, args.SourceId);

            return BackgroundTaskResult.Ok;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex,
                "Failed to Clone Requirement, SourceId={}, Labels={}, Documents={}, TestCaseAssignments={}",
                args.SourceId, args.Includes.Labels, args.Includes.Documents, args.Includes.TestCaseAssignments);
            // Rethrowing hands the failure to the caller instead of turning it into a result, so
            // BackgroundTaskResult.Ok is returned only when every step has finished.
            throw;
        }
    }

    /// <summary>
    /// Only Description is taken from the source. The name, correlation id and project come from
    /// args, so the clone can carry a new name and be placed in args.ProjectId.
    /// </summary>
    public async Task<RequirementDto> CloneRequirement(CloneBackgroundTaskArgs<Requirement> args)
    {
        var source = await _requirementService.GetByIdAsync(args.SourceId);
        var command = new CreateRequirement
        {
            Name = args.Name,
            Description = source.Description,
            CorrelationId = args.CorrelationId,
            ProjectId = args.ProjectId,
        };
        var target = await _requirementService.CreateAsync(command);
        return target;
    }

    /// <summary>
    /// Reads the source's assigned test case ids and assigns all of them to the target in a single
    /// call, and a null or empty result makes no call. For example, three assigned ids give one
    /// command whose TestCaseIds holds those three ids and whose RequirementId is targetId.
    /// </summary>
    public async Task CloneTestCaseAssignments(CloneBackgroundTaskArgs<Requirement> args, Guid targetId)
    {
        var assignedTestcases = await _requirementService.GetAssignedTestCaseIdsAsync(args.SourceId);

        if (assignedTestcases?.Any() ?? false)
        {
            var assignmentCmd = new AssignTestCasesToRequirement
            {
                RequirementId = targetId,
                TestCaseIds = assignedTestcases.ToArray()
            };
            await _requirementService.AssignTestCaseAsync(assignmentCmd);
        }
    }
}
