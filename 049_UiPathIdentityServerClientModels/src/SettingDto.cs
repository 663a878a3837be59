namespace UiPath.IdentityServer.Client.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;

    /// <summary>
    /// 
    /// </summary>
    public partial class SettingDto
    {
        /// <summary>
        /// Initializes a new instance of the SettingDto class.
        /// </summary>
        public SettingDto()
        {
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the SettingDto class.
        /// </summary>
        public SettingDto(long? id = default(long?), string key = default(string), string value = default(string), System.Guid? partitionGlobalId = default(System.Guid?), System.Guid? userId = default(System.Guid?))
        {
            // All fields are nullable, so a setting may come back with neither partition nor user
            // id set.
            Id = id;
            Key = key;
            Value = value;
            PartitionGlobalId = partitionGlobalId;
            // UserId and PartitionGlobalId are independent; nothing here requires either one to be
            // set.
            UserId = userId;
            // Runs last so a partial hook sees the assigned key and value.
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting defaults
        /// </summary>
        partial void CustomInit();

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "id")]
        public long? Id { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "key")]
        public string Key { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "value")]
        public string Value { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "partitionGlobalId")]
        public System.Guid? PartitionGlobalId { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "userId")]
        public System.Guid? UserId { get; set; }

    }
}
