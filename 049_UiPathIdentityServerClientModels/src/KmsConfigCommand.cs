using Newtonsoft.Json;
using System;

namespace UiPath.IdentityServer.Client.Models
{
    /// <summary>
    /// Key-management settings for one partition; all fields are optional.
    /// </summary>
    public class KmsConfigCommand
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="KmsConfigCommand"/> class.
        /// </summary>
        public KmsConfigCommand()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="KmsConfigCommand"/> class.
        /// </summary>
        public KmsConfigCommand(System.Guid? partitionGlobalId = default(System.Guid?), string subKey = default(string), int? keyType = default(int?), string configuration = default(string))
        {
            PartitionGlobalId = partitionGlobalId;
            SubKey = subKey;
            // KeyType is a plain nullable integer, not an enum, so any number passes through
            // unchecked.
            KeyType = keyType;
            // Configuration is an opaque string that this type neither parses nor validates.
            Configuration = configuration;
        }

        /// <summary>
        /// Gets or sets partitionGlobalId.
        /// </summary>
        [JsonProperty(PropertyName = "partitionGlobalId")]
        public System.Guid? PartitionGlobalId { get; set; }
        /// <summary>
        /// Gets or sets subKey.
        /// </summary>
        [JsonProperty(PropertyName = "subKey")]
        public string SubKey { get; set; }
        /// <summary>
        /// Gets or sets keyType.
        /// </summary>
        [JsonProperty(PropertyName = "keyType")]
        public int? KeyType { get; set; }
        /// <summary>
        /// Gets or sets configuration.
        /// </summary>
        [JsonProperty(PropertyName = "configuration")]
        public string Configuration { get; set; }
    }
}
