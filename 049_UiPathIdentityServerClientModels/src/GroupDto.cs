using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;

namespace UiPath.IdentityServer.Client.Models
{
    /// <summary>
    /// A group with an optional member list; members are typed as DirectoryEntity, so users and
    /// other entities can share one list.
    /// </summary>
    public class GroupDto
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GroupDto"/> class.
        /// </summary>
        public GroupDto()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GroupDto"/> class.
        /// </summary>
        public GroupDto(System.Guid? id = default(System.Guid?), string name = default(string), string displayName = default(string), GroupType? type = default(GroupType?), System.DateTime? creationTime = default(System.DateTime?), System.DateTime? lastModificationTime = default(System.DateTime?), IList<DirectoryEntity> members = default(IList<DirectoryEntity>))
        {
            // All values are optional; a group read without its members may hold a null Members
            // list rather than an empty one.
            Id = id;
            Name = name;
            DisplayName = displayName;
            // Type is BuiltIn, Custom or null; GroupTypeEnumExtension gives its text form.
            Type = type;
            // Times are DateTime values with no time-zone handling here; their kind depends on how
            // the JSON was read.
            CreationTime = creationTime;
            LastModificationTime = lastModificationTime;
            Members = members;
        }

        /// <summary>
        /// Gets or sets the unique identifier for this group.
        /// </summary>
        [JsonProperty(PropertyName = "id")]
        public System.Guid? Id { get; set; }
        /// <summary>
        /// Gets or sets the name for this group.
        /// </summary>
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }
        /// <summary>
        /// Gets or sets the display name for this group.
        /// </summary>
        [JsonProperty(PropertyName = "displayName")]
        public string DisplayName { get; set; }
        /// <summary>
        /// Gets or sets the type of the group.
        /// </summary>
        [JsonProperty(PropertyName = "type")]
        public GroupType? Type { get; set; }
        /// <summary>
        /// Gets or sets the group's creation time.
        /// </summary>
        [JsonProperty(PropertyName = "creationTime")]
        public System.DateTime? CreationTime { get; set; }
        /// <summary>
        /// Gets or sets the group's last modification time.
        /// </summary>
        [JsonProperty(PropertyName = "lastModificationTime")]
        public System.DateTime? LastModificationTime { get; set; }
        /// <summary>
        /// Gets or sets list of the group's members.
        /// </summary>
        [JsonProperty(PropertyName = "members")]
        public IList<DirectoryEntity> Members { get; set; }
    }
}
