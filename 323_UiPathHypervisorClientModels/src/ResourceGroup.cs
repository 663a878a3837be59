using Newtonsoft.Json;

namespace UiPath.Hypervisor.Client.Models
{
    /// <summary>
    /// Class ResourceGroup
    /// </summary>
    public partial class ResourceGroup
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ResourceGroup" /> class.
        /// </summary>
        public ResourceGroup()
        {
            // The parameterless constructor lets the JSON serializer create the object before it
            // sets properties.
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ResourceGroup" /> class.
        /// </summary>
        /// <param name="name">Name.</param>
        /// <param name="location">Location.</param>
        public ResourceGroup(string name = default(string), string location = default(string))
        {
            // Name and Location are stored as given with no validation, so null values are
            // allowed.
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
