namespace UiPath.IdentityServer.Client.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;

    public partial class BulkSoftDeleteCommand
    {
        /// <summary>
        /// Initializes a new instance of the BulkSoftDeleteCommand class.
        /// </summary>
        public BulkSoftDeleteCommand()
        {
            // Defaults added in another part of the partial class apply after construction.
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the BulkSoftDeleteCommand class.
        /// </summary>
        public BulkSoftDeleteCommand(System.Guid? partitionGlobalId = default(System.Guid?), IList<System.Guid?> userIds = default(IList<System.Guid?>))
        {
            // Same shape as BulkDeleteReferenceTokensCommand, but a separate type, so each
            // serializes independently.
            PartitionGlobalId = partitionGlobalId;
            UserIds = userIds;
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting defaults
        /// </summary>
        partial void CustomInit();

        [JsonProperty(PropertyName = "partitionGlobalId")]
        public System.Guid? PartitionGlobalId { get; set; }

        /// <summary>
        /// Null entries and duplicates in the list are serialized unchanged.
        /// </summary>
        [JsonProperty(PropertyName = "userIds")]
        public IList<System.Guid?> UserIds { get; set; }

    }
}
