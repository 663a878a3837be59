using System;
using UiPath.IdentityServer.Infrastructure.Data.Entities;

namespace UiPath.IdentityServer.Web.Application.Dto
{
    /// <summary>
    /// One recorded login attempt; PartitionGlobalId is read through the attempt's partition.
    /// </summary>
    public class UserLoginAttemptDto
    {
        public long Id { get; set; }

        public Guid? PartitionGlobalId { get; set; }

        public string TenantName { get; set; }

        public Guid? UserId { get; set; }

        public string UserNameOrEmailAddress { get; set; }

        public string ClientIpAddress { get; set; }

        public string ClientName { get; set; }

        public string BrowserInfo { get; set; }

        public LoginAttemptResult Result { get; set; }

        public DateTime CreationTime { get; set; }
    }
}
