/*
 * Serves two TaskCapture endpoints. The first builds a connection configuration for a test case,
 * serializes it to JSON and Base64-encodes it behind the configured app URL prefix. If the result
 * exceeds the configured maximum length, it shortens the description, then validates the string
 * and returns it. The second accepts the raw request body as a zip upload and reads object and
 * user data from an "extrainfo" JSON header. It validates the resulting CreateAttachment command
 * and hands the body stream to IAttachmentService. The routed, versioned controller is a thin
 * subclass that only forwards its dependencies.
 */
using Asp.Versioning;
using FluentValidation;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using System.Text;
using UiPath.TestManagementHub.Attachment.Abstractions.Commands;
using UiPath.TestManagementHub.Attachment.Abstractions.DTOs;
using UiPath.TestManagementHub.Attachment.Abstractions.Enums;
using UiPath.TestManagementHub.Attachment.Abstractions.Services;
using UiPath.TestManagementHub.Attachment.Validators;
using UiPath.TestManagementHub.Common.Attributes;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Common.TaskCapture;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Attributes;
using UiPath.TestManagementHub.WebApiCommon.Authorization;
using UiPath.TestManagementHub.WebApiCommon.Service;
using Severity = UiPath.TestManagementHub.Common.Enums.Severity;

namespace UiPath.TestManagementHub.Attachment.Controllers;

/// <summary>
/// Holds the endpoint logic without a route of its own; the version and route come from the derived
/// controller, and the endpoints are hidden from the API explorer.
/// </summary>
[ApiController]
[ApiExplorerSettings(IgnoreApi = true)]
[ProducesResponseType(401)]
[ProducesResponseType(500)]
[EndpointSeverity(Severity.Informative)]
public abstract class TaskCaptureAttachmentsControllerBase : ControllerBase
{
    private readonly ILogger<TaskCaptureAttachmentsControllerBase> _logger;
    private readonly IAttachmentService _attachmentService;
    private readonly TaskCaptureConfiguration _taskCaptureConfiguration;
    private readonly IValidationService _validationService;
    private readonly IOperationContextAccessor _operationContextAccessor;
    private readonly IContextPropertiesProvider _contextPropertiesProvider;
    private readonly IApplicationRoutingService _applicationRoutingService;
    /// <summary>
    /// Fixed 2048-character length used in the description-shortening check, alongside the
    /// configured MaxUrlLength.
    /// </summary>
    private readonly int _mAX_URL_LENGTH = 2048;

    protected TaskCaptureAttachmentsControllerBase(
        ILogger<TaskCaptureAttachmentsControllerBase> logger,
        IAttachmentService attachmentService,
        IOptions<TaskCaptureConfiguration> taskCaptureConfiguration,
        IValidationService validationService,
        IOperationContextAccessor operationContextAccessor,
        IContextPropertiesProvider contextPropertiesProvider,
        IApplicationRoutingService applicationRoutingService)
    {
        _logger = logger;
        _attachmentService = attachmentService ?? throw new ArgumentNullException(nameof(attachmentService));
        // Options are unwrapped once, so the values are those current when the controller is
        // constructed.
        _taskCaptureConfiguration = taskCaptureConfiguration?.Value ?? throw new ArgumentNullException(nameof(taskCaptureConfiguration));
        _validationService = validationService ?? throw new ArgumentNullException(nameof(validationService));
        _operationContextAccessor = operationContextAccessor ?? throw new ArgumentNullException(nameof(operationContextAccessor));
        _contextPropertiesProvider = contextPropertiesProvider ?? throw new ArgumentNullException(nameof(contextPropertiesProvider));
        _applicationRoutingService = applicationRoutingService ?? throw new ArgumentNullException(nameof(applicationRoutingService));
    }

    /// <summary>
    /// Define TaskCapture connection settings for TestCase, a payload that follows the following pattern:
    /// jsonWithConfigurationString = url + ":" + base64(JSON.stringify(JSONResponseConfig))
    /// </summary>
    /// <param name="projectId">The project identifier.</param>
    /// <param name="command">The command.</param>
    /// <returns>Result of OK.</returns>
    [UiAuthorize("IsLicensedUser")]
    [OAuthAuthorize("Forbidden")]
    [HttpPost("taskcaptureconfigurationfortestcase")]
    [Produces("application/json")]
    [ProducesResponseType(200)]
    [TaskCaptureUsage]
    public ActionResult<string> TaskCaptureConfigurationForTestCase(
        [FromRoute] Guid projectId,
        [FromBody] CreateTaskCaptureConfigurationString command)
    {
        // Token, mode, test case name and description come from the request body, and endpoints,
        // license and service data come from TaskCaptureConfiguration. Author and user id come
        // from the current user context and are null when there is none.
        var responseConfig = new ConfigurationResponse
        {
            AccessToken = command.Token,
            BaseUrl = _applicationRoutingService.GetBackendAbsoluteUrl("/api"),
            Mode = command.Mode,
            AuthType = "Bearer",
            AuthInfo = new AuthInfo
            {
                Publish = new Publish
                {
                    Endpoint = string.Format(_taskCaptureConfiguration.PublishEndpointTemplate, projectId),
                    Approach = _taskCaptureConfiguration.PublishApproach,
                    EncodeHeaders = _taskCaptureConfiguration.PublishEncodeHeaders,
                },
                Download = new Download
                {
                    Endpoint = string.Format(_taskCaptureConfiguration.DownloadEndpointTemplate, projectId),
                    Approach = _taskCaptureConfiguration.DownloadApproach,
                },
                Placeholders = new Placeholders
                {
                    Author = _operationContextAccessor.OperationContext.UserContext?.UserName,
                    Title = $"TaskCapture for TestCase: {command.TestCaseName}",
                    Description = command.TestCaseDescription,
                },
                LicenseInfo = new LicenseInfo
                {
                    LicenseStatus = _taskCaptureConfiguration.LicenceStatus,
                    EndDate = new DateTimeOffset(DateTime.UtcNow.AddDays(_taskCaptureConfiguration.EndDate)).ToUnixTimeSeconds(),
                    SubscriptionCode = _taskCaptureConfiguration.SubscriptionCode,
                },
                ServiceInfo = new ServiceInfo
                {
                    Name = _taskCaptureConfiguration.ClientName,
                    ProductName = _taskCaptureConfiguration.ProductName,
                },
                UiConfigs = new UiConfigs
                {
                    Diagram = new Diagram
                    {
                        AllowDecisionsBranching = _taskCaptureConfiguration.AllowDecisionBranching,
                    },
                },
            },
            ExtraInfo = new ExtraInfo
            {
                UserId = _operationContextAccessor.OperationContext.UserContext?.UserId,
                ObjectType = ObjectType.TestCase,
                ObjectId = command.ObjectId,
                CorrelationId = command.CorrelationId,
                Mode = command.Mode,
                Location = command.Location,
            },
        };

        var appUrl = ToBase64(responseConfig);

        // Only an over-long result is shortened, and the description is the only field that gets
        // cut.
        if (appUrl?.Length > _taskCaptureConfiguration.MaxUrlLength)
        {
            // based on TaskCapture limitation we must shorten the description
            var extraLength = appUrl.Length - _mAX_URL_LENGTH;
            // Both comparisons are false when Description is null, so the block runs only with a
            // non-null description. A description no longer than both extraLength and 2048
            // characters is left as is.
            if (responseConfig.AuthInfo.Placeholders.Description?.Length > extraLength || responseConfig.AuthInfo.Placeholders.Description?.Length > _mAX_URL_LENGTH)
            {
                // Estimates how much of the URL the description accounts for by Base64-encoding it
                // alone and subtracting that from the total length.
                var placeholdersLength = Convert.ToBase64String(Encoding.UTF8.GetBytes(responseConfig.AuthInfo.Placeholders.Description)).Length;
                var appUrlWithoutPlaceholders = appUrl.Length - placeholdersLength;
                // The room left under MaxUrlLength is divided by 1.4 to get a character count.
                // With MaxUrlLength 2000 and 1300 characters outside the description, (2000 -
                // 1300) / 1.4 = 500 characters are kept, and " ..." is appended.
                var maxPlaceholdersLength = (int)((_taskCaptureConfiguration.MaxUrlLength - appUrlWithoutPlaceholders) / 1.4);
                responseConfig.AuthInfo.Placeholders.Description = responseConfig.AuthInfo.Placeholders.Description.Substring(0, maxPlaceholdersLength) + " ...";
                // The payload is re-encoded so the returned string reflects the shortened
                // description.
                appUrl = ToBase64(responseConfig);
            }
        }

        var result = new AppUrlDto
        {
            Base64 = appUrl,
        };
        // The action is synchronous, so it blocks on the asynchronous validation of the DTO before
        // returning.
        _validationService.ValidateAsync(result, true).GetAwaiter().GetResult();

        // The response body is the bare Base64 string, not the DTO.
        return Ok(result.Base64);
    }

    /// <summary>
    /// Takes the HttpRequests' body's stream and sends it to specific project's tenant's storage container.
    /// Endpoint can be accessed by TaskCapture zip uploader
    /// </summary>
    [HttpPost("httpbodystreamuploader")]
    [Authorize(Policy = "IsTaskCapture")]
    [ProducesResponseType(200)]
    [ProducesResponseType(400)]
    [RequestSizeLimit(100_000_000)]
    [TaskCaptureUsage]
    public async Task<IActionResult> HttpBodyStreamUploader()
    {
        // tenantScope stays null when the context already carries a tenant. A using block over
        // null disposes nothing, so the existing tenant applies.
        IDisposable tenantScope = null;
        var operationContext = _operationContextAccessor.OperationContext;
        if (operationContext?.TenantKey == null)
        {
            // A request without a tenant runs under the default tenant for the duration of the
            // using block.
            tenantScope = _operationContextAccessor.SetScoped(ctx => ctx.WithTenant(_contextPropertiesProvider.GetDefaultTenantKey()));
        }

        using (tenantScope)
        {
            try
            {
                // A missing header becomes an ArgumentException, which the catch below turns into
                // a 400.
                if (!Request.Headers.ContainsKey("extrainfo"))
                {
                    throw new ArgumentException("Header missing.");
                }

                // Only the first value of the header is read, and it must be JSON that
                // deserializes to HeaderAttachment.
                var extraHeaderJson = Request.Headers["extrainfo"][0];
                var extraInfo = JsonConvert.DeserializeObject<HeaderAttachment>(extraHeaderJson);
                // The TryParse results are ignored. An unparsable or missing id leaves Guid.Empty,
                // and a missing or invalid Content-Length leaves sourceLength at 0, so these
                // values reach validation instead of failing here.
                Guid.TryParse(extraInfo.ObjectId, out var objectId);
                Guid.TryParse(extraInfo.UserId, out var userId);
                Guid.TryParse(extraInfo.CorrelationId, out var correlationId);
                long.TryParse(Request.Headers["Content-Length"], out var sourceLength);

                // The body stream is passed unread, and the upload is always recorded as a
                // TaskCapture zip file whatever its content.
                var cmd = new CreateAttachment
                {
                    AttachmentSource = AttachmentSource.TaskCapture,
                    ObjectId = objectId,
                    UserId = userId,
                    Stream = Request.Body,
                    FileSize = sourceLength,
                    FileExtension = "zip",
                    ObjectType = extraInfo.ObjectType,
                    CorrelationId = correlationId,
                    Mode = extraInfo.Mode,
                };

                // validation is done prior recieving entire body
                await _validationService.ValidateAsync(cmd);

                // The size check uses the Content-Length value in FileSize, not the bytes actually
                // read. When it fails, the request ends with 413 before anything is stored.
                var bodySizeValidationResult = new BodySizeValidator().Validate(cmd);
                if (!bodySizeValidationResult.IsValid)
                {
                    _logger.LogDebug($"Body too large. Was {cmd.FileSize} but allowed is {100_000_000}");
                    return StatusCode(413);
                }

                // Configured extensions are normalized by stripping leading dots, so ".zip"
                // becomes "zip" and matches the dotless FileExtension above. A missing setting
                // passes null.
                var allowedUploadFileTypes = _taskCaptureConfiguration.AllowedUploadFileTypes?.Select(ext => ext.TrimStart('.')).ToArray();
                await _attachmentService.HandleStreamAsync(
                    cmd,
                    allowedUploadFileTypes);

                // The response echoes the location sent in the header; nothing from the stored
                // attachment is returned.
                var result = new LinkResultDto
                {
                    Link = extraInfo.Location,
                };

                return Ok(result);
            }
            catch (UnsupportedAttachmentObjectTypeException ex)
            {
                // Every failure is logged at Information level with its message and answered with
                // a plain 400. This includes a null deserialization result, which leads to a
                // NullReferenceException.
                _logger.LogInformation($"Could not store file. Reason: {ex.Message}");
                return BadRequest();
            }
            catch (ArgumentException ex)
            {
                _logger.LogInformation($"Could not store file. Reason: {ex.Message}");
                return BadRequest();
            }
            catch (Exception ex)
            {
                _logger.LogInformation($"Could not store file. Reason: {ex.Message}");
                return BadRequest();
            }
        }
    }

    /// <summary>
    /// Serializes with Newtonsoft defaults and returns AppUrlPrefix + ":" + the Base64 of the UTF-8
    /// JSON. Both encoding passes in TaskCaptureConfigurationForTestCase use it, so their lengths
    /// are comparable.
    /// </summary>
    private string ToBase64(ConfigurationResponse configurationResponse)
    {
        var configurationResponseJson = JsonConvert.SerializeObject(configurationResponse);
        return _taskCaptureConfiguration.AppUrlPrefix + ":" + Convert.ToBase64String(Encoding.UTF8.GetBytes(configurationResponseJson));
    }
}

/// <summary>
/// Binds the base endpoints to API version 2.0 under a route that supplies projectId, adding no
/// behavior of its own.
/// </summary>
[ApiVersion("2.0")]
[Route("api/v{version:apiVersion}/{projectId}/taskcaptureattachment")]
public class TaskCaptureAttachmentsController : TaskCaptureAttachmentsControllerBase
{
    public TaskCaptureAttachmentsController(
        ILogger<TaskCaptureAttachmentsController> logger,
        IAttachmentService attachmentService,
        IOptions<TaskCaptureConfiguration> taskCaptureConfiguration,
        IValidationService validationService,
        IOperationContextAccessor operationContextAccessor,
        IContextPropertiesProvider contextPropertiesProvider,
        IApplicationRoutingService applicationRoutingService)
        : base(logger, attachmentService, taskCaptureConfiguration, validationService, operationContextAccessor, contextPropertiesProvider, applicationRoutingService)
    {
    }
}
