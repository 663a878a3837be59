namespace UiPath.IdentityServer.Client.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;

    public partial class BulkCreateOrUpdateSettingsCommand
    {
        /// <summary>
        /// Initializes a new instance of the BulkCreateOrUpdateSettingsCommand class.
        /// </summary>
        public BulkCreateOrUpdateSettingsCommand()
        {
            // Leaves Settings null. Only the other constructor requires it.
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the BulkCreateOrUpdateSettingsCommand class.
        /// </summary>
        public BulkCreateOrUpdateSettingsCommand(IList<CreateOrUpdateSettingCommand> settings, System.Guid? partitionGlobalId = default(System.Guid?), System.Guid? userId = default(System.Guid?))
        {
            // settings is the only required argument, but null is not rejected. The list is stored
            // by reference, not copied.
            Settings = settings;
            PartitionGlobalId = partitionGlobalId;
            UserId = userId;
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting defaults
        /// </summary>
        partial void CustomInit();

        /// <summary>
        /// Each element is its own CreateOrUpdateSettingCommand and is serialized in list order.
        /// </summary>
        [JsonProperty(PropertyName = "settings")]
        public IList<CreateOrUpdateSettingCommand> Settings { get; set; }

        /// <summary>
        /// Nullable, so leaving it unset gives null rather than a default Guid.
        /// </summary>
        [JsonProperty(PropertyName = "partitionGlobalId")]
        public System.Guid? PartitionGlobalId { get; set; }

        [JsonProperty(PropertyName = "userId")]
        public System.Guid? UserId { get; set; }

    }
}
