using System;

namespace UiPath.IdentityServer.Web.Application.Dto
{
    /// <summary>
    /// A directory connection entity
    /// </summary>
    public class DirectoryConnectionDto
    {
        /// <summary>
        /// Database identifier of the directory connection.
        /// </summary>
        public long Id { get; set; }

        /// <summary>
        /// The partition id associated with the directory connection
        /// </summary>
        public int PartitionId { get; set; }

        /// <summary>
        /// The directory connection type
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// The configuration used by the directory connection
        /// </summary>
        public string Configuration { get; set; }

        /// <summary>
        /// The modification time stays null until the connection is first changed.
        /// </summary>
        public DateTime CreationTime { get; set; }
        public DateTime? LastModificationTime { get; set; }
    }
}
