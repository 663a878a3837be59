namespace UiPath.IdentityServer.Client.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;

    public partial class BulkDeleteCommand
    {
        /// <summary>
        /// Initializes a new instance of the BulkDeleteCommand class.
        /// </summary>
        public BulkDeleteCommand()
        {
            // Defaults added in another part of the partial class apply after construction.
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the BulkDeleteCommand class.
        /// </summary>
        public BulkDeleteCommand(System.Guid? partitionGlobalId = default(System.Guid?), IList<int?> ruleIds = default(IList<int?>))
        {
            // Both arguments are optional. With no arguments, both fields are null.
            PartitionGlobalId = partitionGlobalId;
            RuleIds = ruleIds;
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting defaults
        /// </summary>
        partial void CustomInit();

        [JsonProperty(PropertyName = "partitionGlobalId")]
        public System.Guid? PartitionGlobalId { get; set; }

        /// <summary>
        /// The elements are int?, so the list may contain nulls. They are sent as given, as are
        /// duplicates and an empty list.
        /// </summary>
        [JsonProperty(PropertyName = "ruleIds")]
        public IList<int?> RuleIds { get; set; }

    }
}
