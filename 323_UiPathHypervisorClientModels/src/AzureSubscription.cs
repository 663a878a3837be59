/*
 * Models an Azure-backed cloud subscription as the service returns it. The shared key, name,
 * description and timestamps come from CloudServiceSubscription, and this class adds three Azure
 * identifiers, each serialized under a JSON key equal to its property name.
 */
namespace UiPath.Hypervisor.Client.Models
{
    using Newtonsoft.Json;

    /// <summary>
    /// The JsonObject identifier string marks this type the same way the AWS and GCP subscription
    /// models are marked.
    /// </summary>
    [JsonObject("#UIPath.Hypervisor.AzureSubscription")]
    public class AzureSubscription : CloudServiceSubscription
    {
        /// <summary>
        /// Initializes a new instance of the AzureSubscription class.
        /// </summary>
        public AzureSubscription()
        {
        }

        /// <summary>
        /// Initializes a new instance of the AzureSubscription class.
        /// </summary>
        public AzureSubscription(System.Guid key, string name, System.DateTime insertedDateTime, System.DateTime updatedDateTime, string description = default(string), string subscriptionId = default(string), string clientId = default(string), string tenantId = default(string))
            : base(key, name, insertedDateTime, updatedDateTime, description)
        {
            // The constructor takes subscriptionId, then clientId, then tenantId.
            // AzureSubscriptionEditOrAddRequest takes tenantId before clientId, so copy values
            // between the two by name, not by position.
            SubscriptionId = subscriptionId;
            ClientId = clientId;
            TenantId = tenantId;
        }

        [JsonProperty(PropertyName = "SubscriptionId")]
        public string SubscriptionId { get; set; }

        [JsonProperty(PropertyName = "ClientId")]
        public string ClientId { get; set; }

        [JsonProperty(PropertyName = "TenantId")]
        public string TenantId { get; set; }
    }
}
