/*
 * Builds the common machinery for insights request handlers. All services come from one shared
 * utilities object. The class writes start and finish log lines, updates the stored insights
 * request's status and timestamps, and uploads a generated report as a hidden JSON attachment on
 * the request's project. The derived handler shown calls these helpers in a fixed order: mark
 * started, send throttled progress updates, upload the report, then mark finished. The outcome of
 * the run is read from the InsightsRequestContext that handler fills in.
 */
using System.Globalization;
using AutoMapper;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.AISolutions.Abstractions.Services;
using UiPath.TestManagementHub.Attachment.Abstractions.Commands;
using UiPath.TestManagementHub.Attachment.Abstractions.DTOs;
using UiPath.TestManagementHub.Attachment.Abstractions.Services;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.HeartBeatManager;
using UiPath.TestManagementHub.Common.Helper;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Services;
using UiPath.TestManagementHub.Reporting.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.Reporting.Abstractions.Commands;
using UiPath.TestManagementHub.Reporting.Abstractions.DTOs;
using UiPath.TestManagementHub.Reporting.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.UserManagement.Abstractions.Services;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Service;

namespace UiPath.TestManagementHub.Reporting.Insights.Impl.InsightsRequestHandlers;

/// <summary>
/// The self-referencing constraint makes Logger an ILogger&lt;T&gt;, so log entries are categorized
/// under the concrete handler type rather than the base.
/// </summary>
public abstract class InsightsRequestHandlerBase<T>
    : IInsightsRequestHandler<T>
    where T : class, IInsightsRequestHandler<T>
{
    /// <summary>
    /// Every protected service property below delegates to this object, so handlers take a single
    /// constructor dependency instead of one per service.
    /// </summary>
    private readonly InsightsRequestUtilities<T> _insightsReportUtilities;

    public abstract string Title { get; }
    public abstract string Description { get; }

    /// <summary>
    /// Derived handlers reset the per-request collections on the context here before any processing
    /// writes to them.
    /// </summary>
    protected abstract void InitializeContextProperties(InsightsRequestContext context);

    /// <summary>
    /// Fills the HandlerName placeholder in the start, finish and error log messages.
    /// </summary>
    protected abstract string InsightsRequestHandlerName { get; }

    protected InsightsRequestHandlerBase(InsightsRequestUtilities<T> insightsReportUtilities)
    {
        _insightsReportUtilities = insightsReportUtilities;
    }

    protected IUserAuthQueryService UserAuthService => _insightsReportUtilities.UserAuthService;

    protected ILlmGatewayService LlmGatewayService => _insightsReportUtilities.LlmGatewayService;

    protected InsightsConfiguration InsightsConfiguration => _insightsReportUtilities.InsightsConfiguration;

    protected IOperationContextAccessor OperationContextAccessor => _insightsReportUtilities.OperationContextAccessor;

    protected IInsightsService InsightsService => _insightsReportUtilities.InsightsService;

    protected IMapper Mapper => _insightsReportUtilities.Mapper;

    protected ILogger<T> Logger => _insightsReportUtilities.Logger;

    protected IServiceProvider ServiceProvider => _insightsReportUtilities.ServiceProvider;

    protected IApplicationRoutingService ApplicationRoutingService => _insightsReportUtilities.ApplicationRoutingService;

    protected IAttachmentService AttachmentService => _insightsReportUtilities.AttachmentService;

    protected IHeartBeatManager HeartBeatManager => _insightsReportUtilities.HeartBeatManager;

    public abstract Task HandleRequestAsync(InsightsRequestApiDto request, InsightsRequestContext context);

    protected void InsightsRequestExecutionStarted(InsightsRequestApiDto request)
    {
        Logger.LogInformation("{HandlerName} started execution. Insights Request Id: {Id}.",
            InsightsRequestHandlerName, request.Id);
    }

    protected void InsightsRequestExecutionFinished(InsightsRequestApiDto request)
    {
        Logger.LogInformation("{HandlerName} finished execution. Insights Request Id: {Id}.",
            InsightsRequestHandlerName, request.Id);
    }

    /// <summary>
    /// Serializes the report with ToString into a stream and stores it as a hidden attachment,
    /// retrying the upload through Retry.IfThrowsAsync. The attachment is written from inside the
    /// retried lambda and returned after it.
    /// </summary>
    protected async Task<AttachmentDto> AddInsightsJsonAsAttachment(InsightsReportDto insightsReportOutput,
        InsightsRequestApiDto insightsRequest)
    {
        AttachmentDto attachment = null;

        // The using declaration keeps the stream open until the method returns, so every retry
        // attempt reads the same stream.
        using var insights = insightsReportOutput.ToString().ToStream();

        var attachmentCommand = new CreateAttachment
        {
            AttachmentSource = UiPath.TestManagementHub.Attachment.Abstractions.Enums.AttachmentSource.Generated,
            CreatedFromProjectImport = false,
            FileExtension = ".json",
            FileName = GetInsightsReportFileName(insightsRequest),
            ObjectId = insightsRequest.ProjectId,
            Stream = insights,
            ObjectType = ObjectType.Project,
            UserId = insightsRequest.CreatedBy,
            IsHidden = true
        };

        await Retry.IfThrowsAsync(async () =>
        {
            // Rewinds before each attempt, because an earlier failed attempt may have advanced the
            // position; without this a retry could upload truncated or empty content.
            insights.Position = 0;
            // .json is passed as the only entry in the extension list given to the attachment
            // service.
            attachment = await AttachmentService.HandleStreamAsync(attachmentCommand,
                [".json"],
                insightsRequest.ProjectId);
        }, Logger);
        return attachment;
    }

    /// <summary>
    /// Looks up the file-name template for the request's report type and fills it with the current
    /// UTC time, formatted with underscores as year_month_day_hour_minute_second, using invariant
    /// culture.
    /// </summary>
    private static string GetInsightsReportFileName(InsightsRequestApiDto request) =>
        string.Format(
            CultureInfo.InvariantCulture,
            Constants.InsightsReportFileNameMap[request.ReportType],
            DateTime.UtcNow.ToString("yyyy_MM_dd_HH_mm_ss", CultureInfo.InvariantCulture)
        );

    /// <summary>
    /// Sets the status to InProgress and stamps the start time. It returns the DTO the service
    /// gives back, which the handler shown ignores.
    /// </summary>
    protected async Task<TReq> UpdateExecutionStartedAsync<TReq>(TReq request)
        where TReq : InsightsRequestApiDto
    {
        var updateCommand = new UpdateInsightsRequest
        {
            Id = request.Id,
            Status = Status.InProgress,
            ExecutionStarted = DateTime.UtcNow
        };

        var res = await InsightsService.UpdateInsightsRequestAsync<TReq>(updateCommand);

        return res;
    }

    protected async Task UpdateExecutionStatusAsync<TReq>(TReq request)
        where TReq : InsightsRequestApiDto
    {
        // Writes only when the heartbeat manager allows it, which throttles progress writes. The
        // update only repeats InProgress, so it acts as a keep-alive rather than a state change.
        if (HeartBeatManager.ShouldSendHeartBeat())
        {
            var updateCommand = new UpdateInsightsRequest
            {
                Id = request.Id,
                Status = Status.InProgress
            };

            await InsightsService.UpdateInsightsRequestAsync<TReq>(updateCommand);
        }
    }

    protected async Task<TReq> UpdateExecutionFinishedAsync<TReq>(TReq request, InsightsRequestContext context)
        where TReq : InsightsRequestApiDto
    {
        var updateJobCommand = new UpdateInsightsRequest
        {
            Id = request.Id,
            ExecutionFinished = DateTime.UtcNow
        };

        // A failed run records only the Failed status and finish time. Attachment id and file name
        // are copied from the context only on success.
        if (context.IsError)
        {
            updateJobCommand.Status = Status.Failed;
        }
        else
        {
            updateJobCommand.AttachmentId = context.AttachmentId;
            updateJobCommand.FileName = context.InsightsReportFileName;
            updateJobCommand.Status = Status.Completed;
        }

        var res = await InsightsService.UpdateInsightsRequestAsync<TReq>(updateJobCommand);
        return res;
    }
}
