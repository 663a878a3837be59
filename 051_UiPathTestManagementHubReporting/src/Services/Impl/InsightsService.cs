/*
 * Stores insights report requests and, on creation, schedules a background handler for each one
 * and marks it Queued. A create first optionally deletes older requests of the same report type:
 * in-progress ones, and finished ones together with their stored attachments. Updates only
 * overwrite the fields a command actually supplies. A finished report is read back by resolving
 * the request's attachment and deserializing its stream. Listing applies the optional type, status
 * and ordering filters to one query before paging.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Options;
using System.Text;
using UiPath.TestManagementHub.Attachment.Abstractions.Commands;
using UiPath.TestManagementHub.Attachment.Abstractions.DTOs;
using UiPath.TestManagementHub.Attachment.Abstractions.Services;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Helper;
using UiPath.TestManagementHub.Common.PagingSorting;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.Reporting.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.Reporting.Abstractions.Commands;
using UiPath.TestManagementHub.Reporting.Abstractions.DTOs;
using UiPath.TestManagementHub.Reporting.Abstractions.RequestModels;
using UiPath.TestManagementHub.Reporting.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.Reporting.Domain;
using UiPath.TestManagementHub.Reporting.Persistence;
using UiPath.TestManagementHub.WebApiCommon.Service;
using UiPath.Scheduler.Core;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.TestManagementHub.Reporting.BackgroundTasks;
using UiPath.TestManagementHub.Common.Paging;
using UiPath.TestManagementHub.Common.Sorting;
using AutoMapper;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.Reporting.Services.Impl;

[UnitOfWork]
public class InsightsService : BaseEntityWithIdService<ReportingDbContext, InsightsRequestEntity, InsightsRequestApiDto>, IInsightsService
{
    /// <summary>
    /// Used to read a finished report's content and to delete attachments of overridden requests.
    /// </summary>
    private readonly IAttachmentService _attachmentService;
    /// <summary>
    /// Holds the options value read once at construction; its scheduling delay, retry count and
    /// timeout feed every enqueued handler task.
    /// </summary>
    private readonly InsightsConfiguration _configuration;
    private readonly IBackgroundTaskService<ReportingBackgroundTask> _backgroudTaskService;

    public InsightsService(
        IDbContextProvider<ReportingDbContext> dbContextProvider,
        IServiceUtilities<InsightsService> serviceUtilities,
        IAttachmentService attachmentService,
        IOptions<InsightsConfiguration> configuration,
        IBackgroundTaskService<ReportingBackgroundTask> backgroudTaskService)
        : base(dbContextProvider, serviceUtilities)
    {
        _attachmentService = attachmentService;
        _configuration = configuration.Value;
        _backgroudTaskService = backgroudTaskService;
    }

    /// <summary>
    /// Looks the entity up through the base service and maps it to the DTO type the caller asks
    /// for.
    /// </summary>
    public async Task<T> GetByIdAsync<T>(Guid id, bool throwIfNotFound = false) 
        where T : InsightsRequestDto
    {
        var reportEntity = await FindEntityByIdAsync(id, throwIfNotFound);

        return _mapper.Map<T>(reportEntity);
    }

    public async Task<T> CreateInsightsRequestAsync<T>(CreateInsightsRequest command)
        where T : InsightsRequestDto
    {
        // Creation runs OnBeforeCreateAndMap first, so any requested clean-up of older requests
        // happens before this row exists.
        var r = await CreateEntityAsync(command);

        var requestDto = MapToDto(r);

        // The background task is queued before the status becomes Queued. Its start is delayed by
        // ExecutionStartDurationInSeconds, so with 30 it runs no earlier than 30 seconds after
        // now.
        await EnqueueInsightsRequestHandlerTask(requestDto);

        // Only Id and Status are set; OnBeforeUpdateAndMap copies every other field from the
        // stored entity, so this update changes nothing but the status.
        var updateCommand = new UpdateInsightsRequest
        {
            Id = requestDto.Id,
            Status = Common.Enums.Status.Queued
        };
        return await UpdateInsightsRequestAsync<T>(updateCommand);
    }

    public async Task<T> UpdateInsightsRequestAsync<T>(UpdateInsightsRequest command) 
        where T : InsightsRequestDto
    {
        // Passing true means an unknown Id raises an error rather than returning null.
        var updatedReport = await UpdateEntityAsync(command, command.Id, true);

        return _mapper.Map<T>(updatedReport);
    }

    public async Task DeleteInsightsRequestAsync(DeleteInsightsRequest command)
    {
        await DeleteEntityAsync(command, command.Id, true);
    }

    public async Task<InsightsReportDto> GetInsightsReportAsync(Guid insightsId)
    {
        var reportEntity = await FindEntityByIdAsync(insightsId, false);
        // A request that exists but has no attachment yet gives the same not-found error as a
        // missing request.
        if (reportEntity == null || reportEntity.AttachmentId == null)
        {
            throw new CustomNotFoundException(ErrorCodes.NotFound_InsightsReport);
        }
        var attachmentDto = await _attachmentService.GetDownloadStreamForIdAsync(reportEntity.AttachmentId.Value);
        // The attachment stream is deserialized straight into the report DTO.
        return attachmentDto.Stream.ConvertToObject<InsightsReportDto>();
    }

    public async Task<PagingModel<T>> GetInsightsRequestsAsync<T>(InsightsFilteredRequestModel requestModel) where T : InsightsRequestDto
    {
        var entities = GetQueryable();

        // A null or empty type list applies no type filter; only a non-empty list narrows the
        // results.
        if (requestModel.InsightsReportTypes?.Any() == true 
            )
        {
            entities = entities.Where(entity => requestModel.InsightsReportTypes.Contains(entity.ReportType));
        }

        if (requestModel.Status.HasValue )
        {
            // Both sides are cast to int, so the match depends on the numeric value of the status
            // rather than on its enum type.
            entities = entities.Where(entity => (int) requestModel.Status.Value == (int) entity.Status);
        }
        
        // Without OrderBy the query keeps its default order before Skip and Top are applied.
        if (!requestModel.OrderBy.IsNullOrWhiteSpace())
        {
            entities = entities.Sort(requestModel.OrderBy);
        }

        return await PagingModel<T>.PagingSkipTakeAsync(_mapper, entities, requestModel.Top, requestModel.Skip, CancellationToken);
    }

    public Task<InsightsReportDownloadDto> DownloadInsightsReportAsync(Guid insightsId)
    {
        var report = new InsightsReportDownloadDto
        {
            Id = insightsId, 
            FileName = "TestFile.json", 
            Contents = Encoding.ASCII.GetBytes("Test Data") 
        };
        return Task.FromResult(report);
    }

    protected override async Task OnBeforeCreateAndMap(InsightsRequestEntity entity, ICommand command)
    {
        if (command is CreateInsightsRequest createCommand)
        {
            // Both clean-ups run before the new entity is created, so the new request is never
            // among the rows they delete. In-progress requests (Queued or InProgress) are discarded
            // first, then finished ones (Completed or Failed) of the same report type.
            await HandleDiscardInProgressAsync(createCommand);

            await HandleOverrideExistingAsync(createCommand);
        }
        await base.OnBeforeCreateAndMap(entity, command);
    }

    protected override Task OnBeforeUpdateAndMap(InsightsRequestEntity entity, ICommand command)
    {
        var updateCommand = command as UpdateInsightsRequest;
        // Each null field falls back to the stored value, so a command that sets only Status keeps
        // ExecutionStarted, ExecutionFinished and AttachmentId as they were.
        updateCommand.Status ??= entity.Status;
        updateCommand.ExecutionStarted ??= entity.ExecutionStarted;
        updateCommand.ExecutionFinished ??= entity.ExecutionFinished;
        updateCommand.AttachmentId ??= entity.AttachmentId;

        // A blank file name counts as not supplied, so whitespace never replaces the stored name.
        if (updateCommand.FileName.IsNullOrWhiteSpace())
        {
            updateCommand.FileName = entity.FileName;
        }
        return base.OnBeforeUpdateAndMap(entity, command);
    }

    private async Task HandleOverrideExistingAsync(CreateInsightsRequest command)
    {
        if (command.OverrideExistingReport)
        {
            // Only Completed and Failed requests of the same report type are matched; Queued and
            // InProgress rows are left to HandleDiscardInProgressAsync.
            var insightsRequests = GetQueryable()
                .Where(insightRequest =>
                    insightRequest.ReportType == command.ReportType
                        && (insightRequest.Status == Common.Enums.Status.Completed 
                            || insightRequest.Status == Common.Enums.Status.Failed)
                         );
            // Attachment ids are read before the rows are deleted; once the rows are gone the same
            // query would return nothing. Rows without an attachment are skipped.
            var insightAttachmentIds = await insightsRequests
                .Select(request => request.AttachmentId)
                .Where(attId => attId.HasValue)
                .ToListAsync(CancellationToken);
            await DeleteInsightsRequestsAsync(insightsRequests);
            // Attachments are deleted one by one only after the request rows have been saved as
            // removed.
            foreach (var insightAttachmentId in insightAttachmentIds)
            {
                await _attachmentService.DeleteAsync(new DeleteAttachment() { Id = insightAttachmentId.Value });
            }
        }
    }

    private async Task HandleDiscardInProgressAsync(CreateInsightsRequest command)
    {
        if (command.DiscardInProgressRequests)
        {
            var insightsRequests = GetQueryable()
                .Where(insightRequest =>
                    insightRequest.ReportType == command.ReportType
                        && (insightRequest.Status == Common.Enums.Status.InProgress
                            || insightRequest.Status == Common.Enums.Status.Queued)
                );

            // Attachments of these requests are not touched here; only the request rows are
            // removed.
            await DeleteInsightsRequestsAsync(insightsRequests);
        }
    }

    /// <summary>
    /// RemoveRange enumerates the query, loading the matching rows so they can be tracked for
    /// removal, and SaveChangesAsync then writes the deletes before the caller goes on.
    /// </summary>
    private async Task DeleteInsightsRequestsAsync(IQueryable<InsightsRequestEntity> insightsRequests)
    {
        var dbContext = GetDbContext();

        dbContext.RemoveRange(insightsRequests);

        await dbContext.SaveChangesAsync(CancellationToken);
    }

    private async Task EnqueueInsightsRequestHandlerTask(InsightsRequestApiDto requestDto)
    {
        // The whole enqueue is retried on exceptions, with failures logged through the service
        // logger.
        await Retry.IfThrowsAsync(async () =>
        {
            await _backgroudTaskService.EnqueueAsync<InsightsRequestHandler>(
                new InsightsRequestHandlerArgs()
                {
                    InsightsRequest = requestDto
                },
                new BackgroundTaskOptions
                {
                    ScheduledTime = DateTime.UtcNow.AddSeconds(_configuration.ExecutionStartDurationInSeconds),
                    TenantId = (KeyValue)_operationContextAccessor.OperationContext.TenantKey.Value,
                    MaxRetries = _configuration.MaxRetriesCount,
                    Timeout = TimeSpan.FromSeconds(_configuration.ExecutionTimeoutInSeconds),
                    CorrelationId = requestDto.Id,
                    DeduplicationScope = requestDto.Id.ToString()
                });
        }, _logger);
    }
}
