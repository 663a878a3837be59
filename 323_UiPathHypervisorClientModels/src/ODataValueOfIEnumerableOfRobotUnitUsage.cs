namespace UiPath.Hypervisor.Client.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using System.Collections;
    using System.Collections.Generic;

    public partial class ODataValueOfIEnumerableOfRobotUnitUsage
    {
        /// <summary>
        /// Initializes a new instance of the
        /// ODataValueOfIEnumerableOfRobotUnitUsage class.
        /// </summary>
        public ODataValueOfIEnumerableOfRobotUnitUsage()
        {
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the
        /// ODataValueOfIEnumerableOfRobotUnitUsage class.
        /// </summary>
        /// <param name="value">ODataValueOfIEnumerableOfRobotUnitUsage</param>
        public ODataValueOfIEnumerableOfRobotUnitUsage(IList<RobotUnitUsage> value = default(IList<RobotUnitUsage>))
        {
            // Wraps the usage list under "value".
            Value = value;
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting
        /// defaults
        /// </summary>
        partial void CustomInit();

        /// <summary>
        /// OData "value" key; may be null when the field is absent.
        /// </summary>
        [JsonProperty(PropertyName = "value")]
        public IList<RobotUnitUsage> Value { get; set; }

    }
}
