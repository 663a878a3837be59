/*
 * Key/value setting owned by a partition and, when UserId is set, by one user; Key is required and
 * Value may be null.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace UiPath.IdentityServer.Infrastructure.Data.Entities
{
    public class Setting
    {
        public long Id { get; set; }
        [Required]
        public string Key { get; set; }
        public string Value { get; set; }
        public int PartitionId { get; set; }
        /// <summary>
        /// Navigations are hidden from serialization.
        /// </summary>
        [IgnoreDataMember]
        public Partition Partition { get; set; }
        public Guid? UserId { get; set; }
        [IgnoreDataMember]
        public ApplicationUser User { get; set; }
    }
}
