namespace UiPath.IdentityServer.Client.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    /// <summary>
    /// 
    /// </summary>
    public partial class RollbackRequest
    {
        /// <summary>
        /// Initializes a new instance of the RollbackRequest class.
        /// </summary>
        public RollbackRequest()
        {
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the RollbackRequest class.
        /// </summary>
        public RollbackRequest(string callBackUrl = default(string), string migrationCorrelationId = default(string))
        {
            // The callback address is kept as an unchecked string; no URL parsing happens here.
            CallBackUrl = callBackUrl;
            MigrationCorrelationId = migrationCorrelationId;
            // Called after assignment so a partial hook can validate the two strings.
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting defaults
        /// </summary>
        partial void CustomInit();

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "callBackUrl")]
        public string CallBackUrl { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "migrationCorrelationId")]
        public string MigrationCorrelationId { get; set; }

    }
}
