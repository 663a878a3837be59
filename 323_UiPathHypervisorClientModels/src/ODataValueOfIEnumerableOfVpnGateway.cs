namespace UiPath.Hypervisor.Client.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using System.Collections;
    using System.Collections.Generic;

    public partial class ODataValueOfIEnumerableOfVpnGateway
    {
        /// <summary>
        /// Initializes a new instance of the
        /// ODataValueOfIEnumerableOfVpnGateway class.
        /// </summary>
        public ODataValueOfIEnumerableOfVpnGateway()
        {
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the
        /// ODataValueOfIEnumerableOfVpnGateway class.
        /// </summary>
        /// <param name="value">ODataValueOfIEnumerableOfVpnGateway</param>
        public ODataValueOfIEnumerableOfVpnGateway(IList<VpnGateway> value = default(IList<VpnGateway>))
        {
            // Wraps the VPN gateway list under "value".
            Value = value;
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting
        /// defaults
        /// </summary>
        partial void CustomInit();

        /// <summary>
        /// OData "value" key; null when missing, not an empty list.
        /// </summary>
        [JsonProperty(PropertyName = "value")]
        public IList<VpnGateway> Value { get; set; }

    }
}
