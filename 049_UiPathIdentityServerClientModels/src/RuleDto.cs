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
    public partial class RuleDto
    {
        /// <summary>
        /// Initializes a new instance of the RuleDto class.
        /// </summary>
        public RuleDto()
        {
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the RuleDto class.
        /// </summary>
        public RuleDto(int? id = default(int?), System.Guid? partitionGlobalId = default(System.Guid?), string name = default(string), string description = default(string), bool? enabled = default(bool?), string definition = default(string), IList<GroupDto> assignedGroups = default(IList<GroupDto>))
        {
            // Id is a nullable int while other models use long ids; a value above int.MaxValue
            // fails to deserialize.
            Id = id;
            PartitionGlobalId = partitionGlobalId;
            Name = name;
            Description = description;
            Enabled = enabled;
            // Definition is an opaque string; its content is not parsed or validated here.
            Definition = definition;
            // The group list is stored by reference and may be null.
            AssignedGroups = assignedGroups;
            // Called after all seven assignments so a partial hook sees the full rule.
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting defaults
        /// </summary>
        partial void CustomInit();

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "id")]
        public int? Id { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "partitionGlobalId")]
        public System.Guid? PartitionGlobalId { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "description")]
        public string Description { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "enabled")]
        public bool? Enabled { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "definition")]
        public string Definition { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "assignedGroups")]
        public IList<GroupDto> AssignedGroups { get; set; }

    }
}
