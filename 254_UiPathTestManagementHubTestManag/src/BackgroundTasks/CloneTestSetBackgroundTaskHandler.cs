/*
 * Copies one test set into a new test set as a background task. ExecuteAsync creates the target
 * first and passes its Id to each later step. Custom field values, the static list of assigned
 * test cases and the TestCasesByLabel filter are always copied. Labels and documents are copied
 * only when the matching Includes flag is set. The static list goes through the test set service
 * and the filter through the object filter service, so the clone gets both the fixed test case
 * list and the filter. Any exception is logged with the label and document flags and rethrown.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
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
using UiPath.TestManagementHub.TestManagement.Abstractions.Enums;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Services;

namespace UiPath.TestManagementHub.TestManagement.BackgroundTasks;

/// <summary>
/// The handler name comes from nameof, so renaming the class changes the name this handler is
/// registered under.
/// </summary>
[BackgroundTaskHandler(HandlerName)]
public class CloneTestSetBackgroundTaskHandler : BaseCloneBackgroundTaskHandler<CloneTestSetBackgroundTaskArgs>, IBackgroundTaskHandler<CloneBackgroundTaskArgs<CloneTestSetBackgroundTaskArgs>, CoreBackgroundTask>
{
    public const string HandlerName = nameof(CloneTestSetBackgroundTaskHandler);
    private readonly ILogger<CloneTestSetBackgroundTaskHandler> _logger;
    private readonly ITestSetService _testSetService;
    private readonly IObjectFilterService _objectFilterService;

    public CloneTestSetBackgroundTaskHandler(ILogger<CloneTestSetBackgroundTaskHandler> logger, ITestSetService testSetService, IObjectFilterService objectFilterService,
        IServiceScopeFactory serviceScopeFactory, IObjectLabelService objectLabelService, ICustomFieldValueService customFieldValueService, IServiceProxy<IAttachmentService> attachmentServiceProxy)
        : base(serviceScopeFactory, objectLabelService, customFieldValueService, attachmentServiceProxy)
    {
        _logger = logger;
        _testSetService = testSetService;
        _objectFilterService = objectFilterService;
    }

    public async Task<BackgroundTaskResult> ExecuteAsync(CloneBackgroundTaskArgs<CloneTestSetBackgroundTaskArgs> args, CoreBackgroundTask backgroundTask, CancellationToken ct = default)
    {
        _logger.LogInformation("{HandlerName} started. Clone TestCase Id: {args.SourceId}", HandlerName, args.SourceId);

        // This runs before the try block, so an exception here propagates without the error log
        // written by the catch below.
        await AddTenantIdAndProjectId(args.TenantId, args.ProjectId);

        try
        {
            var target = await CloneTestSet(args);
            // Custom fields and labels are stored under ObjectType.TestSet, the same type the filter
            // below uses.
            await CloneCustomfieldVaules(args, target.Id, ObjectType.TestSet);
            // Static and dynamic assignments are copied with no Includes check, the static list
            // first and then the filter.
            await CloneStaticTestCaseAssignmentsAsync(args, target.Id);
            await CloneDynamicTestCaseAssignmentsAsync(args, target.Id);

            if (args.Includes.Labels)
            {
                await CloneLabels(args, target.Id, ObjectType.TestSet);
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
                "Failed to Clone Testset, SourceId={}, Labels={}, Documents={}",
                args.SourceId, args.Includes.Labels, args.Includes.Documents);
            // Rethrowing hands the failure to the caller, so BackgroundTaskResult.Ok is returned
            // only when every step has finished.
            throw;
        }
    }

    /// <summary>
    /// Description and EnableCoverage are taken from the source, and the name, correlation id and
    /// project come from args. GetValueOrDefault turns a null EnableCoverage into its type's
    /// default, so the command always receives a value.
    /// </summary>
    public async Task<TestSetDto> CloneTestSet(CloneBackgroundTaskArgs<CloneTestSetBackgroundTaskArgs> args)
    {
        var source = await _testSetService.GetByIdAsync(args.SourceId);
        var command = new CreateTestSet
        {
            Name = args.Name,
            Description = source.Description,
            CorrelationId = args.CorrelationId,
            ProjectId = args.ProjectId,
            EnableCoverage = source.EnableCoverage.GetValueOrDefault()
        };
        var target = await _testSetService.CreateAsync(command);
        return target;
    }

    /// <summary>
    /// Copies the source's assigned ids into an array and sends them in one command with the target
    /// as TestSetId. When the source has no assigned test cases, one call is still made, with an
    /// empty array.
    /// </summary>
    public async Task CloneStaticTestCaseAssignmentsAsync(CloneBackgroundTaskArgs<CloneTestSetBackgroundTaskArgs> args, Guid targetId)
    {
        var assignedTestCaseIds = await _testSetService.GetAssignedTestCaseIdsAsync(args.SourceId);
        var assignedTestCaseIdArray = assignedTestCaseIds.ToArray();
        var command = new AssignTestCasesToTestSet { TestSetId = targetId, TestCaseIds = assignedTestCaseIdArray, CorrelationId = args.CorrelationId };
        await _testSetService.AssignTestCaseAsync(command);
    }

    /// <summary>
    /// Looks up only the source's filter of type TestCasesByLabel, and a null result means nothing
    /// is written. When a filter is found, its expression and type are copied onto a new filter
    /// owned by the target, with ObjectType.TestSet and the tenant and project taken from args.
    /// </summary>
    public async Task CloneDynamicTestCaseAssignmentsAsync(CloneBackgroundTaskArgs<CloneTestSetBackgroundTaskArgs> args, Guid targetId)
    {
        var filterDTO = await _objectFilterService.GetByObjectIdAndFilterTypeAsync(args.SourceId, FilterType.TestCasesByLabel);
        if (filterDTO != null)
        {
            var filterCommand = new Abstractions.Commands.AssignObjectFilter
            {
                CorrelationId = args.CorrelationId,
                FilterExpression = filterDTO.FilterExpression,
                FilterType = filterDTO.FilterType,
                ObjectId = targetId,
                ObjectType = ObjectType.TestSet,
                ProjectId = args.ProjectId,
                TenantId = args.TenantId
            };
            await _objectFilterService.AssignObjectFilterAsync(filterCommand);
        }
    }
}
