using System.Collections;
using System.Collections.Generic;
using System.Runtime;
using global::Newtonsoft.Json;
using global::Newtonsoft.Json.Converters;


namespace UiPath.Hypervisor.Client.Models
{
    /// <summary>
    /// Represents an OData value
    /// </summary>
    public partial class ODataValueOfIEnumerableOfMachineSku
    {
        /// <summary>
        /// Initializes a new instance of the ODataValueOfIEnumerableOfMachineSku
        /// class.
        /// </summary>
        public ODataValueOfIEnumerableOfMachineSku() { }

        /// <summary>
        /// Initializes a new instance of the ODataValueOfIEnumerableOfMachineSku
        /// class.
        /// </summary>
        public ODataValueOfIEnumerableOfMachineSku(System.Collections.Generic.IList<UiPath.Hypervisor.Client.Models.MachineSku> value = default(System.Collections.Generic.IList<UiPath.Hypervisor.Client.Models.MachineSku>))
        {
            Value = value;
        }

        /// <summary>
        /// The lowercase "value" name follows the OData envelope convention and must stay lowercase
        /// to deserialise.
        /// </summary>
        [JsonProperty(PropertyName = "value")]
        public System.Collections.Generic.IList<MachineSku> Value { get; set; }
    }
}
