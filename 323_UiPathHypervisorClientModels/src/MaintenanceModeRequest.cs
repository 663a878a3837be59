using System.Runtime;
using global::Newtonsoft.Json;
using global::Newtonsoft.Json.Converters;


namespace UiPath.Hypervisor.Client.Models
{
    /// <summary>
    /// Represents the request to activate or deactivate maintenance mode
    /// </summary>
    public partial class MaintenanceModeRequest
    {
        /// <summary>
        /// Initializes a new instance of the MaintenanceModeRequest class.
        /// </summary>
        public MaintenanceModeRequest() { }

        /// <summary>
        /// Initializes a new instance of the MaintenanceModeRequest class.
        /// </summary>
        public MaintenanceModeRequest(string callBackUrl = default(string), string migrationCorrelationId = default(string))
        {
            // Both fields are optional strings; nothing here checks that the callback is a valid
            // URL.
            CallBackUrl = callBackUrl;
            MigrationCorrelationId = migrationCorrelationId;
        }

        [JsonProperty(PropertyName = "CallBackUrl")]
        public string CallBackUrl { get; set; }

        [JsonProperty(PropertyName = "MigrationCorrelationId")]
        public string MigrationCorrelationId { get; set; }
    }
}
