namespace UiPath.Hypervisor.Client.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using System.Collections;
    using System.Collections.Generic;

    public partial class ODataValueOfIEnumerableOfMachine
    {
        /// <summary>
        /// Initializes a new instance of the
        /// ODataValueOfIEnumerableOfMachine class.
        /// </summary>
        public ODataValueOfIEnumerableOfMachine()
        {
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the
        /// ODataValueOfIEnumerableOfMachine class.
        /// </summary>
        /// <param name="value">ODataValueOfIEnumerableOfMachine</param>
        public ODataValueOfIEnumerableOfMachine(IList<Machine> value = default(IList<Machine>))
        {
            // Wraps the machine list under "value".
            Value = value;
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting
        /// defaults
        /// </summary>
        partial void CustomInit();

        /// <summary>
        /// OData "value" key; may be null rather than an empty list.
        /// </summary>
        [JsonProperty(PropertyName = "value")]
        public IList<Machine> Value { get; set; }

    }
}
