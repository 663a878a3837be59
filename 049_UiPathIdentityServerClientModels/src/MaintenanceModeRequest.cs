using Newtonsoft.Json;

namespace UiPath.IdentityServer.Client.Models
{
    /// <summary>
    /// Asks for maintenance mode; the correlation id ties it to a later FinalizeRequest.
    /// </summary>
    public class MaintenanceModeRequest
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MaintenanceModeRequest"/> class.
        /// </summary>
        public MaintenanceModeRequest()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MaintenanceModeRequest"/> class.
        /// </summary>
        public MaintenanceModeRequest(string callBackUrl = default(string), string migrationCorrelationId = default(string))
        {
            // The callback URL is a plain string and is not checked here.
            CallBackUrl = callBackUrl;
            MigrationCorrelationId = migrationCorrelationId;
        }

        /// <summary>
        /// Gets or sets the callback url.
        /// </summary>
        [JsonProperty(PropertyName = "callBackUrl")]
        public string CallBackUrl { get; set; }

        /// <summary>
        /// Gets or sets the correlation id value.
        /// </summary>
        [JsonProperty(PropertyName = "migrationCorrelationId")]
        public string MigrationCorrelationId { get; set; }
    }
}
