namespace UiPath.IdentityServer.Client.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;

    /// <summary>
    /// 
    /// </summary>
    public partial class RobotClientSecretCommand
    {
        /// <summary>
        /// Initializes a new instance of the RobotClientSecretCommand class.
        /// </summary>
        public RobotClientSecretCommand()
        {
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the RobotClientSecretCommand class.
        /// </summary>
        public RobotClientSecretCommand(string clientId = default(string), string secret = default(string), System.Guid? robotUserKey = default(System.Guid?), System.Guid? partitionGlobalId = default(System.Guid?))
        {
            // Every field is optional; missing ones are sent as null rather than omitted by
            // default.
            ClientId = clientId;
            // The secret string is held as plain text in this object and in its JSON form.
            Secret = secret;
            RobotUserKey = robotUserKey;
            PartitionGlobalId = partitionGlobalId;
            // Runs after assignment so a partial hook sees all four values.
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
        [JsonProperty(PropertyName = "secret")]
        public string Secret { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "robotUserKey")]
        public System.Guid? RobotUserKey { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "partitionGlobalId")]
        public System.Guid? PartitionGlobalId { get; set; }

    }
}
