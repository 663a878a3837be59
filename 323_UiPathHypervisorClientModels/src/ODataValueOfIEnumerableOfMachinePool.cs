namespace UiPath.Hypervisor.Client.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using System.Collections;
    using System.Collections.Generic;

    public partial class ODataValueOfIEnumerableOfMachinePool
    {
        /// <summary>
        /// Initializes a new instance of the
        /// ODataValueOfIEnumerableOfMachinePool class.
        /// </summary>
        public ODataValueOfIEnumerableOfMachinePool()
        {
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the
        /// ODataValueOfIEnumerableOfMachinePool class.
        /// </summary>
        /// <param name="value">ODataValueOfIEnumerableOfMachinePool</param>
        public ODataValueOfIEnumerableOfMachinePool(IList<MachinePool> value = default(IList<MachinePool>))
        {
            // Wraps the pool list under the OData "value" key.
            Value = value;
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting
        /// defaults
        /// </summary>
        partial void CustomInit();

        /// <summary>
        /// Lowercase "value"; null when the field is absent.
        /// </summary>
        [JsonProperty(PropertyName = "value")]
        public IList<MachinePool> Value { get; set; }

    }
}
