using Newtonsoft.Json;

namespace UiPath.Hypervisor.Client.Models
{
    /// <summary>
    /// Class SubscriptionsAddGCPSubscriptionParameters
    /// </summary>
    public partial class SubscriptionsAddGCPSubscriptionParameters
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SubscriptionsAddGCPSubscriptionParameters" /> class.
        /// </summary>
        public SubscriptionsAddGCPSubscriptionParameters()
        {
            // Request stays null until it is assigned.
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SubscriptionsAddGCPSubscriptionParameters" /> class.
        /// </summary>
        /// <param name="request">request.</param>
        public SubscriptionsAddGCPSubscriptionParameters(GCPSubscriptionEditOrAddRequest request = default(GCPSubscriptionEditOrAddRequest))
        {
            // The request is stored as the same reference it was given; null is accepted.
            Request = request;
            CustomInit();
        }
    
        /// <summary>
        /// Gets or Sets Request
        /// </summary>
        [JsonProperty(PropertyName = "request")]
        public GCPSubscriptionEditOrAddRequest Request { get; set; }
        /// <summary>
        /// Executes custom initialization.
        /// </summary>
        partial void CustomInit();
    }
}
