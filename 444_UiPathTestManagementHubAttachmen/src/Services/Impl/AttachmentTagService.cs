/*
 * Deletes every tag row linked to any of a given set of attachment IDs, loading the matching rows
 * and then removing them inside a transactional unit of work from the base service.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Attachment.Abstractions.DTOs;
using UiPath.TestManagementHub.Attachment.Abstractions.Services;
using UiPath.TestManagementHub.Attachment.Domain;
using UiPath.TestManagementHub.Attachment.Persistence;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.WebApiCommon.Service;

namespace UiPath.TestManagementHub.Attachment.Services.Impl;

[UnitOfWork]
public class AttachmentTagService
    : BaseEntityWithIdService<AttachmentDbContext, AttachmentTagEntity, AttachmentTagDto>, IAttachmentTagService
{
    public AttachmentTagService(IDbContextProvider<AttachmentDbContext> dbContextProvider,
        IServiceUtilities<AttachmentTagService> serviceUtilities)
        : base(dbContextProvider, serviceUtilities)
    {
    }

    public async Task BulkDeleteByAttachmentIdsAsync(IEnumerable<Guid> attachmentIds)
    {
        // Loads the rows first so their IDs can be logged and passed to RemoveRange; an empty ID
        // set gives an empty array, so the save below has nothing to delete.
        var attachmentTags = await GetDbContext().AttachmentTags
            .Where(t => attachmentIds.Contains(t.AttachmentId))
            .ToArrayAsync(CancellationToken);

        using var uow = CreateTransactionUow();
        _logger.LogDebug("Bulk deleting attachment tags: {Ids}", attachmentTags.Select(tag => tag.Id));

        var db = GetDbContext();
        db.RemoveRange(attachmentTags);

        await db.SaveChangesAsync(CancellationToken);
        // Reached only if the save succeeded; if it throws, the using disposes the unit without
        // completing it.
        await uow.CompleteAsync(CancellationToken);
    }
}
