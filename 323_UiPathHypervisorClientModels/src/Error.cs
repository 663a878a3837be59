namespace UiPath.Hypervisor.Client.Models
{
    using Newtonsoft.Json;
    using System;

    /// <summary>
    /// Error payload from the service; unlike the other models its JSON names are lower camel case.
    /// </summary>
    public class Error
    {
        /// <summary>
        /// Initializes a new instance of the Error class.
        /// </summary>
        public Error()
        {
        }

        /// <summary>
        /// Initializes a new instance of the Error class.
        /// </summary>
        public Error(string message = default(string), string detail = default(string), System.DateTime? timestamp = default(System.DateTime?))
        {
            Message = message;
            Detail = detail;
            // The timestamp is nullable, so a missing field stays null rather than
            // DateTime.MinValue.
            Timestamp = timestamp;
        }

        [JsonProperty(PropertyName = "message")]
        public string Message { get; set; }

        [JsonProperty(PropertyName = "detail")]
        public string Detail { get; set; }

        [JsonProperty(PropertyName = "timestamp")]
        public System.DateTime? Timestamp { get; set; }
    }
}
