namespace UiPath.Hypervisor.Client.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using System.Collections;
    using System.Collections.Generic;

    public partial class ODataValueOfIEnumerableOfMachineInfo
    {
        /// <summary>
        /// Initializes a new instance of the
        /// ODataValueOfIEnumerableOfMachineInfo class.
        /// </summary>
        public ODataValueOfIEnumerableOfMachineInfo()
        {
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the
        /// ODataValueOfIEnumerableOfMachineInfo class.
        /// </summary>
        /// <param name="value">ODataValueOfIEnumerableOfMachineInfo</param>
        public ODataValueOfIEnumerableOfMachineInfo(IList<MachineInfo> value = default(IList<MachineInfo>))
        {
            // Holds MachineInfo entries, the same type that MachinePool.ActiveMachines holds.
            Value = value;
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting
        /// defaults
        /// </summary>
        partial void CustomInit();

        /// <summary>
        /// OData "value" key; check for null before iterating.
        /// </summary>
        [JsonProperty(PropertyName = "value")]
        public IList<MachineInfo> Value { get; set; }

    }
}
