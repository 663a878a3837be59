/*
 * Join record tying a user to a partition by their keys, with a creation time; both navigation
 * properties are left out of data-contract serialization.
 */
using System;
using System.Runtime.Serialization;
using UiPath.IdentityServer.Infrastructure.Data.Entities;

namespace Infrastructure.Data.Entities
{
    public class UserPartition
    {
        public Guid UserId { get; set; }

        public int PartitionId { get; set; }
        
        public DateTime CreationTime { get; set; }

        [IgnoreDataMember]
        public ApplicationUser User { get; set; }

        [IgnoreDataMember]
        public Partition Partition { get; set; }
    }
}
