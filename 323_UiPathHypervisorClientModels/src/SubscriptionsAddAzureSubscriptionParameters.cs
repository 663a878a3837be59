using Newtonsoft.Json;

namespace UiPath.Hypervisor.Client.Models
{
    /// <summary>
    /// Class SubscriptionsAddAzureSubscriptionParameters
    /// </summary>
    public partial class SubscriptionsAddAzureSubscriptionParameters
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SubscriptionsAddAzureSubscriptionParameters" /> class.
        /// </summary>
        public SubscriptionsAddAzureSubscriptionParameters()
        {
            // Request stays null until it is assigned.
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SubscriptionsAddAzureSubscriptionParameters" /> class.
        /// </summary>
        /// <param name="request">request.</param>
        public SubscriptionsAddAzureSubscriptionParameters(AzureSubscriptionEditOrAddRequest request = default(AzureSubscriptionEditOrAddRequest))
        {
            // The request is stored as the same reference it was given, and null is accepted.
            Request = request;
            CustomInit();
        }
    
        /// <summary>
        /// Gets or Sets Request
        /// </summary>
        [JsonProperty(PropertyName = "request")]
        public AzureSubscriptionEditOrAddRequest Request { get; set; }
        /// <summary>
        /// Executes custom initialization.
        /// </summary>
        partial void CustomInit();
    }
}
