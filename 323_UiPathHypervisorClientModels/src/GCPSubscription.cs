namespace UiPath.Hypervisor.Client.Models
{
    using Newtonsoft.Json;

    /// <summary>
    /// Type tag for the GCP subscription kind, used to tell it apart from the other subscription
    /// models.
    /// </summary>
    [JsonObject("#UIPath.Hypervisor.GCPSubscription")]
    public class GCPSubscription : CloudServiceSubscription
    {
        /// <summary>
        /// Initializes a new instance of the GCPSubscription class.
        /// </summary>
        public GCPSubscription()
        {
        }

        /// <summary>
        /// Initializes a new instance of the GCPSubscription class.
        /// </summary>
        public GCPSubscription(System.Guid key, string name, System.DateTime insertedDateTime, System.DateTime updatedDateTime, string description = default(string), string projectId = default(string))
            : base(key, name, insertedDateTime, updatedDateTime, description)
        {
            // Only the project id is kept; the private key is carried only by the edit-or-add
            // request.
            ProjectId = projectId;
        }

        [JsonProperty(PropertyName = "ProjectId")]
        public string ProjectId { get; set; }
    }
}
