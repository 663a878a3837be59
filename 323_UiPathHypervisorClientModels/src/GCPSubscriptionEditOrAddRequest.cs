namespace UiPath.Hypervisor.Client.Models
{
    using Newtonsoft.Json;

    /// <summary>
    /// Request body for adding or editing a GCP subscription; all arguments are optional.
    /// </summary>
    public class GCPSubscriptionEditOrAddRequest : SubscriptionEditOrAddRequest
    {
        /// <summary>
        /// Initializes a new instance of the GCPSubscriptionEditOrAddRequest class.
        /// </summary>
        public GCPSubscriptionEditOrAddRequest()
        {
        }

        /// <summary>
        /// Initializes a new instance of the GCPSubscriptionEditOrAddRequest class.
        /// </summary>
        public GCPSubscriptionEditOrAddRequest(string name = default(string), string description = default(string), string projectId = default(string), string privateKey = default(string))
            : base(name, description)
        {
            ProjectId = projectId;
            // The private key is carried as a plain string in the body, so instances should not be
            // logged.
            PrivateKey = privateKey;
        }

        [JsonProperty(PropertyName = "ProjectId")]
        public string ProjectId { get; set; }

        [JsonProperty(PropertyName = "PrivateKey")]
        public string PrivateKey { get; set; }
    }
}
