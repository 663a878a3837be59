using Newtonsoft.Json;

namespace UiPath.Hypervisor.Client.Models
{
    /// <summary>
    /// Class SubscriptionsAddAWSSubscriptionParameters
    /// </summary>
    public partial class SubscriptionsAddAWSSubscriptionParameters
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SubscriptionsAddAWSSubscriptionParameters" /> class.
        /// </summary>
        public SubscriptionsAddAWSSubscriptionParameters()
        {
            // Request stays null until it is assigned.
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SubscriptionsAddAWSSubscriptionParameters" /> class.
        /// </summary>
        /// <param name="request">request.</param>
        public SubscriptionsAddAWSSubscriptionParameters(AWSSubscriptionEditOrAddRequest request = default(AWSSubscriptionEditOrAddRequest))
        {
            // The request is stored as the same reference it was given; null is accepted.
            Request = request;
            CustomInit();
        }
    
        /// <summary>
        /// Gets or Sets Request
        /// </summary>
        [JsonProperty(PropertyName = "request")]
        public AWSSubscriptionEditOrAddRequest Request { get; set; }
        /// <summary>
        /// Executes custom initialization.
        /// </summary>
        partial void CustomInit();
    }
}
