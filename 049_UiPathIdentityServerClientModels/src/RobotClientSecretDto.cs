namespace UiPath.IdentityServer.Client.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;

    /// <summary>
    /// 
    /// </summary>
    public partial class RobotClientSecretDto
    {
        /// <summary>
        /// Initializes a new instance of the RobotClientSecretDto class.
        /// </summary>
        public RobotClientSecretDto()
        {
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the RobotClientSecretDto class.
        /// </summary>
        public RobotClientSecretDto(string clientId = default(string), System.Guid? robotUserKey = default(System.Guid?), System.Guid? partitionGlobalId = default(System.Guid?))
        {
            // Carries no secret property, so JSON for this type never includes a secret value.
            ClientId = clientId;
            RobotUserKey = robotUserKey;
            PartitionGlobalId = partitionGlobalId;
            // CustomInit runs last so a partial hook sees the assigned identifiers.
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
        [JsonProperty(PropertyName = "robotUserKey")]
        public System.Guid? RobotUserKey { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "partitionGlobalId")]
        public System.Guid? PartitionGlobalId { get; set; }

    }
}
