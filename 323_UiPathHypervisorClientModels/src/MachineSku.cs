using System.Collections;
using System.Collections.Generic;
using System.Runtime;
using global::Newtonsoft.Json;
using global::Newtonsoft.Json.Converters;


namespace UiPath.Hypervisor.Client.Models
{
    /// <summary>
    /// Represents the Virtual Machine hardware supported offers
    /// </summary>
    public partial class MachineSku
    {
        /// <summary>
        /// Initializes a new instance of the MachineSku class.
        /// </summary>
        public MachineSku() { }

        /// <summary>
        /// Initializes a new instance of the MachineSku class.
        /// </summary>
        public MachineSku(string name = default(string), System.Collections.Generic.IList<UiPath.Hypervisor.Client.Models.MachineSize> machineSizes = default(System.Collections.Generic.IList<UiPath.Hypervisor.Client.Models.MachineSize>))
        {
            // Sizes are nested per SKU; a null list means the field was absent, distinct from an
            // empty list.
            Name = name;
            MachineSizes = machineSizes;
        }

        [JsonProperty(PropertyName = "Name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "MachineSizes")]
        public System.Collections.Generic.IList<MachineSize> MachineSizes { get; set; }
    }
}
