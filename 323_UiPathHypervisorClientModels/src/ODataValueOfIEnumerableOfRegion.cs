namespace UiPath.Hypervisor.Client.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using System.Collections;
    using System.Collections.Generic;

    public partial class ODataValueOfIEnumerableOfRegion
    {
        /// <summary>
        /// Initializes a new instance of the
        /// ODataValueOfIEnumerableOfRegion class.
        /// </summary>
        public ODataValueOfIEnumerableOfRegion()
        {
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the
        /// ODataValueOfIEnumerableOfRegion class.
        /// </summary>
        /// <param name="value">ODataValueOfIEnumerableOfRegion</param>
        public ODataValueOfIEnumerableOfRegion(IList<Region> value = default(IList<Region>))
        {
            // Wraps the region list under the OData "value" key.
            Value = value;
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting
        /// defaults
        /// </summary>
        partial void CustomInit();

        /// <summary>
        /// Lowercase "value"; null if absent.
        /// </summary>
        [JsonProperty(PropertyName = "value")]
        public IList<Region> Value { get; set; }

    }
}
