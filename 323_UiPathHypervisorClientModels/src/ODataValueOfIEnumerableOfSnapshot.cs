namespace UiPath.Hypervisor.Client.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using System.Collections;
    using System.Collections.Generic;

    public partial class ODataValueOfIEnumerableOfSnapshot
    {
        /// <summary>
        /// Initializes a new instance of the
        /// ODataValueOfIEnumerableOfSnapshot class.
        /// </summary>
        public ODataValueOfIEnumerableOfSnapshot()
        {
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the
        /// ODataValueOfIEnumerableOfSnapshot class.
        /// </summary>
        /// <param name="value">ODataValueOfIEnumerableOfSnapshot</param>
        public ODataValueOfIEnumerableOfSnapshot(IList<Snapshot> value = default(IList<Snapshot>))
        {
            // Wraps the snapshot list under the OData "value" key.
            Value = value;
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting
        /// defaults
        /// </summary>
        partial void CustomInit();

        /// <summary>
        /// Lowercase "value"; null when not sent.
        /// </summary>
        [JsonProperty(PropertyName = "value")]
        public IList<Snapshot> Value { get; set; }

    }
}
