namespace UiPath.IdentityServer.Client.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;

    public partial class BulkRobotAccountDeleteCommand
    {
        /// <summary>
        /// Initializes a new instance of the BulkRobotAccountDeleteCommand class.
        /// </summary>
        public BulkRobotAccountDeleteCommand()
        {
            // Defaults added in another part of the partial class apply after construction.
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the BulkRobotAccountDeleteCommand class.
        /// </summary>
        public BulkRobotAccountDeleteCommand(IList<System.Guid?> robotAccountIDs = default(IList<System.Guid?>))
        {
            // Optional. The list is stored as given, not copied.
            RobotAccountIDs = robotAccountIDs;
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting defaults
        /// </summary>
        partial void CustomInit();

        /// <summary>
        /// The key keeps "IDs" in upper case. The elements are Guid?, so null entries pass through
        /// unchanged.
        /// </summary>
        [JsonProperty(PropertyName = "robotAccountIDs")]
        public IList<System.Guid?> RobotAccountIDs { get; set; }

    }
}
