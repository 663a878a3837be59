/*
 * Exposes the attachment endpoints under deprecated API version 1.0 by inheriting every action
 * from AttachmentsControllerBase, adding only routing, versioning and the sunset filter.
 */
using Asp.Versioning;
using AutoMapper;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Attachment.Abstractions.Services;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Attributes;

namespace UiPath.TestManagementHub.Attachment.Controllers.V1
{
    /// <summary>
    /// The [controller] token resolves to "Attachments", so renaming the class changes the URL;
    /// ServiceFilter needs ApiSunsetFilterAttribute registered in dependency injection.
    /// </summary>
    [ApiVersion("1.0", Deprecated = true)]
    [Route("api/[controller]")]
    [ServiceFilter(typeof(ApiSunsetFilterAttribute))]
    public class AttachmentsController : AttachmentsControllerBase
    {
        public AttachmentsController(
            ILogger<AttachmentsController> logger,
            IAttachmentService attachmentService,
            IOperationContextAccessor operationContextAccessor,
            IMapper mapper,
            IValidationService validationService) :
            base(logger, attachmentService, operationContextAccessor, mapper, validationService)
        {
        }
    }
}
