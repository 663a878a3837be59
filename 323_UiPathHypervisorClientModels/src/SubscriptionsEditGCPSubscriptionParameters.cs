using Newtonsoft.Json;

namespace UiPath.Hypervisor.Client.Models
{
    /// <summary>
    /// Class SubscriptionsEditGCPSubscriptionParameters
    /// </summary>
    public partial class SubscriptionsEditGCPSubscriptionParameters
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SubscriptionsEditGCPSubscriptionParameters" /> class.
        /// </summary>
        public SubscriptionsEditGCPSubscriptionParameters()
        {
            // Request stays null until it is assigned.
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SubscriptionsEditGCPSubscriptionParameters" /> class.
        /// </summary>
        /// <param name="request">request.</param>
        public SubscriptionsEditGCPSubscriptionParameters(GCPSubscriptionEditOrAddRequest request = default(GCPSubscriptionEditOrAddRequest))
        {
            // The same reference is stored; the Add variant uses this same request type.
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
