using Newtonsoft.Json;

namespace UiPath.IdentityServer.Client.Models
{
    /// <summary>
    /// Carries only the correlation id that links this call to an earlier maintenance-mode request.
    /// </summary>
    public class FinalizeRequest
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FinalizeRequest"/> class.
        /// </summary>
        public FinalizeRequest()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FinalizeRequest"/> class.
        /// </summary>
        public FinalizeRequest(string migrationCorrelationId = default(string))
        {
            // The id is sent as given; an empty or null value is not rejected here.
            MigrationCorrelationId = migrationCorrelationId;
        }

        /// <summary>
        /// Gets or sets the migration correlation id.
        /// </summary>
        [JsonProperty(PropertyName = "migrationCorrelationId")]
        public string MigrationCorrelationId { get; set; }
    }
}
