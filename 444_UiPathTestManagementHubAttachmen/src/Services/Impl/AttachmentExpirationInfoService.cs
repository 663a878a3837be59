/*
 * Manages attachment expiration records by building on a shared entity service base class that
 * handles persistence and mapping to DTOs. Create and delete pass their commands straight to the
 * base helpers. The expired-records query keeps rows whose expiration timestamp is at or before
 * the current UTC time, optionally sorts them, then pages and maps them.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using UiPath.TestManagementHub.Attachment.Abstractions.Commands;
using UiPath.TestManagementHub.Attachment.Abstractions.DTOs;
using UiPath.TestManagementHub.Attachment.Abstractions.Services;
using UiPath.TestManagementHub.Attachment.Domain;
using UiPath.TestManagementHub.Attachment.Persistence;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Common.Paging;
using UiPath.TestManagementHub.Common.PagingSorting;
using UiPath.TestManagementHub.Common.Sorting;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.WebApiCommon.Service;

namespace UiPath.TestManagementHub.Attachment.Services.Impl;

[UnitOfWork]
public class AttachmentExpirationInfoService(
    IDbContextProvider<AttachmentDbContext> dbContextProvider,
    IServiceUtilities<AttachmentExpirationInfoService> serviceUtilities)
    : BaseEntityWithIdService<AttachmentDbContext, AttachmentExpirationInfoEntity, AttachmentExpirationInfoDto>(dbContextProvider, serviceUtilities),
        IAttachmentExpirationInfoService
{
    public async Task<AttachmentExpirationInfoDto> CreateAsync(AddAttachmentExpirationInfo cmd)
    {
        var createdEntity = await CreateEntityAsync(cmd);

        return MapToDto(createdEntity);
    }

    public Task DeleteAsync(DeleteAttachmentExpirationInfo cmd)
    {
        return DeleteEntityAsync(cmd, cmd.Id);
    }

    public async Task<PagingModel<AttachmentExpirationInfoDto>> GetExpiredAttachmentsAsync(PagingSortingRequestModel requestModel)
    {
        // Because the comparison uses UtcNow with <=, a record expiring at exactly this moment
        // already counts as expired, and stored timestamps need to be UTC for the result to be
        // right.
        var expiredAttachmentsInfo = GetQueryable().Where(att => att.ExpirationTimestamp <= System.DateTime.UtcNow);
        // A null, empty or whitespace OrderBy skips sorting and leaves the query's natural order.
        if (!requestModel.OrderBy.IsNullOrWhiteSpace())
        {
            expiredAttachmentsInfo = expiredAttachmentsInfo.Sort(requestModel.OrderBy);
        }

        // Top and Skip go unchanged to the shared paging helper, which also maps the entities
        // through the shared mapper.
        return await PagingModel<AttachmentExpirationInfoDto>.PagingSkipTakeAsync(_mapper, expiredAttachmentsInfo, requestModel.Top, requestModel.Skip, CancellationToken);
    }

    public async Task<IEnumerable<AttachmentExpirationInfoDto>> GetAllAsync()
    {
        // Loads every record, expired or not, with no filter or paging.
        var expiredAttachmentsInfo = await GetQueryable().ToListAsync(CancellationToken);

        return Map<IEnumerable<AttachmentExpirationInfoDto>>(expiredAttachmentsInfo);
    }
}
