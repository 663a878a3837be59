using System;
using System.Collections.Generic;
using UiPath.IdentityServer.Directory.Abstractions.DataContracts;

namespace UiPath.IdentityServer.Web.Application.Dto
{
    /// <summary>
    /// A group entity
    /// </summary>
    public class GroupDto
    {
        /// <summary>
        /// The group's unique identifier
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// The group's name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The group's name
        /// </summary>
        [Obsolete("'DisplayName' property will be removed in the next version of the API. Use 'Name' property instead.")]
        public string DisplayName { get; set; }

        /// <summary>
        /// The type of the group - Internal or External
        /// </summary>
        public GroupType Type { get; set; }

        /// <summary>
        /// The creation time of the group
        /// </summary>
        public DateTime CreationTime { get; set; }

        /// <summary>
        /// The last modification time of the group
        /// </summary>
        public DateTime? LastModificationTime { get; set; }

        /// <summary>
        /// Directory entities that belong to the group.
        /// </summary>
        public IEnumerable<DirectoryEntity> Members { get; set; }
    }
}
