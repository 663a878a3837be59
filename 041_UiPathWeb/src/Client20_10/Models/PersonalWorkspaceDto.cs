/*
 * Carries a personal workspace record as Json.NET reads and writes it, with JSON keys equal to the
 * PascalCase property names. Every member is nullable, so a field absent from the JSON stays null
 * instead of getting a default such as false or 0. The full constructor assigns each argument and
 * then calls the partial CustomInit hook.
 */
namespace UiPath.Web.Client20_10.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;

    public partial class PersonalWorkspaceDto
    {
        /// <summary>
        /// Initializes a new instance of the PersonalWorkspaceDto class.
        /// </summary>
        public PersonalWorkspaceDto()
        {
          CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the PersonalWorkspaceDto class.
        /// </summary>
        public PersonalWorkspaceDto(string name = default(string), bool? isActive = default(bool?), long? ownerId = default(long?), string ownerName = default(string), DateTime? lastLogin = default(DateTime?), IList<long?> exploringUserIds = default(IList<long?>), long? id = default(long?))
        {
            Name = name;
            IsActive = isActive;
            OwnerId = ownerId;
            OwnerName = ownerName;
            LastLogin = lastLogin;
            ExploringUserIds = exploringUserIds;
            // Id comes last in the argument list, so positional callers must pass every other
            // value before it.
            Id = id;
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting defaults
        /// </summary>
        partial void CustomInit();

        [JsonProperty(PropertyName = "Name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "IsActive")]
        public bool? IsActive { get; set; }

        [JsonProperty(PropertyName = "OwnerId")]
        public long? OwnerId { get; set; }

        [JsonProperty(PropertyName = "OwnerName")]
        public string OwnerName { get; set; }

        [JsonProperty(PropertyName = "LastLogin")]
        public DateTime? LastLogin { get; set; }

        /// <summary>
        /// The list holds nullable longs, so it may contain null entries as well as being null
        /// itself.
        /// </summary>
        [JsonProperty(PropertyName = "ExploringUserIds")]
        public IList<long?> ExploringUserIds { get; set; }

        [JsonProperty(PropertyName = "Id")]
        public long? Id { get; set; }

    }
}
