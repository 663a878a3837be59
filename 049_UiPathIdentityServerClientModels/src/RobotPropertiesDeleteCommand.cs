namespace UiPath.IdentityServer.Client.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;

    /// <summary>
    /// 
    /// </summary>
    public partial class RobotPropertiesDeleteCommand
    {
        /// <summary>
        /// Initializes a new instance of the RobotPropertiesDeleteCommand
        /// class.
        /// </summary>
        public RobotPropertiesDeleteCommand()
        {
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the RobotPropertiesDeleteCommand
        /// class.
        /// </summary>
        public RobotPropertiesDeleteCommand(string clientSecret = default(string), System.Guid? robotUserKey = default(System.Guid?))
        {
            // Both fields are optional; an entry with neither set is still serialized, with null
            // values.
            ClientSecret = clientSecret;
            RobotUserKey = robotUserKey;
            // Runs last so any partial hook sees both values.
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting defaults
        /// </summary>
        partial void CustomInit();

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "clientSecret")]
        public string ClientSecret { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "robotUserKey")]
        public System.Guid? RobotUserKey { get; set; }

    }
}
