/*
 * One stored password hash for a user, with its creation time, linked by UserId to
 * ApplicationUser.
 */
using System;

namespace UiPath.IdentityServer.Infrastructure.Data.Entities
{
public class UserPreviousPassword
    {
        public long Id { get; set; }
        public Guid UserId { get; set; }
        public DateTime CreationTime { get; set; }
        public string PasswordHash { get; set; }

        public ApplicationUser User { get; set; }
    }
}
