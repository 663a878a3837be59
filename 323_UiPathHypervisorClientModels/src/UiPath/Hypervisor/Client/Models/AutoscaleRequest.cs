namespace UiPath.Hypervisor.Client.Models
{
    using Newtonsoft.Json;
    using System.Collections.Generic;

    /// <summary>
    /// The request of an autoscaling machines action. The sources name none of its fields; they
    /// are kept in <see cref="AdditionalProperties"/>.
    /// </summary>
    public partial class AutoscaleRequest
    {
        public AutoscaleRequest() { }

        /// <summary>
        /// The fields of this request that the sources do not name, written and read as they are.
        /// </summary>
        [JsonExtensionData]
        public IDictionary<string, object> AdditionalProperties { get; set; }
    }
}
