/*
 * Entity that ties a partition to a directory connection, with a string type and one configuration
 * string. It also carries creation, modification and soft-delete fields.
 */
using System;
using System.Runtime.Serialization;

namespace UiPath.IdentityServer.Infrastructure.Data.Entities
{
public class DirectoryConnection
    {
        public long Id { get; set; }
        public int PartitionId { get; set; }
        public string Type { get; set; }
        public DateTime CreationTime { get; set; }
        public DateTime? LastModificationTime { get; set; }
        public string Configuration { get; set; }
        [IgnoreDataMember]
        public Partition Partition { get; set; }
        public bool IsDeleted { get; set; }
        public DateTime? DeletionTime { get; set; }
    }
}
