using Newtonsoft.Json;

namespace UiPath.Hypervisor.Client.Models
{
    /// <summary>
    /// Class Region
    /// </summary>
    public partial class Region
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Region" /> class.
        /// </summary>
        public Region()
        {
            // Name and Location stay null here until they are set or filled in by deserialization.
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Region" /> class.
        /// </summary>
        /// <param name="name">Name.</param>
        /// <param name="location">Location.</param>
        public Region(string name = default(string), string location = default(string))
        {
            // Both fields are optional and may be null; no check is made on either one.
            Name = name;
            Location = location;
            CustomInit();
        }
    
        /// <summary>
        /// Gets or Sets Name
        /// </summary>
        [JsonProperty(PropertyName = "Name")]
        public string Name { get; set; }
        /// <summary>
        /// Gets or Sets Location
        /// </summary>
        [JsonProperty(PropertyName = "Location")]
        public string Location { get; set; }
        /// <summary>
        /// Executes custom initialization.
        /// </summary>
        partial void CustomInit();
    }
}
