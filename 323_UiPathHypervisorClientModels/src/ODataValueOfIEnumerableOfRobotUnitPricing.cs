namespace UiPath.Hypervisor.Client.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using System.Collections;
    using System.Collections.Generic;

    public partial class ODataValueOfIEnumerableOfRobotUnitPricing
    {
        /// <summary>
        /// Initializes a new instance of the
        /// ODataValueOfIEnumerableOfRobotUnitPricing class.
        /// </summary>
        public ODataValueOfIEnumerableOfRobotUnitPricing()
        {
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the
        /// ODataValueOfIEnumerableOfRobotUnitPricing class.
        /// </summary>
        /// <param name="value">ODataValueOfIEnumerableOfRobotUnitPricing</param>
        public ODataValueOfIEnumerableOfRobotUnitPricing(IList<RobotUnitPricing> value = default(IList<RobotUnitPricing>))
        {
            // Wraps the pricing list under the OData "value" key.
            Value = value;
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting
        /// defaults
        /// </summary>
        partial void CustomInit();

        /// <summary>
        /// Lowercase "value"; check for null before use.
        /// </summary>
        [JsonProperty(PropertyName = "value")]
        public IList<RobotUnitPricing> Value { get; set; }

    }
}
