namespace UiPath.IdentityServer.Client.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Collections;
    using System.Collections.Generic;

    /// <summary>
    /// 
    /// </summary>
    public partial class RobotAccountDto
    {
        /// <summary>
        /// Initializes a new instance of the RobotAccountDto class.
        /// </summary>
        public RobotAccountDto()
        {
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the RobotAccountDto class.
        /// </summary>
        public RobotAccountDto(System.Guid? id = default(System.Guid?), string name = default(string), string displayName = default(string), System.DateTime? creationTime = default(System.DateTime?), System.DateTime? lastLoginTime = default(System.DateTime?), IList<System.Guid?> groupIds = default(IList<System.Guid?>))
        {
            // All properties are nullable, so fields absent from the response stay null after
            // deserialization.
            Id = id;
            Name = name;
            DisplayName = displayName;
            CreationTime = creationTime;
            LastLoginTime = lastLoginTime;
            // Each group id in the list is itself nullable, so a JSON null element deserializes as
            // a null entry instead of failing.
            GroupIds = groupIds;
            // Runs after every assignment so a partial hook sees the complete object.
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting defaults
        /// </summary>
        partial void CustomInit();

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "id")]
        public System.Guid? Id { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "displayName")]
        public string DisplayName { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "creationTime")]
        public System.DateTime? CreationTime { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "lastLoginTime")]
        public System.DateTime? LastLoginTime { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "groupIds")]
        public IList<System.Guid?> GroupIds { get; set; }

    }
}
