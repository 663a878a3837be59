/*
 * Copies one test case, with its manual steps, into a new test case as a background task.
 * ExecuteAsync creates the target first and passes its Id to every later step. Custom field values
 * and manual test steps are always copied. Labels, requirement assignments and documents are
 * copied only when the matching Includes flag is set. Requirement links are written through the
 * requirement service by adding the target to each requirement the source belongs to. Any
 * exception is logged with the include flags and rethrown.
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
/// The handler name comes from nameof, so renaming the class changes the name this handler is
/// registered under.
/// </summary>
[BackgroundTaskHandler(HandlerName)]
public class CloneTestCaseBackgroundTaskHandler : BaseCloneBackgroundTaskHandler<TestCase>, IBackgroundTaskHandler<CloneBackgroundTaskArgs<TestCase>, CoreBackgroundTask>
{
    public const string HandlerName = nameof(CloneTestCaseBackgroundTaskHandler);
    private readonly ILogger<CloneTestCaseBackgroundTaskHandler> _logger;
    private readonly IRequirementService _requirementService;
    private readonly ITestCaseService _testCaseService;
    private readonly ITestStepService _testStepService;

    public CloneTestCaseBackgroundTaskHandler(ILogger<CloneTestCaseBackgroundTaskHandler> logger, ITestCaseService testCaseService, IRequirementService requirementService,
                ITestStepService testStepService, IServiceScopeFactory serviceScopeFactory, IObjectLabelService objectLabelService, ICustomFieldValueService customFieldValueService,
                IServiceProxy<IAttachmentService> attachmentServiceProxy)
            : base(serviceScopeFactory, objectLabelService, customFieldValueService, attachmentServiceProxy)

    {
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        _testCaseService = testCaseService ?? throw new ArgumentNullException(nameof(testCaseService));
        _requirementService = requirementService ?? throw new ArgumentNullException(nameof(requirementService));
        _testStepService = testStepService ?? throw new ArgumentNullException(nameof(testStepService));
    }

    public async Task<BackgroundTaskResult> ExecuteAsync(CloneBackgroundTaskArgs<TestCase> args, CoreBackgroundTask backgroundTask, CancellationToken ct = default)
    {
        _logger.LogInformation("{HandlerName} started. Clone TestCase Id: {args.SourceId}", HandlerName, args.SourceId);

        // This runs before the try block, so an exception here propagates without the error log
        // written by the catch below.
        await AddTenantIdAndProjectId(args.TenantId, args.ProjectId);

        try
        {
            var target = await CloneTestcase(args);
            await CloneCustomfieldVaules(args, target.Id, ObjectType.TestCase);
            // Manual steps are copied with no Includes check, unlike labels, requirement
            // assignments and documents.
            await CloneManualTestSteps(args, target.Id);

            if (args.Includes.Labels)
            {
                await CloneLabels(args, target.Id, ObjectType.TestCase);
            }
            if (args.Includes.AssignmentToRequirements)
            {
                await CloneAssignmentToRequirements(args, target.Id);
            }

            if (args.Includes.Documents)
            {
                await CloneDocuments(args, target.Id);
            }

            _logger.LogInformation("{HandlerName} finished. Clone TestCase Id: {args.SourceId}", HandlerName, args.SourceId);

            return BackgroundTaskResult.Ok;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex,
                "Failed to Clone TestCase, SourceId={}, Labels={}, Documents={}, AssignmentToRequirements={}",
                args.SourceId, args.Includes.Labels, args.Includes.Documents, args.Includes.AssignmentToRequirements);
            // Rethrowing hands the failure to the caller, so BackgroundTaskResult.Ok is returned
            // only when every step has finished.
            throw;
        }
    }

    /// <summary>
    /// Description and Version are taken from the source. The name, correlation id and project come
    /// from args.
    /// </summary>
    public async Task<TestCaseDto> CloneTestcase(CloneBackgroundTaskArgs<TestCase> args)
    {
        var source = await _testCaseService.GetByIdAsync(args.SourceId);
        var command = new CreateTestCase
        {
            Name = args.Name,
            Description = source.Description,
            CorrelationId = args.CorrelationId,
            ProjectId = args.ProjectId,
            Version = source.Version
        };
        var target = await _testCaseService.CreateAsync(command);
        return target;
    }

    /// <summary>
    /// A null or empty step list makes no call. Every new step points at targetId and keeps the
    /// source step's OrderNo, action type, clipboard data, description and expected result, so
    /// source steps numbered 1, 2 and 3 are sent as 1, 2 and 3 in that order.
    /// </summary>
    public async Task CloneManualTestSteps(CloneBackgroundTaskArgs<TestCase> args, Guid targetId)
    {
        var testSteps = await _testStepService.GetByTestCaseIdAsync(args.SourceId);

        if (testSteps?.Any() ?? false)
        {
            // The bulk create numbers the steps in list order, so they are listed in the source's
            // order (the query gives them in no set order). The query runs lazily inside CreateAllAsync.
            var createTestStep = testSteps.OrderBy(ts => ts.OrderNo).Select(ts => new CreateTestStep
            {
                TestCaseId = targetId,
                OrderNo = ts.OrderNo,
                ActionType = ts.ActionType,
                ClipboardData = ts.ClipboardData,
                Description = ts.Description,
                ExpectedResult = ts.ExpectedResult
            });
            await _testStepService.CreateAllAsync(targetId, createTestStep);
        }
    }

    /// <summary>
    /// Works in the reverse direction from the requirement handler: it makes one
    /// AssignTestCaseAsync call per requirement the source belongs to, and each call adds only the
    /// target. For example, a source in requirements A and B gives two calls, each with TestCaseIds
    /// holding just targetId. Null or empty ids make no call.
    /// </summary>
    public async Task CloneAssignmentToRequirements(CloneBackgroundTaskArgs<TestCase> args, Guid targetId)
    {
        var requirementIds = await _testCaseService.GetAssignedRequirementIdsAsync(args.SourceId);
        // One single-element array is built once, before the emptiness check, and every command in
        // the loop shares it.
        var testcaseid = new Guid[] { targetId };
        if (requirementIds?.Any() ?? false)
        {
            foreach (var requirementId in requirementIds)
            {
                var assignmentCmd = new AssignTestCasesToRequirement
                {
                    RequirementId = requirementId,
                    CorrelationId = args.CorrelationId,
                    TestCaseIds = testcaseid
                };
                // The calls run one after another. If one throws, the requirements handled earlier
                // in the loop already hold the target.
                await _requirementService.AssignTestCaseAsync(assignmentCmd);
            }
        }
    }
}
