namespace UiPath.IdentityServer.Client.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System.Collections;
    using System.Collections.Generic;

    /// <summary>
    /// 
    /// </summary>
    public partial class RobotPropertiesBulkDeleteCommand
    {
        /// <summary>
        /// Initializes a new instance of the
        /// RobotPropertiesBulkDeleteCommand class.
        /// </summary>
        public RobotPropertiesBulkDeleteCommand()
        {
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the
        /// RobotPropertiesBulkDeleteCommand class.
        /// </summary>
        public RobotPropertiesBulkDeleteCommand(string clientId = default(string), IList<RobotPropertiesDeleteCommand> robotUserProperties = default(IList<RobotPropertiesDeleteCommand>))
        {
            // The list is stored by reference; items added or removed later by the caller change
            // what is serialized.
            ClientId = clientId;
            // A null or empty list is kept as given and not checked here.
            RobotUserProperties = robotUserProperties;
            // Invoked after the list is set so a partial hook can inspect it.
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting defaults
        /// </summary>
        partial void CustomInit();

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "clientId")]
        public string ClientId { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "robotUserProperties")]
        public IList<RobotPropertiesDeleteCommand> RobotUserProperties { get; set; }

    }
}
