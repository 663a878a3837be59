namespace UiPath.IdentityServer.Client.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;

    public partial class BulkDeleteReferenceTokensCommand
    {
        /// <summary>
        /// Initializes a new instance of the BulkDeleteReferenceTokensCommand class.
        /// </summary>
        public BulkDeleteReferenceTokensCommand()
        {
            // Defaults added in another part of the partial class apply after construction.
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the BulkDeleteReferenceTokensCommand class.
        /// </summary>
        public BulkDeleteReferenceTokensCommand(System.Guid? partitionGlobalId = default(System.Guid?), IList<System.Guid?> userIds = default(IList<System.Guid?>))
        {
            // Both arguments are optional. With no arguments, both fields are null.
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
        /// The elements are Guid?, so null entries and duplicates are serialized unchanged. No
        /// filtering happens here.
        /// </summary>
        [JsonProperty(PropertyName = "userIds")]
        public IList<System.Guid?> UserIds { get; set; }

    }
}
