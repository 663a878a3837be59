using System;
using System.Collections.Generic;
using System.Net;
using System.Security.Authentication;
using System.Security.Authentication.ExtendedProtection;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Abp.Authorization;
using Abp.Domain.Entities;
using Abp.Runtime.Session;
using Abp.Runtime.Validation;
using Abp.UI;
using UiPath.Licensing.Library.Core.Exceptions;
using UiPath.Orchestrator.Core.Exceptions;
using UiPath.Orchestrator.Core.Extensions;
using UiPath.Orchestrator.Resources.Server;
using ErrorCode = UiPath.Orchestrator.Resources.Enums.ErrorCode;

namespace UiPath.Orchestrator.Application.Helpers
{
    public static class UiApiExceptionHelper
    {
        public static (ErrorResult result, HttpStatusCode statusCode) GetExceptionDetails(
            Exception exception,
            IAbpSession abpSession)
        {
            string errorMessage;
            HttpStatusCode statusCode;
            IEnumerable<long> ids = null;

            switch (exception)
            {
                case AbpAuthorizationException abpAuthorizationException:
                    // According to https://tools.ietf.org/html/rfc7235 we should return:
                    //   - HttpStatusCode.Unauthorized if we are not authenticated
                    //   - HttpStatusCode.Forbidden if we are authenticated but don't have enough permissions
                    statusCode = abpSession.UserId.HasValue ? HttpStatusCode.Forbidden : HttpStatusCode.Unauthorized;
                    errorMessage = GetErrorMessage(abpAuthorizationException);
                    break;

                case BusinessConflictException businessConflictException:
                    statusCode = HttpStatusCode.Conflict;
                    errorMessage = GetErrorMessage(
                        businessConflictException,
                        businessConflictException.UserFriendlyMessage);
                    ids = businessConflictException.ResourceIds;
                    break;

                case BadRequestException badRequestException:
                    statusCode = HttpStatusCode.BadRequest;
                    errorMessage = GetErrorMessage(badRequestException);
                    break;

                case MethodNotAllowedException methodNotAllowedException:
                    statusCode = HttpStatusCode.MethodNotAllowed;
                    errorMessage = GetErrorMessage(methodNotAllowedException);
                    break;

                case NotFoundException notFoundException:
                    statusCode = HttpStatusCode.NotFound;
                    errorMessage = GetErrorMessage(notFoundException);
                    break;

                case EntityNotFoundException entityNotFoundException:
                    statusCode = HttpStatusCode.NotFound;
                    errorMessage = GetErrorMessage(entityNotFoundException);
                    break;

                case BusinessException businessException:
                    statusCode = HttpStatusCode.BadRequest;
                    errorMessage = GetErrorMessage(businessException);
                    break;

                case ValidationException valEx:
                    statusCode = HttpStatusCode.BadRequest;
                    errorMessage = GetErrorMessage(valEx, valEx.ValidationResult.ErrorMessage);
                    break;

                case AbpValidationException validationException:
                    // HttpStatus according to https://stackoverflow.com/questions/3290182/rest-http-status-codes-for-failed-validation-or-invalid-duplicate
                    statusCode = HttpStatusCode.BadRequest;
                    string customErrorMessage = null;
                    if (validationException.ValidationErrors?.Count > 0)
                    {
                        customErrorMessage = string.Join("; ", validationException.ValidationErrors.Select(e => e.ErrorMessage));
                        if (string.IsNullOrWhiteSpace(customErrorMessage))
                        {
                            customErrorMessage = string.Format(Resource.InvalidArgument,
                                string.Join("; ", validationException.ValidationErrors.SelectMany(e => e.MemberNames)));
                        }
                    }
                    errorMessage = GetErrorMessage(validationException, customErrorMessage);
                    break;

                case AuthorizationException authorizationException:
                    statusCode = authorizationException.Code == ErrorCode.AUTH_TOKEN_INVALID
                        ? HttpStatusCode.Unauthorized
                        : HttpStatusCode.Forbidden;
                    errorMessage = GetErrorMessage(authorizationException, authorizationException.UserFriendlyMessage);
                    break;

                case LocalizedException localizedException:
                    statusCode = HttpStatusCode.InternalServerError;
                    errorMessage = GetErrorMessage(localizedException, localizedException.UserFriendlyMessage);
                    break;

                case UserFriendlyException userFriendlyException:
                    statusCode = HttpStatusCode.InternalServerError;
                    errorMessage = GetErrorMessage(userFriendlyException, userFriendlyException.Message);
                    break;

                case ServerCommunicationException serverCommunicationException:
                    statusCode = HttpStatusCode.ServiceUnavailable;
                    errorMessage = serverCommunicationException.OperationStatus.GetDisplayValue();
                    break;

                case CustomCommunicationException customCommunicationException:
                    statusCode = HttpStatusCode.PreconditionFailed;
                    errorMessage = customCommunicationException.OperationStatus.GetDisplayValue();
                    break;

                case LicenseException licenseException:
                    statusCode = HttpStatusCode.BadRequest;
                    errorMessage = licenseException.OperationStatus.GetDisplayValue();
                    break;

                case ConcurrencyViolationException concurrencyViolationException:
                    statusCode = HttpStatusCode.Conflict;
                    errorMessage = GetErrorMessage(concurrencyViolationException);
                    break;

                default:
                    statusCode = HttpStatusCode.InternalServerError;
                    errorMessage = GetErrorMessage(exception.GetBaseException());
                    break;
            }

            var errorCode = GetErrorCode(exception);

            return (new ErrorResult(errorMessage, (int)errorCode, ids), statusCode);
        }

        public static string GetErrorMessage(Exception exception, string content = null)
        {
            // If a user friendly message is set, then return that one.
            if (content != null)
            {
                return content;
            }
            if (exception is LocalizedException localizedException)
            {
                return localizedException.UserFriendlyMessage;
            }
            return IsDebugMode()
                ? exception.Message
                : Resource.GenericErrorMessage;
        }

        public static ErrorCode GetErrorCode(Exception exception)
        {
            switch (exception)
            {
                case LocalizedException localizedException:
                    return localizedException.Code;
                case ServerCommunicationException serverCommunicationException:
                    return (ErrorCode)serverCommunicationException.OperationStatus;
                case LicenseStatusException licenseStatusException:
                    return (ErrorCode)licenseStatusException.OperationStatus;
            }

            return ErrorCode.UnknownError;
        }

        private static bool IsDebugMode()
        {
            #if DEBUG
                return true;
            #else
                return false;
            #endif
        }
    }
}
