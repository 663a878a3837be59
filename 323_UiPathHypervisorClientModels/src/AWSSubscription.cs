namespace UiPath.Hypervisor.Client.Models
{
    using Newtonsoft.Json;

    /// <summary>
    /// The JSON object id is the type tag the service uses for this subscription kind; renaming it
    /// breaks matching with payloads.
    /// </summary>
    [JsonObject("#UIPath.Hypervisor.AWSSubscription")]
    public class AWSSubscription : CloudServiceSubscription
    {
        /// <summary>
        /// Initializes a new instance of the AWSSubscription class.
        /// </summary>
        public AWSSubscription()
        {
        }

        /// <summary>
        /// Initializes a new instance of the AWSSubscription class.
        /// </summary>
        public AWSSubscription(System.Guid key, string name, System.DateTime insertedDateTime, System.DateTime updatedDateTime, string description = default(string), string accessKey = default(string))
            : base(key, name, insertedDateTime, updatedDateTime, description)
        {
            // Only the access key is stored on the returned model; the secret key appears only on
            // the edit-or-add request.
            AccessKey = accessKey;
        }

        [JsonProperty(PropertyName = "AccessKey")]
        public string AccessKey { get; set; }
    }
}
