namespace UiPath.Hypervisor.Client.Models
{
    using Newtonsoft.Json;

    /// <summary>
    /// Request body for adding or editing an AWS subscription; every field is optional in the
    /// constructor.
    /// </summary>
    public class AWSSubscriptionEditOrAddRequest : SubscriptionEditOrAddRequest
    {
        /// <summary>
        /// Initializes a new instance of the AWSSubscriptionEditOrAddRequest class.
        /// </summary>
        public AWSSubscriptionEditOrAddRequest()
        {
        }

        /// <summary>
        /// Initializes a new instance of the AWSSubscriptionEditOrAddRequest class.
        /// </summary>
        public AWSSubscriptionEditOrAddRequest(string name = default(string), string description = default(string), string accessKey = default(string), string secretKey = default(string))
            : base(name, description)
        {
            AccessKey = accessKey;
            // The secret key travels in the request body in plain text, so instances should not be
            // logged.
            SecretKey = secretKey;
        }

        [JsonProperty(PropertyName = "AccessKey")]
        public string AccessKey { get; set; }

        [JsonProperty(PropertyName = "SecretKey")]
        public string SecretKey { get; set; }
    }
}
