/*
 * Serializable tenant record with a required name and normalized name, activity and basic-auth
 * flags, a soft-delete flag and its partition.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace UiPath.IdentityServer.Infrastructure.Data.Entities
{
    [Serializable]
    public class Tenant
    {

        public int Id { get; set; }
        [Required]
        public string Name { get; set; }
        [Required]
        public string NormalizedName { get; set; }
        public bool EnableBasicAuth { get; set; }
        public bool IsActive { get; set; }
        public bool IsDeleted { get; set; }
        public int PartitionId { get; set; }
        /// <summary>
        /// IgnoreDataMember keeps the partition navigation out of serialized output.
        /// </summary>
        [IgnoreDataMember]
        public Partition Partition { get; set; }
        public Guid GlobalId { get; set; } = Guid.Empty;
    }
}
