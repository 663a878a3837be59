using Newtonsoft.Json;

namespace UiPath.DocumentUnderstanding.Persistence
{
    /// <summary>
    ///     JSON DTO class for HTTP responses
    /// </summary>
    public class HttpResponseContent
    {
        /// <summary>
        ///     Response content when you get an empty (but successful) response
        /// </summary>
        public static HttpResponseContent Default => new HttpResponseContent();

        /// <summary>
        ///     Summary (short description) of the error
        /// </summary>
        [JsonProperty("message")]
        public string ErrorMessage { get; set; } = string.Empty;

        /// <summary>
        /// UiPath specific error code
        /// </summary>
        [JsonProperty("errorCode")]
        public int? ErrorCode { get; set; }

        /// <summary>
        /// Full error object
        /// </summary>
        [JsonProperty("error")]
        public HttpResponseContentError Error { get; set; }
    }

    /// <summary>
    /// JSON DTO containing inner error from an HTTP response
    /// </summary>
    public class HttpResponseContentError
    {
        /// <summary>
        /// Short error code
        /// </summary>
        [JsonProperty("code")]
        public string Code { get; set; }

        /// <summary>
        /// More detailed error description
        /// </summary>
        [JsonProperty("message")]
        public string Message { get; set; }
        
        /// <summary>
        /// Deeper, inner error
        /// </summary>
        [JsonProperty("innererror")]
        public HttpResponseContentInnerError InnerError { get; set; }
    }
    
    /// <summary>
    /// Deepest, most detailed, inner error in HTTP response
    /// </summary>
    public class HttpResponseContentInnerError
    {
        /// <summary>
        /// Error bodies nest in three levels: message and errorCode at the top, then error.code and
        /// error.message, then error.innererror.message. Any level may be absent, so readers must
        /// null-check each one. ErrorMessage starts as an empty string, not null, and Default
        /// builds a new instance on every access.
        /// </summary>
        [JsonProperty("message")]
        public string Message { get; set; }
    }
}
