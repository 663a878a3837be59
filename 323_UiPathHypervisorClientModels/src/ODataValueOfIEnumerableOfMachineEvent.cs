namespace UiPath.Hypervisor.Client.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using System.Collections;
    using System.Collections.Generic;

    public partial class ODataValueOfIEnumerableOfMachineEvent
    {
        /// <summary>
        /// Initializes a new instance of the
        /// ODataValueOfIEnumerableOfMachineEvent class.
        /// </summary>
        public ODataValueOfIEnumerableOfMachineEvent()
        {
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the
        /// ODataValueOfIEnumerableOfMachineEvent class.
        /// </summary>
        /// <param name="value">ODataValueOfIEnumerableOfMachineEvent</param>
        public ODataValueOfIEnumerableOfMachineEvent(IList<MachineEvent> value = default(IList<MachineEvent>))
        {
            // Wraps the event list under the OData "value" key.
            Value = value;
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting
        /// defaults
        /// </summary>
        partial void CustomInit();

        /// <summary>
        /// Lowercase "value"; null if absent, not an empty list.
        /// </summary>
        [JsonProperty(PropertyName = "value")]
        public IList<MachineEvent> Value { get; set; }

    }
}
