using System;

namespace UiPath.IdentityServer.Web.Application.Dto
{
    /// <summary>
    /// The signed-in user's profile: the partition of the session and whether the user is a host
    /// administrator.
    /// </summary>
    public class UserProfileDto
    {
        public Guid PartitionGlobalId { get; set; }

        public string TenantName { get; set; }

        public bool IsAdmin { get; set; }

        public string UserName { get; set; }

        public string Name { get; set; }

        public string FullName { get; set; }
    }
}
