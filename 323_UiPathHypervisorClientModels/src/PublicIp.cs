using Newtonsoft.Json;

namespace UiPath.Hypervisor.Client.Models
{
    /// <summary>
    /// Class PublicIp
    /// </summary>
    public partial class PublicIp
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PublicIp" /> class.
        /// </summary>
        public PublicIp()
        {
            // Every constructor ends with CustomInit so that a partial declaration elsewhere can
            // run setup; with no implementation the call is removed.
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PublicIp" /> class.
        /// </summary>
        /// <param name="ipAddress">IpAddress</param>
        public PublicIp(string ipAddress = default(string))
        {
            // A null address is kept as given; nothing here checks its format.
            IpAddress = ipAddress;
            CustomInit();
        }
    
        /// <summary>
        /// Gets or Sets IpAddress
        /// </summary>
        [JsonProperty(PropertyName = "IpAddress")]
        public string IpAddress { get; set; }
        /// <summary>
        /// Executes custom initialization.
        /// </summary>
        partial void CustomInit();
    }
}
