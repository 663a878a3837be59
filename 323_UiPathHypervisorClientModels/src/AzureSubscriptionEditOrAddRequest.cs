/*
 * Request body for adding or editing an Azure subscription. Name and description go to the
 * SubscriptionEditOrAddRequest base, and this class adds the Azure identifiers plus a client
 * secret; the AzureSubscription read model has no counterpart to that secret.
 */
namespace UiPath.Hypervisor.Client.Models
{
    using Newtonsoft.Json;

    public class AzureSubscriptionEditOrAddRequest : SubscriptionEditOrAddRequest
    {
        /// <summary>
        /// Initializes a new instance of the AzureSubscriptionEditOrAddRequest class.
        /// </summary>
        public AzureSubscriptionEditOrAddRequest()
        {
        }

        /// <summary>
        /// Initializes a new instance of the AzureSubscriptionEditOrAddRequest class.
        /// </summary>
        public AzureSubscriptionEditOrAddRequest(string name = default(string), string description = default(string), string subscriptionId = default(string), string tenantId = default(string), string clientId = default(string), string clientSecret = default(string))
            : base(name, description)
        {
            // The parameter order is subscriptionId, tenantId, clientId, clientSecret, and all of
            // them default to null. A positional call that swaps tenantId and clientId still
            // compiles and sends the two values in the wrong fields.
            SubscriptionId = subscriptionId;
            TenantId = tenantId;
            ClientId = clientId;
            ClientSecret = clientSecret;
        }

        [JsonProperty(PropertyName = "SubscriptionId")]
        public string SubscriptionId { get; set; }

        [JsonProperty(PropertyName = "TenantId")]
        public string TenantId { get; set; }

        [JsonProperty(PropertyName = "ClientId")]
        public string ClientId { get; set; }

        [JsonProperty(PropertyName = "ClientSecret")]
        public string ClientSecret { get; set; }
    }
}
