/*
 * Serves the task capture attachment endpoints under API version 1.0 at a fixed route, inheriting
 * all actions from TaskCaptureAttachmentsControllerBase; the constructor forwards its injected
 * services to the base in the same order.
 */
using Asp.Versioning;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using UiPath.TestManagementHub.Attachment.Abstractions.Services;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Attributes;
using UiPath.TestManagementHub.WebApiCommon.Service;

namespace UiPath.TestManagementHub.Attachment.Controllers.V1
{
    /// <summary>
    /// Unlike AttachmentsController, this version is not marked deprecated, and the route is a
    /// literal, so renaming the class leaves the URL unchanged.
    /// </summary>
    [ApiVersion("1.0")]
    [Route("api/taskcaptureattachment")]
    [ServiceFilter(typeof(ApiSunsetFilterAttribute))]
    public class TaskCaptureAttachmentsController : TaskCaptureAttachmentsControllerBase
    {
        /// <summary>
        /// Each argument goes to the base unchanged, so a new dependency must match the base
        /// constructor's parameter list.
        /// </summary>
        public TaskCaptureAttachmentsController(
            ILogger<TaskCaptureAttachmentsController> logger,
            IAttachmentService attachmentService,
            IOptions<TaskCaptureConfiguration> taskCaptureConfiguration,
            IValidationService validationService,
            IOperationContextAccessor operationContextAccessor,
            IContextPropertiesProvider tenantKeyProvider,
            IApplicationRoutingService applicationRoutingService) :
            base(logger, attachmentService, taskCaptureConfiguration, validationService, operationContextAccessor, tenantKeyProvider, applicationRoutingService)
        {
        }
    }
}
