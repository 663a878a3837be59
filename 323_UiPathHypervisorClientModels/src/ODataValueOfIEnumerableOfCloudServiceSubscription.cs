namespace UiPath.Hypervisor.Client.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using System.Collections;
    using System.Collections.Generic;

    public partial class ODataValueOfIEnumerableOfCloudServiceSubscription
    {
        /// <summary>
        /// Initializes a new instance of the
        /// ODataValueOfIEnumerableOfCloudServiceSubscription class.
        /// </summary>
        public ODataValueOfIEnumerableOfCloudServiceSubscription()
        {
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the
        /// ODataValueOfIEnumerableOfCloudServiceSubscription class.
        /// </summary>
        /// <param name="value">ODataValueOfIEnumerableOfCloudServiceSubscription</param>
        public ODataValueOfIEnumerableOfCloudServiceSubscription(IList<CloudServiceSubscription> value = default(IList<CloudServiceSubscription>))
        {
            // Wraps the list under the OData "value" key.
            Value = value;
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting
        /// defaults
        /// </summary>
        partial void CustomInit();

        /// <summary>
        /// Lowercase "value" follows the OData convention; null if the service leaves it out.
        /// </summary>
        [JsonProperty(PropertyName = "value")]
        public IList<CloudServiceSubscription> Value { get; set; }

    }
}
