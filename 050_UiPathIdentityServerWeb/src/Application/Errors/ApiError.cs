/*
 * Describes an API error as a status code, the name of that code and an optional message, and
 * serializes itself to JSON through ToString.
 */
using System.Net;
using Newtonsoft.Json;

namespace UiPath.IdentityServer.Web.Application.Errors
{
    public class ApiError
    {
        public ApiError(HttpStatusCode statusCode)
        {
            StatusCode = statusCode;
            // Uses the enum name, so HttpStatusCode.NotFound yields "NotFound".
            StatusDescription = statusCode.ToString();
        }

        public ApiError(HttpStatusCode statusCode, string message)
            : this(statusCode)
        {
            Message = message;
        }

        public static ApiError EntityNotFound()
        {
            return new ApiError(HttpStatusCode.NotFound, "The entity was not found.");
        }

        public HttpStatusCode StatusCode { get; private set; }

        public string StatusDescription { get; private set; }

        /// <summary>
        /// A null message is left out of the JSON, so an error built without a message has no
        /// Message field.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Message { get; private set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
