using System;
using UiPath.IdentityServer.Infrastructure.Data.Entities;

namespace UiPath.IdentityServer.Web.Application.Dto
{
    /// <summary>
    /// A partition entity
    /// </summary>
    public class PartitionDto
    {
        /// <summary>
        /// The partition's unique identifier
        /// </summary>
        public Guid GlobalId { get; set; }

        /// <summary>
        /// The partition type
        /// </summary>
        public PartitionType Type { get; set; }

        /// <summary>
        /// The partition status
        /// </summary>
        public PartitionStatus Status { get; set; }
    }
}
