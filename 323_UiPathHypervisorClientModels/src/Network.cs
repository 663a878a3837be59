namespace UiPath.Hypervisor.Client.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using System.Collections;
    using System.Collections.Generic;

    /// <summary>
    /// Describes object of type Network.
    /// </summary>
    public partial class Network
    {
        /// <summary>
        /// Initializes a new instance of the Network class.
        /// </summary>
        public Network()
        {
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the Network class.
        /// </summary>
        /// <param name="id">Network</param>
        /// <param name="name">Network</param>
        /// <param name="location">Network</param>
        /// <param name="subnets">Network</param>
        public Network(string id = default(string), string name = default(string), string location = default(string), IList<Subnet> subnets = default(IList<Subnet>))
        {
            // Every field is optional and may be null.
            Id = id;
            Name = name;
            Location = location;
            Subnets = subnets;
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting
        /// defaults
        /// </summary>
        partial void CustomInit();

        /// <summary>
        /// Id is a string, unlike the Guid keys used elsewhere.
        /// </summary>
        [JsonProperty(PropertyName = "Id")]
        public string Id { get; set; }

        [JsonProperty(PropertyName = "Name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "Location")]
        public string Location { get; set; }

        /// <summary>
        /// Null when absent; check for null before iterating.
        /// </summary>
        [JsonProperty(PropertyName = "Subnets")]
        public IList<Subnet> Subnets { get; set; }

    }
}
