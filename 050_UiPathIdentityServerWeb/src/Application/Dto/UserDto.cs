using System;
using System.Collections.Generic;

namespace UiPath.IdentityServer.Web.Application.Dto
{
    /// <summary>
    /// A user as the API returns it; GroupIDs are the ids of the groups the user belongs to.
    /// </summary>
    public class UserDto
    {
        public Guid Id { get; set; }

        public string UserName { get; set; }

        public string Email { get; set; }

        public bool EmailConfirmed { get; set; }

        public string Name { get; set; }

        public string Surname { get; set; }

        public string DisplayName { get; set; }

        public DateTime CreationTime { get; set; }

        public DateTime? LastModificationTime { get; set; }

        public DateTime? LastLoginTime { get; set; }

        public IList<Guid> GroupIDs { get; set; }

        public long LegacyId { get; set; }

        public bool IsActive { get; set; }

        public bool BypassBasicAuthRestriction { get; set; }
    }
}
