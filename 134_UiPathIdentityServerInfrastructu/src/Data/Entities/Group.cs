/*
 * Group entity scoped to a partition, with a required name capped at 256 characters, audit and
 * soft-delete fields, and its user memberships.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace UiPath.IdentityServer.Infrastructure.Data.Entities
{
    public class Group
    {
        public const int MaxNameLength = 256;

        [Key]
        public Guid Id { get; set; }

        [Key]
        public int PartitionId { get; set; }

        [Required]
        [MaxLength(MaxNameLength)]
        public string Name { get; set; }

        public DateTime CreationTime { get; set; }

        public DateTime? LastModificationTime { get; set; }
        
        public DateTime? DeletionTime { get; set; }

        public bool IsDeleted { get; set; }

        /// <summary>
        /// Starts as an empty list, so a newly built Group has a non-null collection.
        /// </summary>
        public ICollection<UserGroup> UserMembers { get; set; } = new List<UserGroup>();
    }
}
