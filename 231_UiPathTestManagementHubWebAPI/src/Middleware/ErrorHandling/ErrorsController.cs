using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Net;
using FluentValidation;
using FluentValidation.Results;
using Microsoft.AspNetCore.Diagnostics;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Logging;
using SapCo2.Wrapper.Exception;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.WebAPI.Middleware.Validation;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Maintenance.Filters;
using UiPath.TestManagementHub.WebApiCommon.Telemetry;
using UiPath.Platform.Rbac.Exceptions;
using HttpClientApiException = UiPath.TestManagementHub.Common.Exceptions.HttpClientApiException;

namespace UiPath.TestManagementHub.WebAPI.Middleware.ErrorHandling;

#pragma warning disable 1591

[ApiExplorerSettings(IgnoreApi = true)]
[MaintenanceExempt]
public sealed class ErrorsController : ControllerBase
{
    private readonly IWebHostEnvironment _environment;
    private readonly ILogger<ErrorsController> _logger;
    private readonly ITmhTelemetry _telemetry;

    public ErrorsController(
        IWebHostEnvironment environment,
        ILogger<ErrorsController> logger,
        ITmhTelemetry telemetry)
    {
        _environment = environment;
        _logger = logger;
        _telemetry = telemetry;
    }

    [Route("error")]
    public CustomErrorResponse Error()
    {
        var exceptionHandlerFeature = HttpContext.Features.Get<IExceptionHandlerFeature>();
        var originalRoute = HttpContext.Features.Get<IExceptionHandlerPathFeature>()?.Path;
        var exception = exceptionHandlerFeature?.Error;
        Response.StatusCode = GetStatusCode(HttpContext, exception);

        switch (exception)
        {
            case CustomDuplicateKeyException or
                CustomDuplicateUniqueConstraintException or
                CustomInvalidOperationException or
                CustomNotFoundException or
                CustomValidationException or
                DuplicateAutomationIdException or
                UnsupportedAttachmentObjectTypeException or
                UnsupportedDefectKpiServiceException or
                UnsupportedFileTypeException or
                ValidationException:
                _logger.LogWarning(exception, $"Error calling API, route : {originalRoute}");
                break;
            case SqlException sqlException when sqlException.CheckIfOperationCancelled():
                _logger.LogWarning(exception, "SqlException ({Message}) encountered when calling API, route : {originalRoute}", "Operation cancelled by user.", originalRoute);
                break;
            case OperationCanceledException:
                _logger.LogInformation(exception, $"Operation cancelled with cancellation-token, route : {originalRoute}");
                break;
            case ConnectorConfigurationException:
                var unwrappedException = UnwrapException(exception);
                _logger.LogError(unwrappedException, $"Error calling API, route : {originalRoute}");
                break;
            case null or BadHttpRequestException or RbacRecordNotFoundException:
                _logger.LogError(exception, $"Error calling API, route : {originalRoute}");
                break;
            default:
                _telemetry.TrackException(exception);
                _logger.LogError(exception, $"Error calling API, route : {originalRoute}");
                break;
        }

        return CreateErrorResponse(exception);
    }

    private static int GetStatusCode(HttpContext httpContext, Exception exception) =>
        exception switch
        {
            CustomInvalidOperationException or
            not null and ArgumentException or       // includes the 'System.ArgumentNullException'
            UnsupportedAttachmentObjectTypeException or
            UnsupportedFileTypeException or
            ConnectorConfigurationException or
            ConnectorUnauthorizedException or
            CustomValidationException or
            BadHttpRequestException or 
            RfcException or
            ValidationException => StatusCodes.Status400BadRequest,
            HttpClientApiException { StatusCode: HttpStatusCode.BadRequest or HttpStatusCode.Unauthorized } => StatusCodes.Status400BadRequest,
            HttpClientApiException { StatusCode: HttpStatusCode.NotFound } => StatusCodes.Status404NotFound,
            HttpClientApiException { StatusCode: HttpStatusCode.InternalServerError } => StatusCodes.Status500InternalServerError,
            HttpClientApiException => GetDefaultStatusCode(),
            null => StatusCodes.Status400BadRequest,
            CustomUnauthorizedException => StatusCodes.Status401Unauthorized,
            CustomForbiddenException => StatusCodes.Status403Forbidden,
            CustomNotFoundException or RbacRecordNotFoundException => StatusCodes.Status404NotFound,
            CustomDuplicateUniqueConstraintException or
            DuplicateAutomationIdException or
            BusinessConflictException => StatusCodes.Status409Conflict,
            OperationCanceledException when httpContext is { RequestAborted.IsCancellationRequested: true } => 499,
            SqlException sqlException when sqlException.CheckIfOperationCancelled() => 499,
            SearchNotAvailableException or UnsupportedDefectKpiServiceException => StatusCodes.Status503ServiceUnavailable,
            _ => GetDefaultStatusCode()
        };

    private static int GetDefaultStatusCode()
    {
        if (IsDebugMode)
        {
            Debugger.Break();
        }

        return StatusCodes.Status500InternalServerError;
    }

    private static Exception UnwrapException(Exception exception)
    {
        while (exception.InnerException != null)
            exception = exception.InnerException;

        return exception;
    }

    private CustomErrorResponse CreateErrorResponse(Exception ex)
    {
        var stackTrace = _environment.IsLocal() ? ex?.ToString() : string.Empty;
        switch (ex)
        {
            case CustomValidationException exception:
                return CustomErrorResponse.CreateValidationError(exception.GetValidationErrors());
            case ValidationException exception:
                return CustomErrorResponse.CreateValidationError(exception.GetValidationErrors());
            case CustomException exception:
                return CustomErrorResponse.Create(exception, exception.Message, stackTrace);
            case HttpClientApiException { PassErrorMessageToCaller: true } exception:
                return CustomErrorResponse.Create(exception.Message, stackTrace);
            case OperationCanceledException or BadHttpRequestException:
                return CustomErrorResponse.Create(ex.Message, stackTrace);
            case SqlException sqlException when sqlException.CheckIfOperationCancelled():
                return CustomErrorResponse.Create(ex.Message, stackTrace);
            case null:
                return CustomErrorResponse.Create(ErrorCodes.Generic_ResponseError_BadRequest, string.Empty);
        }

        var message = IsDebugMode ? ex.Message : ErrorCodes.Generic_Response_500;
        return CustomErrorResponse.Create(message, stackTrace);
    }

    private static bool IsDebugMode
    {
        get
        {
#if DEBUG
            return true;
#else
            return false;
#endif
        }
    }
}

public static class Extensions
{
    public static List<ValidationErrorDto> GetValidationErrors(this CustomValidationException e)
        => e.Data.Values
            .OfType<ValidationFailure>()
            .Select(ErrorDto)
            .ToList();

    public static List<ValidationErrorDto> GetValidationErrors(this ValidationException e)
        => e.Errors
            .Select(ErrorDto)
            .ToList();

    private static ValidationErrorDto ErrorDto(ValidationFailure failure) => new(failure.PropertyName, failure.ErrorMessage);
}
#pragma warning restore 1591
