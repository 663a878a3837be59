/*
 * Builds the JSON error body the API returns through three factory methods, each filling a
 * different set of fields. One covers application exceptions that carry their own error code and
 * data, one covers unexpected failures, and one covers input validation failures. The private
 * constructor and setters mean instances only come from these factories.
 */
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.WebAPI.Middleware.Validation;

namespace UiPath.TestManagementHub.WebAPI.Middleware.ErrorHandling
{
    public sealed class CustomErrorResponse
    {
        [JsonProperty("errorMessage")]
        public string ErrorMessage { get; private set; }

        [JsonProperty("errorCode")]
        public ApplicationErrorCode ErrorCode { get; private set; }

        [JsonProperty("details")]
        public string Details { get; private set; }

        [JsonProperty("data")]
        public IDictionary Data { get; private set; }

        [JsonProperty("errors")]
        public List<ValidationErrorDto> Errors { get; set; }

        /// <summary>
        /// Private so that callers must pick a factory, and the factory sets the error code.
        /// </summary>
        private CustomErrorResponse()
        {
        }

        /// <summary>
        /// Takes the Data dictionary and error code from the exception, while the message and
        /// details come from the caller, so they need not match ex.Message.
        /// </summary>
        public static CustomErrorResponse Create(CustomException ex, string message, string details)
        {
            return new CustomErrorResponse
            {
                ErrorMessage = message,
                Data = ex.Data,
                ErrorCode = ex.ApplicationErrorCode,
                Details = details
            };
        }

        /// <summary>
        /// Data and Errors stay null in this response.
        /// </summary>
        public static CustomErrorResponse Create(string errorMessage, string details)
        {
            return new CustomErrorResponse
            {
                ErrorMessage = errorMessage,
                ErrorCode = ApplicationErrorCode.UnhandledException,
                Details = details
            };
        }

        public static CustomErrorResponse CreateValidationError(List<ValidationErrorDto> details)
        {
            // The same list appears twice: as a JSON string in Details and as an array in Errors.
            return new CustomErrorResponse
            {
                ErrorMessage = ErrorCodes.Generic_ResponseError_ValidationException,
                Details = JsonConvert.SerializeObject(details),
                ErrorCode = ApplicationErrorCode.ValidationException,
                Errors = details
            };
        }
    }
}
