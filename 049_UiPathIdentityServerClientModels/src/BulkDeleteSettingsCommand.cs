namespace UiPath.IdentityServer.Client.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;

    public partial class BulkDeleteSettingsCommand
    {
        /// <summary>
        /// Initializes a new instance of the BulkDeleteSettingsCommand class.
        /// </summary>
        public BulkDeleteSettingsCommand()
        {
            // Settings starts null, while PartitionGlobalId starts as the default Guid value.
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the BulkDeleteSettingsCommand class.
        /// </summary>
        public BulkDeleteSettingsCommand(IList<string> settings, System.Guid partitionGlobalId)
        {
            // Both arguments are required. The list is stored by reference, not copied.
            Settings = settings;
            PartitionGlobalId = partitionGlobalId;
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting defaults
        /// </summary>
        partial void CustomInit();

        [JsonProperty(PropertyName = "settings")]
        public IList<string> Settings { get; set; }

        /// <summary>
        /// Not nullable, so this key is always written. An unset value is sent as the default Guid,
        /// never as null.
        /// </summary>
        [JsonProperty(PropertyName = "partitionGlobalId")]
        public System.Guid PartitionGlobalId { get; set; }

    }
}
