using Newtonsoft.Json;

namespace UiPath.Hypervisor.Client.Models
{
    /// <summary>
    /// Class SubscriptionsEditAzureSubscriptionParameters
    /// </summary>
    public partial class SubscriptionsEditAzureSubscriptionParameters
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SubscriptionsEditAzureSubscriptionParameters" /> class.
        /// </summary>
        public SubscriptionsEditAzureSubscriptionParameters()
        {
            // Request stays null until it is assigned.
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SubscriptionsEditAzureSubscriptionParameters" /> class.
        /// </summary>
        /// <param name="request">request.</param>
        public SubscriptionsEditAzureSubscriptionParameters(AzureSubscriptionEditOrAddRequest request = default(AzureSubscriptionEditOrAddRequest))
        {
            // The same reference is stored; the Add variant uses this same request type.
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
