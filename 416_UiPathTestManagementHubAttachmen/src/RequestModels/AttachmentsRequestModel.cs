/*
 * Filter model for IAttachmentService.GetFilteredAsync, adding attachment filters to the inherited
 * paging, sorting and search fields.
 */
using System;
using System.Collections.Generic;
using UiPath.TestManagementHub.Attachment.Abstractions.Enums;
using UiPath.TestManagementHub.Common.PagingSortingSearch;
using UiPath.TestManagementHub.Common.Enums;

namespace UiPath.TestManagementHub.Attachment.Abstractions.RequestModels;

public class AttachmentsRequestModel : PagingSortingSearchRequestModel
{
    /// <summary>
    /// Every filter here is nullable or a reference type, so each one may be left unset.
    /// </summary>
    public Guid? ProjectId { get; set; }
    public IEnumerable<Guid> ObjectIds { get; set; }
    public IEnumerable<string> FileExtensions { get; set; }
    public bool? IsActive { get; set; }
    public AttachmentSource? Source { get; set; }
    public bool? IsHidden { get; set; }
    public ObjectType? ObjectType { get; set; }
}
