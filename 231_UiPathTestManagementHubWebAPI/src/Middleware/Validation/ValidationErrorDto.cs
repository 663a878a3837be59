/*
 * Immutable pair of property name and message that serializes as one entry of the validation error
 * list sent to clients.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.WebAPI.Middleware.Validation
{
    public sealed class ValidationErrorDto
    {
        [JsonProperty("propertyName")]
        public string PropertyName { get; }

        [JsonProperty("errorMessage")]
        public string ErrorMessage { get; }

        public ValidationErrorDto(string propertyName, string errorMessage)
        {
            ErrorMessage = errorMessage;
            PropertyName = propertyName;
        }
    }
}
