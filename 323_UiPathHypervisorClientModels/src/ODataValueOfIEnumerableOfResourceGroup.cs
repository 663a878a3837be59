namespace UiPath.Hypervisor.Client.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using System.Collections;
    using System.Collections.Generic;

    public partial class ODataValueOfIEnumerableOfResourceGroup
    {
        /// <summary>
        /// Initializes a new instance of the
        /// ODataValueOfIEnumerableOfResourceGroup class.
        /// </summary>
        public ODataValueOfIEnumerableOfResourceGroup()
        {
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the
        /// ODataValueOfIEnumerableOfResourceGroup class.
        /// </summary>
        /// <param name="value">ODataValueOfIEnumerableOfResourceGroup</param>
        public ODataValueOfIEnumerableOfResourceGroup(IList<ResourceGroup> value = default(IList<ResourceGroup>))
        {
            // Wraps the resource group list under "value".
            Value = value;
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting
        /// defaults
        /// </summary>
        partial void CustomInit();

        /// <summary>
        /// OData "value" key; null rather than an empty list when missing.
        /// </summary>
        [JsonProperty(PropertyName = "value")]
        public IList<ResourceGroup> Value { get; set; }

    }
}
