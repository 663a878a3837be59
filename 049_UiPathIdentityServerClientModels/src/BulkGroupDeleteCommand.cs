namespace UiPath.IdentityServer.Client.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;

    public partial class BulkGroupDeleteCommand
    {
        /// <summary>
        /// Initializes a new instance of the BulkGroupDeleteCommand class.
        /// </summary>
        public BulkGroupDeleteCommand()
        {
            // Defaults added in another part of the partial class apply after construction.
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the BulkGroupDeleteCommand class.
        /// </summary>
        public BulkGroupDeleteCommand(IList<System.Guid?> groupIDs = default(IList<System.Guid?>))
        {
            // Optional. The list is stored by reference, and null means the key carries null.
            GroupIDs = groupIDs;
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting defaults
        /// </summary>
        partial void CustomInit();

        /// <summary>
        /// The JSON key keeps "IDs" in upper case. Changing its casing changes the field the
        /// service receives.
        /// </summary>
        [JsonProperty(PropertyName = "groupIDs")]
        public IList<System.Guid?> GroupIDs { get; set; }

    }
}
