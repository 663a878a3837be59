/*
 * Join entity between a user and a group, carrying both ids, a partition id and navigations.
 */
using System;

namespace UiPath.IdentityServer.Infrastructure.Data.Entities
{
public class UserGroup
    {
        public Guid UserId { get; set; }
        public Guid GroupId { get; set; }
        public int PartitionId { get; set; }
        
        public ApplicationUser User { get; set; }
        public Group Group { get; set; }
    }
}
