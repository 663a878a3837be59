namespace UiPath.Hypervisor.Client.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using System.Collections;
    using System.Collections.Generic;

    public partial class ODataValueOfIEnumerableOfNetwork
    {
        /// <summary>
        /// Initializes a new instance of the
        /// ODataValueOfIEnumerableOfNetwork class.
        /// </summary>
        public ODataValueOfIEnumerableOfNetwork()
        {
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the
        /// ODataValueOfIEnumerableOfNetwork class.
        /// </summary>
        /// <param name="value">ODataValueOfIEnumerableOfNetwork</param>
        public ODataValueOfIEnumerableOfNetwork(IList<Network> value = default(IList<Network>))
        {
            // Wraps the network list under "value".
            Value = value;
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting
        /// defaults
        /// </summary>
        partial void CustomInit();

        /// <summary>
        /// OData "value" key; may be null.
        /// </summary>
        [JsonProperty(PropertyName = "value")]
        public IList<Network> Value { get; set; }

    }
}
