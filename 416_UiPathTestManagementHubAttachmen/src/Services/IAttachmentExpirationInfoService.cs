/*
 * Contract for records of when attachments expire: create one from AddAttachmentExpirationInfo,
 * page through expired ones, delete one, or read all of them.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Attachment.Abstractions.Commands;
using UiPath.TestManagementHub.Attachment.Abstractions.DTOs;
using UiPath.TestManagementHub.Common.Paging;
using UiPath.TestManagementHub.Common.PagingSorting;

namespace UiPath.TestManagementHub.Attachment.Abstractions.Services;
public interface IAttachmentExpirationInfoService
{
    public Task<AttachmentExpirationInfoDto> CreateAsync(AddAttachmentExpirationInfo cmd);
    /// <summary>
    /// Paged, unlike GetAllAsync, which returns every record as one sequence.
    /// </summary>
    public Task<PagingModel<AttachmentExpirationInfoDto>> GetExpiredAttachmentsAsync(PagingSortingRequestModel requestModel);
    public Task DeleteAsync(DeleteAttachmentExpirationInfo cmd);
    public Task<IEnumerable<AttachmentExpirationInfoDto>> GetAllAsync();

}
