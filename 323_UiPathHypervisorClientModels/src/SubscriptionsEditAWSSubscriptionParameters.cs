using Newtonsoft.Json;

namespace UiPath.Hypervisor.Client.Models
{
    /// <summary>
    /// Class SubscriptionsEditAWSSubscriptionParameters
    /// </summary>
    public partial class SubscriptionsEditAWSSubscriptionParameters
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SubscriptionsEditAWSSubscriptionParameters" /> class.
        /// </summary>
        public SubscriptionsEditAWSSubscriptionParameters()
        {
            // Request stays null until it is assigned.
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SubscriptionsEditAWSSubscriptionParameters" /> class.
        /// </summary>
        /// <param name="request">request.</param>
        public SubscriptionsEditAWSSubscriptionParameters(AWSSubscriptionEditOrAddRequest request = default(AWSSubscriptionEditOrAddRequest))
        {
            // The same reference is stored; this type matches the Add parameters type but is sent
            // for edits.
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
