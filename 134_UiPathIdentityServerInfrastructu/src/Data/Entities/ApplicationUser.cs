/*
 * Identity user entity keyed by Guid that adds a master partition, a user type, profile fields,
 * audit timestamps and group memberships to ASP.NET Core Identity's user.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Microsoft.AspNetCore.Identity;
using UiPath.IdentityServer.Infrastructure.Data.Enums;

namespace UiPath.IdentityServer.Infrastructure.Data.Entities
{
    public class ApplicationUser : IdentityUser<Guid>
    {
        public int MasterPartitionId { get; set; }
        public long LegacyId { get; set; }
        public UserType Type { get; set; }
        public bool IsDeleted { get; set; }
        public bool IsFirstLogin { get; set; }
        public bool IsActive { get; set; }
        public string Name { get; set; }
        public string Surname { get; set; }
        public DateTime CreationTime { get; set; }
        /// <summary>
        /// These four timestamps are nullable, so each can be absent, unlike CreationTime, which
        /// always holds a value.
        /// </summary>
        public DateTime? LastModificationTime { get; set; }
        public DateTime? LastLoginTime { get; set; }
        public DateTime? DeletionTime { get; set; }
        public DateTime? LastPasswordChangeTime { get; set; }
        public bool BypassBasicAuthRestriction { get; set; }
        public bool InvitationAccepted { get; set; }
        public string DirectoryId { get; set; }
        public string DirectoryUsername { get; set; }
        public string DisplayName { get; set; }
        public string JobTitle { get; set; }
        public string Department { get; set; }
        public string City { get; set; }
        public string CompanyName { get; set; }
        /// <summary>
        /// Serializers that honor IgnoreDataMember skip the partition and group navigations, so
        /// serialized output keeps only scalar fields such as MasterPartitionId.
        /// </summary>
        [IgnoreDataMember]
        public Partition MasterPartition { get; set; }
        [IgnoreDataMember]
        public IList<UserGroup> Groups { get; set; }
    }
}
