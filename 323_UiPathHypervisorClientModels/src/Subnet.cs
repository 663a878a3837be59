using Newtonsoft.Json;

namespace UiPath.Hypervisor.Client.Models
{
    /// <summary>
    /// Class Subnet
    /// </summary>
    public partial class Subnet
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Subnet" /> class.
        /// </summary>
        public Subnet()
        {
            // Id, Name and Network all stay null with this constructor.
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Subnet" /> class.
        /// </summary>
        /// <param name="id">Id.</param>
        /// <param name="name">Name.</param>
        /// <param name="network">Network.</param>
        public Subnet(string id = default(string), string name = default(string), Network network = default(Network))
        {
            // Network is stored as the given reference and is not copied; null is allowed.
            Id = id;
            Name = name;
            Network = network;
            CustomInit();
        }
    
        /// <summary>
        /// Gets or Sets Id
        /// </summary>
        [JsonProperty(PropertyName = "Id")]
        public string Id { get; set; }
        /// <summary>
        /// Gets or Sets Name
        /// </summary>
        [JsonProperty(PropertyName = "Name")]
        public string Name { get; set; }
        /// <summary>
        /// Gets or Sets Network
        /// </summary>
        [JsonProperty(PropertyName = "Network")]
        public Network Network { get; set; }
        /// <summary>
        /// Executes custom initialization.
        /// </summary>
        partial void CustomInit();
    }
}
