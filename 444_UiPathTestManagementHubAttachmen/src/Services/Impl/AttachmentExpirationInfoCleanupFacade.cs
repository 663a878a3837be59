/*
 * Deletes expired attachments and their expiration records in pages, oldest expiration first.
 * CleanupAsync fetches a batch, groups it by tenant and handles each group under that tenant's
 * operation context. Each item has its attachment deleted before its expiration record. The field
 * _recordsNotDeleted is shared along this call chain: every record left in place raises it, and it
 * becomes the skip for the next page. Retryable exceptions rerun a whole page, while any other
 * exception ends the run and is logged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using UiPath.TestManagementHub.Attachment.Abstractions.Commands;
using UiPath.TestManagementHub.Attachment.Abstractions.DTOs;
using UiPath.TestManagementHub.Attachment.Abstractions.Services;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Database;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Helper;
using UiPath.TestManagementHub.Common.Interfaces;
using UiPath.TestManagementHub.Common.Paging;
using UiPath.TestManagementHub.Common.PagingSorting;
using UiPath.TestManagementHub.WebApiCommon;

namespace UiPath.TestManagementHub.Attachment.Services.Impl;

public class AttachmentExpirationInfoCleanupFacade : ICleanupFacade<AttachmentExpirationInfoCleanupFacade>
{
    private readonly ILogger<AttachmentExpirationInfoCleanupFacade> _logger;
    private readonly IOperationContextAccessor _operationContextAccessor;
    private readonly EntityCleanupConfiguration _entityCleanupConfiguration;
    private readonly IAttachmentExpirationInfoService _attachmentExpirationInfoService;
    private readonly IAttachmentService _attachmentService;
    /// <summary>
    /// Counts the records from this run that remain in the result set because the attachment or its
    /// expiration record failed to delete. It is used as the paging offset.
    /// </summary>
    private int _recordsNotDeleted;

    public AttachmentExpirationInfoCleanupFacade(
        ILogger<AttachmentExpirationInfoCleanupFacade> logger,
        IOptions<EntityCleanupConfiguration> configOptions,
        IOperationContextAccessor operationContextAccessor,
        IAttachmentExpirationInfoService attachmentExpirationInfoService,
        IAttachmentService attachmentService
    )
    {
        _logger = logger;
        _operationContextAccessor = operationContextAccessor;
        _entityCleanupConfiguration = configOptions.Value;
        _attachmentExpirationInfoService = attachmentExpirationInfoService;
        _attachmentService = attachmentService;
    }

    private const string HandlerName = "AttachmentExpirationInfoCleanupFacade";

    public async Task CleanupAsync()
    {
        _logger.LogInformation("{HandlerName} started.", HandlerName);
        try
        {
            // The number of expired records seen so far, counting the ones still left in the
            // result set. The paging offset is the number of records that could not be deleted.
            var recordsFetched = 0;
            // Reset so that a reused instance starts each run at offset zero.
            _recordsNotDeleted = 0;
            PagingModel<AttachmentExpirationInfoDto> expiredAttachmentInfos;
            do
            {
                // Oldest expirations come first. Deleted records leave the result set, so only the
                // records that could not be deleted are skipped.
                var skip = _recordsNotDeleted;
                var requestModel = new PagingSortingRequestModel
                {
                    OrderBy = $"{nameof(AttachmentExpirationInfoDto.ExpirationTimestamp)} ASC",
                    Top = _entityCleanupConfiguration.QueryBatchSize,
                    Skip = skip
                };

                // Cleared before each fetch so that the loop condition only ever sees this
                // iteration's result.
                expiredAttachmentInfos = null;
                await Retry.IfThrowsAsync(
                    async () =>
                    {
                        // A retry reruns the whole page, so the counter is rolled back to this
                        // page's starting value. Otherwise failures from the aborted attempt would
                        // be counted twice and valid records would be skipped.
                        _recordsNotDeleted = skip;
                        expiredAttachmentInfos =
                            await _attachmentExpirationInfoService.GetExpiredAttachmentsAsync(requestModel);
                        // A null page or a null or empty Items list skips handling. A null page
                        // also ends the loop, because the lifted > comparison with null is false.
                        if ((expiredAttachmentInfos?.Items?.Any()).GetValueOrDefault())
                        {
                            // Example: with a batch size of 100, the first page has skip 0 and 100
                            // items, so recordsFetched is 100. If 3 of those items fail, the next
                            // page uses skip 3, and recordsFetched becomes 3 plus the number of
                            // items returned.
                            recordsFetched = skip + expiredAttachmentInfos.Items.Count();
                            await HandleExpiredAttachmentInfosAsync(expiredAttachmentInfos.Items);
                        }
                    },
                    _logger,
                    ex => ex.IsAnyRetryableException()
                );
            } while (expiredAttachmentInfos?.TotalItems > recordsFetched);
        }
        catch (Exception ex)
        {
            // Exceptions that are not retried end the whole run here. They are logged and not
            // rethrown, so the caller still only sees the finished message.
            _logger.LogError(ex, "Error in {CleanupFacadeName}: {Error}.", HandlerName, ex.GetDetails());
        }

        _logger.LogInformation("{HandlerName} finished.", HandlerName);
    }

    private async Task HandleExpiredAttachmentInfosAsync(IEnumerable<AttachmentExpirationInfoDto> expiredAttachmentInfos)
    {
        // Null input becomes an empty sequence. GroupBy keeps tenants in order of first
        // appearance, and within each tenant the items keep the page's ascending expiration order.
        var expiredAttachmentInfoGroups = (expiredAttachmentInfos ?? Enumerable.Empty<AttachmentExpirationInfoDto>())
                                          .GroupBy(att => att.TenantId)
                                          .Select(
                                              group => new
                                              {
                                                  TenantId = group.Key,
                                                  ExpiredAttachmentInfos = group.ToList()
                                              }
                                          );

        foreach (var expiredAttachmentInfoGroup in expiredAttachmentInfoGroups)
        {
            var tenantId = expiredAttachmentInfoGroup.TenantId;
            // The deletes run with the tenant set on the operation context, and the scope ends
            // with the using block before the next tenant is handled.
            using (_operationContextAccessor.SetScoped(ctx => ctx.WithTenant(tenantId)))
            {
                await HandleExpiredAttachmentInfosInternalAsync(expiredAttachmentInfoGroup.ExpiredAttachmentInfos);
            }
        }
    }

    private async Task HandleExpiredAttachmentInfosInternalAsync(
        IEnumerable<AttachmentExpirationInfoDto> expiredAttachmentInfos
    )
    {
        // Items are handled one at a time, each one awaited. A failed delete is counted rather
        // than thrown, so the remaining items still run.
        foreach (var expiredAttachmentInfo in expiredAttachmentInfos ?? Enumerable.Empty<AttachmentExpirationInfoDto>())
        {
            await HandleExpiredAttachmentInfoAsync(expiredAttachmentInfo);
        }
    }

    private async Task HandleExpiredAttachmentInfoAsync(AttachmentExpirationInfoDto expiredAttachmentInfo)
    {
        // The attachment is deleted first. Its expiration record is only removed once that delete
        // succeeds, so a failed attachment keeps its record for a later run.
        var isAttachmentDeleted = await DeleteExpiredAttachmentAsync(expiredAttachmentInfo);
        if (isAttachmentDeleted)
        {
            await DeleteExpiredAttachmentInfoAsync(expiredAttachmentInfo);
        }
        else
        {
            // The record stays in the result set, so later pages must skip past it.
            _recordsNotDeleted++;
        }
    }

    private async Task<bool> DeleteExpiredAttachmentAsync(AttachmentExpirationInfoDto expiredAttachmentInfo)
    {
        try
        {
            await _attachmentService.DeleteAsync(
                new DeleteAttachment
                {
                    Id = expiredAttachmentInfo
                         .AttachmentId
                }
            );
            return true;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error in Method: {Method}, throwing...Error: {Error}", $"{nameof(AttachmentExpirationInfoCleanupFacade)}.{nameof(DeleteExpiredAttachmentAsync)}", ex.GetDetails());
            // The failure is logged and reported as false instead of thrown, so it does not cause
            // the page to be retried.
            return false;
        }
    }

    private async Task DeleteExpiredAttachmentInfoAsync(AttachmentExpirationInfoDto expiredAttachmentInfo)
    {
        try
        {
            await _attachmentExpirationInfoService.DeleteAsync(
                new DeleteAttachmentExpirationInfo
                {
                    Id = expiredAttachmentInfo
                         .Id
                }
            );
        }
        catch (Exception ex)
        {
            // The attachment is already gone but this record remains in the result set, so it also
            // counts toward the skip.
            _recordsNotDeleted++;
            _logger.LogError(ex, "Error in Method: {Method}, throwing...Error: {Error}", $"{nameof(AttachmentExpirationInfoCleanupFacade)}.{nameof(DeleteExpiredAttachmentInfoAsync)}", ex.GetDetails());
        }
    }
}
