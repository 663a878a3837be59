using Newtonsoft.Json;

namespace UiPath.Hypervisor.Client.Models
{
    /// <summary>
    /// Class that is used to create or update a subscription
    /// </summary>
    public partial class SubscriptionEditOrAddRequest
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SubscriptionEditOrAddRequest" /> class.
        /// </summary>
        public SubscriptionEditOrAddRequest()
        {
            // Both fields stay null here, and nothing requires either one to be set before
            // sending.
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SubscriptionEditOrAddRequest" /> class.
        /// </summary>
        /// <param name="name">The name of the subscription in HYPERVISOR.</param>
        /// <param name="description">The description of the subscription in HYPERVISOR.</param>
        public SubscriptionEditOrAddRequest(string name = default(string), string description = default(string))
        {
            // Either value may be null; no length or content check is made here.
            Name = name;
            Description = description;
            CustomInit();
        }
    
        /// <summary>
        /// The name of the subscription in HYPERVISOR.
        /// </summary>
        /// <value>The name of the subscription in HYPERVISOR.</value>
        [JsonProperty(PropertyName = "Name")]
        public string Name { get; set; }
        /// <summary>
        /// The description of the subscription in HYPERVISOR.
        /// </summary>
        /// <value>The description of the subscription in HYPERVISOR.</value>
        [JsonProperty(PropertyName = "Description")]
        public string Description { get; set; }
        /// <summary>
        /// Executes custom initialization.
        /// </summary>
        partial void CustomInit();
    }
}
