using Newtonsoft.Json;

namespace UiPath.IdentityServer.Client.Models
{
    /// <summary>
    /// Result of a maintenance-mode call; Success is nullable, and Status and Reason are free text.
    /// </summary>
    public class MaintenanceModeResponse
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MaintenanceModeResponse"/> class.
        /// </summary>
        public MaintenanceModeResponse()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MaintenanceModeResponse"/> class.
        /// </summary>
        public MaintenanceModeResponse(string status = default(string), bool? success = default(bool?), string reason = default(string))
        {
            // Values are stored as given; no rule ties Status to Success here.
            Status = status;
            Success = success;
            Reason = reason;
        }

        /// <summary>
        /// Gets or sets the status property.
        /// </summary>
        [JsonProperty(PropertyName = "status")]
        public string Status { get; set; }

        /// <summary>
        /// Gets or sets the success property.
        /// </summary>
        [JsonProperty(PropertyName = "success")]
        public bool? Success { get; set; }

        /// <summary>
        /// Gets or sets the reason property.
        /// </summary>
        [JsonProperty(PropertyName = "reason")]
        public string Reason { get; set; }
    }
}
