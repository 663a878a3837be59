/*
 * Produces the failure rate report. It resolves the requesting user, then opens an operation scope
 * carrying tenant, project, the user when found, and the request id as correlation id. Inside that
 * scope it processes test executions into the context and runs each section builder the factory
 * returns for the report type. It then stores the assembled report as a JSON attachment. The
 * finished update runs in a finally block, so the request is marked Completed or Failed even when
 * a step throws. Errors are recorded on the context rather than rethrown.
 */
using System.Collections.Concurrent;
using System.Runtime.ExceptionServices;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Reporting.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.Reporting.Abstractions.DTOs;
using UiPath.TestManagementHub.WebApiCommon;

namespace UiPath.TestManagementHub.Reporting.Insights.Impl.InsightsRequestHandlers.TestResults;

public class TestResultsFailedTestsInsightsRequestHandler
    : TestResultsInsightsRequestHandlerBase<TestResultsFailedTestsInsightsRequestHandler>
{
    private readonly IInsightsRequestHandlerFactory _insightsRequestHandlerFactory;

    public TestResultsFailedTestsInsightsRequestHandler(InsightsRequestUtilities<TestResultsFailedTestsInsightsRequestHandler> insightsReportUtilities,
        IInsightsRequestHandlerFactory insightsRequestHandlerFactory)
        : base(insightsReportUtilities)
    {
        _insightsRequestHandlerFactory = insightsRequestHandlerFactory;
    }

    public override string Title => "Failure Rate Report";
    public override string Description =>
        "This report explores test cases that fail consistently, helping you pinpoint areas for improvement.";

    protected override string InsightsRequestHandlerName => nameof(TestResultsFailedTestsInsightsRequestHandler);

    public override async Task HandleRequestAsync(InsightsRequestApiDto request, InsightsRequestContext context)
    {
        InsightsRequestExecutionStarted(request);

        // Starts the heartbeat manager that UpdateExecutionStatusAsync consults before each
        // progress write.
        HeartBeatManager.Start();

        UserContext? user = null;
        Exception? userLookupError = null;
        // The user is looked up before the scope is opened so it can be added to the scope. A
        // failure is held rather than thrown, so it can be rethrown inside the try below and end
        // as a Failed request.
        try
        {
            // A null CreatedBy makes Value throw here, and that error is captured the same way as
            // a lookup failure.
            user = await GetUserContextAsync(request.CreatedBy.Value);
        }
        catch (Exception e)
        {
            userLookupError = e;
        }

        using (OperationContextAccessor.SetScoped(r =>
        {
            var scope = r.WithTenant(request.TenantId)
                .WithProject(request.ProjectId);
            // When the lookup failed, the scope is built without a user context.
            if (user is not null)
            {
                scope.WithUserContext(user);
            }
            scope.WithCorrelationId(request.Id);
        }))
        {
            try
            {
                // Runs before the held error is rethrown, so the context collections exist even on
                // the failure path.
                InitializeContextProperties(context);

                if (userLookupError is not null)
                {
                    // ExceptionDispatchInfo rethrows with the original stack trace. On this path
                    // the request never gets an InProgress update and goes straight to Failed.
                    ExceptionDispatchInfo.Capture(userLookupError).Throw();
                }

                await UpdateExecutionStartedAsync(request);

                await ProcessTestExecutionsAsync(request, context);

                await UpdateExecutionStatusAsync(request);

                var reportDto = GetInitializedReportDto(request);
                // Sections are appended in the order the factory returns them, and builders that
                // return null add nothing.
                await BuildReportSectionsAsync(request, context, reportDto);

                await UpdateExecutionStatusAsync(request);

                var attachment = await AddInsightsJsonAsAttachment(reportDto, request);
                context.AttachmentId = attachment.Id;
                context.InsightsReportFileName = attachment.FileName;
            }
            catch (Exception e)
            {
                context.IsError = true;
                context.ErrorMessage = e.GetDetails(int.MaxValue);
                Logger.LogError(e, "Error in {HandlerName} for RequestId: {Id}, Error: {Error}",
                    InsightsRequestHandlerName, request.Id, context.ErrorMessage);
            }
            finally
            {
                // If this update itself throws, the exception leaves the method and the finish log
                // line below is not written.
                await UpdateExecutionFinishedAsync(request, context);
            }
        }

        InsightsRequestExecutionFinished(request);
    }

    protected override void InitializeContextProperties(InsightsRequestContext context)
    {
        context.AccumulatedTestCaseResults = new AccumulatedTestCaseResultsDto();
        context.TestCaseLogErrors = new List<TestCaseLogErrorDto>();
        context.TestCaseResultsByTestCaseId = new Dictionary<Guid, AccumulatedTestCaseResultsDto>();
        context.AccumulatedTestExecutionResults = new AccumulatedTestExecutionResultsDto();
    }

    private async Task BuildReportSectionsAsync(InsightsRequestApiDto request, InsightsRequestContext context,
        InsightsReportDto reportDto)
    {
        var sectionBuilders = _insightsRequestHandlerFactory.GetInsightsReportSectionBuilders(request.ReportType);

        foreach (var sectionBuilder in sectionBuilders)
        {
            var reportSection = await sectionBuilder.BuildSectionAsync(request, context);

            if (reportSection is not null)
            {
                reportDto.Sections.Add(reportSection);
            }
        }
    }

    /// <summary>
    /// Title and Description come from this handler's fixed texts. The sections list starts empty
    /// and is filled by BuildReportSectionsAsync.
    /// </summary>
    private InsightsReportDto GetInitializedReportDto(InsightsRequestApiDto request)
    {
        return new InsightsReportDto
        {
            Description = Description,
            ReportType = request.ReportType,
            Title = Title
        };
    }

    private async Task<UserContext> GetUserContextAsync(Guid userId)
    {
        var userDto = await UserAuthService.GetUserByIdAsync(userId);

        // IdentityProviderId.Value throws when the user has no identity provider id, which
        // surfaces as a held lookup error and a Failed request.
        return new UserContext
        {
            UserId = userDto.Id,
            IdentityProviderId = userDto.IdentityProviderId.Value
        };
    }
}
