namespace UiPath.IdentityServer.Client.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    /// <summary>
    /// 
    /// </summary>
    public partial class RollbackResponse
    {
        /// <summary>
        /// Initializes a new instance of the RollbackResponse class.
        /// </summary>
        public RollbackResponse()
        {
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the RollbackResponse class.
        /// </summary>
        public RollbackResponse(string status = default(string), bool? success = default(bool?), string reason = default(string))
        {
            // Success is a nullable bool, so an absent field reads as null, which is distinct from
            // false.
            Status = status;
            Success = success;
            Reason = reason;
            // Runs last so a partial hook sees all three fields.
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting defaults
        /// </summary>
        partial void CustomInit();

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "status")]
        public string Status { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "success")]
        public bool? Success { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "reason")]
        public string Reason { get; set; }

    }
}
